using UnityEngine;

/// <summary>
/// Just apply to UI elements that are OK to not exist on iOS but you don't have a 
/// better way to deal with.
/// </summary>
public class DisableOnIOS : MonoBehaviour 
{
}
