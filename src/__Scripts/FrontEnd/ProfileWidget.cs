/*
 * Shows one profile slot's player name on its load button and allows deleting it. Start reads the
 * name and whether the slot exists from ProfileManager. OnDeleteClicked deletes the slot, shows an
 * empty label and hides the delete button.
 */
using UnityEngine;

internal class ProfileWidget : MonoBehaviour
{
	public int          m_slot;

	private UILabel     m_nameLabel;
	private GameObject  m_deleteButton;
	
	private void Awake ()
	{
		m_nameLabel    = GameObjectUtils.GetChildComponent<UILabel>( transform, "LoadButton" );
		m_deleteButton = GameObjectUtils.FindChildTransform( transform, "DeleteButton" ).gameObject;
	}

	private void Start ()
	{
        if( ProfileManager.Instance() != null )
        {
            m_nameLabel.text = ProfileManager.Instance().GetPlayerName( m_slot );
            // The delete button is visible only when the slot holds a profile.
            m_deleteButton.SetActiveRecursively( ProfileManager.Instance().ProfileExists( m_slot ) );
        }
	}
	
	public void SetName( string text )
	{
		m_nameLabel.text = text;
	}

	private void OnDeleteClicked()
	{
		ProfileManager.Instance().Delete( m_slot );
        if (BuildSettings.UseLocalisedStrings())
        {
            m_nameLabel.text = Localization.instance.Get("TEXT_Profile_Empty");
        }
        else
        {
            m_nameLabel.text = "Empty";
        }
        m_deleteButton.SetActiveRecursively(false);
	}
}
