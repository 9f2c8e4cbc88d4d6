/*
 * Empty component that declares only a public parameterless constructor.
 */
using UnityEngine;

internal class OspreyRoot : MonoBehaviour 
{

	public 							OspreyRoot()
	{
	}
}
