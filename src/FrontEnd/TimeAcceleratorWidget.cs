using UnityEngine;

class TimeAcceleratorWidget : MonoBehaviour
{
    private UISlider m_slider;

    void Awake()
    {
        m_slider = gameObject.GetComponentInChildren<UISlider>();
    }

    void Update()
    {
        m_slider.sliderValue = TimeData.Instance().GetVisualTimeAcceleration();
    }

    // The bar: speeds time up while held; an empty bar offers to fill it
    void OnPress(bool isPressed)
    {
        if (!isPressed)
        {
            TimeData.Instance().StopTimeAcceleration();
        }
        else if (TimeData.Instance().IsTimeAccelerationAvailable())
        {
            TimeData.Instance().StartTimeAcceleration();
        }
        else
        {
            DialogManager.Instance().ShowFillSpeedUp();
        }
    }

    // The uber button's press and release (its UIButtonMessages)
    void OnUberPressed()
    {
        if (TimeData.Instance().IsTimeAccelerationAvailable())
        {
            TimeData.Instance().StartUberAcceleration();
        }
        else
        {
            DialogManager.Instance().ShowFillSpeedUp();
        }
    }

    void OnUberReleased()
    {
        TimeData.Instance().StopUberAcceleration();
    }
}
