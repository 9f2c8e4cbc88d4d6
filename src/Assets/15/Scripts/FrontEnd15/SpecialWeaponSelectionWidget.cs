/*
 * Shows one helicopter special-weapon slot: the equipped weapon's name and a PlusMinusWidget for
 * how many are armed. Changes are written back to the helicopter. Init binds the helicopter and
 * the slot, and must come before the other methods.
 */
using UnityEngine;
using System.Collections.Generic;

class SpecialWeaponSelectionWidget : MonoBehaviour
{
	List<string> m_tempWeaponsList = new List<string>(16);
	
	HelicopterData m_helicopter;
	int m_slot = -1;
	
	UILabel m_label;
	PlusMinusWidget m_numWidget;
	
	void Awake()
	{
		m_label = GameObjectUtils.GetChildComponent<UILabel>( transform, "WeaponNameLabel" );
		m_numWidget = gameObject.GetComponentInChildren<PlusMinusWidget>();
	}
	
	public void Init( HelicopterData helicopter, int slot )
	{
		m_helicopter = helicopter;
		m_slot = slot;
		
		UpdateView();
	}
	
	public void UpdateView()
	{
		Equipment equip = m_helicopter.GetSpecialWeapon( m_slot );
		if(equip!=null)
		{
			m_label.text = equip.GetNiceName();
			
			m_numWidget.gameObject.SetActiveRecursively(true);
			int num = m_helicopter.GetNumSpecialWeaponsArmed( m_slot );
			// The armed count is also the maximum, so the widget can only lower it. For example, 3
			// armed allows 0 to 3.
			m_numWidget.Init(num, 0, num);
		}
		else
		{
			if(BuildSettings.UseLocalisedStrings())
				m_label.text = Localization.instance.Get("TEXT_Selection_None");
			else
				m_label.text = "None";
			
			m_numWidget.gameObject.SetActiveRecursively(false);
		}	
	}
	
	void OnGunClicked()
    {
    }
	
	void OnWeaponSelected(bool confirmed, string selected )
	{
		if(confirmed)
		{
			// A confirmed selection resets the slot's count to 1 before the view is rebuilt.
			m_helicopter.SetSpecialWeaponSlot( m_slot, selected );
			m_helicopter.SetNumSpecialWeaponsInSlot(m_slot, 1);
			UpdateView();
		}
	}
	
	/// <summary>
	/// Its name matches the default message name that PlusMinusWidget sends.
	/// </summary>
	void OnNumChanged( int num )
	{
		m_helicopter.SetNumSpecialWeaponsInSlot(m_slot, num);
	}
}
