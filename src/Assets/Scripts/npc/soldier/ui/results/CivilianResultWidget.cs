/*
 * Shows either the success or the fail child state for one results row and writes the given text
 * into that state's CivilianLabel child, if it has one.
 */
using UnityEngine;

public class CivilianResultWidget : MonoBehaviour 
{
	public void Init(bool alive, string characterLabel)
	{
		GameObject failState = GameObjectUtils.FindChildGameObject(transform, "FailState");
		GameObject successState = GameObjectUtils.FindChildGameObject(transform, "SuccessState");
		
		// Only the unused state is switched off; the shown state keeps the activation it has in
		// the prefab.
		if( alive )
		{
			failState.SetActiveRecursively(false);
			UILabel characterLabel15 = GameObjectUtils.GetChildComponent<UILabel>(successState.transform, "CivilianLabel");
			if (characterLabel15 != null)
			{
				characterLabel15.text = characterLabel;
			}
		}
		else
		{
			successState.SetActiveRecursively(false);
			UILabel characterLabel15 = GameObjectUtils.GetChildComponent<UILabel>(failState.transform, "CivilianLabel");
			if (characterLabel15 != null)
			{
				characterLabel15.text = characterLabel;
			}
		}
	}
}
