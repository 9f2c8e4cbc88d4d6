/*
 * Shows one soldier's name, level and health in child labels and a slider. Awake must run before
 * Init, because Init first broadcasts OnSetSoldier to the children and then fills the widgets that
 * Awake cached.
 */
using UnityEngine;

class EquipSoldierWidget : MonoBehaviour
{
    SoldierData m_soldier;

    UILabel m_nameLabel;
    UILabel m_levelLabel;
    UISlider m_HealthSlider;

    void Awake()
    {
        m_nameLabel = FindLabel("NameLabel");
        m_levelLabel = FindLabel("LevelLabel");
        m_HealthSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "HealthBar");
    }


    UILabel FindLabel(string name)
    {
        // Throws if no child has this name, because FindChild then returns null.
        return transform.FindChild(name).GetComponentInChildren<UILabel>();
    }

    public void Init(SoldierData soldier)
    {
        m_soldier = soldier;

        GameObjectUtils.SendMessageToChildren(transform, "OnSetSoldier", soldier);
        UpdateView();
    }

    void UpdateView()
    {
        m_nameLabel.text = m_soldier.GetName();
        m_levelLabel.text = m_soldier.GetLevel().ToString();
        m_HealthSlider.sliderValue = m_soldier.GetHealth();
    }


}
