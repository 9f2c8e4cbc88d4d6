/*
 * Drives a slider from the global population as a fraction of the starting population, updating
 * only when the population moves by more than 0.01.
 */
using UnityEngine;

class GlobalPopulationWidget : MonoBehaviour
{
    private UISlider m_slider;
    private float m_population;
    private float m_invStartPopulation;

    void Awake()
    {
        m_slider = gameObject.GetComponentInChildren<UISlider>();

        m_population = GlobeDataController.Instance().GetGlobalPopulation();
        m_invStartPopulation = 1.0f / GlobeDataController.Instance().GetGlobalStartPopulation();
    }

    void Update()
    {
        float p = GlobeDataController.Instance().GetGlobalPopulation();

        if (Mathf.Abs(p - m_population) > 0.01f)
        {
            m_population = p;
            float pp = m_population * m_invStartPopulation;
            // Pulls the fraction down by the smaller of 1−pp² and 0.3·pp. For example, 0.5 becomes
            // 0.35, 0.9 becomes 0.71 and 1.0 stays 1.0.
            pp -= Mathf.Min(1.0f - pp * pp, pp * 0.3f);
            m_slider.sliderValue = pp;
        }
    }
}
