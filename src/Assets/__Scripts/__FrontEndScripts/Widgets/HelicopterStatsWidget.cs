/*
 * Shows a helicopter's capacity, firepower, fuel and speed on child widgets that are looked up by
 * name in Awake. OnSetHelicopter stores the helicopter and fills every field once. Update then
 * refreshes only the fuel slider each frame.
 */
using UnityEngine;

class HelicopterStatsWidget : MonoBehaviour
{
    private HelicopterData m_helicopter;

    private UILabel m_capacityLabel;
    private UISlider m_maxFirepower;
    private UISlider m_currentFirepower;
    private UISlider m_fuelSlider;
    private UISlider m_maxFuelSlider;
    private UISlider m_speedSlider;

    void Awake()
    {
        m_capacityLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CapacityLabel");
        m_maxFirepower = GameObjectUtils.GetChildComponent<UISlider>(transform, "MaxFirepowerSlider");
        m_currentFirepower = GameObjectUtils.GetChildComponent<UISlider>(transform, "CurrentFirepowerSlider");
        m_fuelSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "FuelSlider");
        m_maxFuelSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "MaxFuelSlider");
        m_speedSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "Speed");
    }

    public void OnSetHelicopter(HelicopterData helicopter)
    {
        m_helicopter = helicopter;

        UpdateView();
    }

    private void UpdateView()
    {
        // An ID of -1 marks a helicopter with no roster entry, so capacity is shown without a
        // soldier count.
        if (m_helicopter.GetID() == -1)
        {
            m_capacityLabel.text = string.Empty + m_helicopter.m_capacity;
            m_maxFirepower.sliderValue = 0.0f;
            m_currentFirepower.sliderValue = m_helicopter.GetMaxFirepower();

            m_speedSlider.sliderValue = CalcSpeedStat();
        }
        else
        {
            // The label reads as occupied over total, for example 3 soldiers on a capacity of 6
            // gives "3/6".
            int numSoldiersOnHelicopter = SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_helicopter.GetID());

            m_capacityLabel.text = numSoldiersOnHelicopter + "/" + m_helicopter.m_capacity;
            m_maxFirepower.sliderValue = m_helicopter.GetMaxFirepower();
            m_currentFirepower.sliderValue = m_helicopter.GetFirepower();

            m_speedSlider.sliderValue = CalcSpeedStat();
        }
        m_maxFuelSlider.sliderValue = m_helicopter.m_maxFuel;

        // The fuel slider child is optional, so it is filled only when Awake found one.
        if(m_fuelSlider != null)
        {
            m_fuelSlider.sliderValue = m_helicopter.GetFuel();
        }
    }

    float CalcSpeedStat()
    {
        // Maps speed from the 20 to 85 range onto 0 to 1: 20 gives 0, 52.5 gives 0.5, and 85 or
        // more gives 1.
        return Mathf.InverseLerp(20f, 85f, m_helicopter.m_speed);
    }

    void Update()
    {
        // The null check on the helicopter skips frames before OnSetHelicopter has been called.
        if (m_fuelSlider != null && m_helicopter != null)
        {
            m_fuelSlider.sliderValue = m_helicopter.GetFuel();
        }
    }
}
