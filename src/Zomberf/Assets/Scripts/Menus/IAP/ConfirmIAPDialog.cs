/*
 * Each time the dialog is enabled, it is placed at local position (0, 0, -150), and Init writes
 * the prompt text into its child label named "MessageLabel".
 */
using UnityEngine;

internal class ConfirmIAPDialog : MonoBehaviour
{
	void OnEnable()
	{
		transform.localPosition = Vector3.back * 150.0f;
	}

	public void Init( string message )
	{
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>( transform, "MessageLabel" );
		label.text = message;
	}
}
