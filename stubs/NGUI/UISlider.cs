// Stand-in for NGUI (Tasharen UI kit): UISlider keeps a value in 0..1 and tells its event receiver of each change.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;

	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
			{
				return;
			}
			mValue = v;
			if (eventReceiver != null)
			{
				eventReceiver.SendMessage("OnSliderChange", mValue, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
