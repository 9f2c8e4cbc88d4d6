/*
 * Help entry that registers with HelpManager while enabled and unregisters when disabled.
 */
using UnityEngine;

public class HelpPopup : MonoBehaviour
{
	public string m_helpText = string.Empty;
	public string m_localizeTextID = string.Empty;
	public string m_groupID = string.Empty;

	void OnEnable()
	{
		if(HelpManager.Instance()) 
		{
			HelpManager.Instance().Register(this);
		}
	}

	void OnDisable()
	{
		if(HelpManager.Instance()) 
		{
			HelpManager.Instance().Unregister(this);
		}
	}

	public string GetText() 
	{
		// Localised text is returned only when an ID is set and localisation exists; otherwise the
		// raw text is returned.
		if( !string.IsNullOrEmpty( m_localizeTextID ) && Localization.instance != null ) 
			return Localization.instance.Get(m_localizeTextID);

		return m_helpText;
	}
}
