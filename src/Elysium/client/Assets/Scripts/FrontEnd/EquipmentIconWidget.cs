using UnityEngine;

// Shows the icon of a piece of equipment (gun, tower, helicopter...): the icon prefab named after it is loaded and placed under this widget.
class EquipmentIconWidget : MonoBehaviour
{
	GameObject m_icon;
	Equipment m_equipment;

	public void OnSetEquipmentID( string id )
	{
		Equipment equipment = EquipmentDatabase.Instance().FindEquipment( id );
		if ( equipment == null )
		{
			Debug.LogWarning( "EquipmentIconWidget: no equipment " + id );
			return;
		}
		OnSetEquipment( equipment );
	}

	public void OnSetEquipment( Equipment equipment )
	{
		if ( m_icon != null && m_equipment == equipment )
		{
			return;
		}

		if ( m_icon != null )
		{
			Destroy( m_icon );
			m_icon = null;
		}

		m_equipment = equipment;

		string path = "FrontEnd15/EquipmentIcons/" + equipment.name;
		GameObject iconBase = Resources.Load( path, typeof(GameObject) ) as GameObject;
		if ( iconBase == null )
		{
			Debug.LogWarning( "Couldn't find: " + path );
			return;
		}

		m_icon = Instantiate( iconBase ) as GameObject;
		m_icon.transform.parent = transform;
		m_icon.transform.localPosition = Vector3.back;
		m_icon.transform.localRotation = Quaternion.identity;
		m_icon.transform.localScale = Vector3.one;
		m_icon.SetActiveRecursively( gameObject.active );
	}
}
