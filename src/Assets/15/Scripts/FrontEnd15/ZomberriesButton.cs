/*
 * A buy button that tries to spend m_requiredZomberries for m_itemDescription through
 * GameCurrencyController. On success, it plays the purchase clip and sends m_functionName to
 * m_target. Awake hides any RedZomberriesLabel and removes any UIButtonAudioClip, logging a
 * warning for each. SetNumZomberriesNeeded keeps the green label in step with the price.
 */
using UnityEngine;

class ZomberriesButton : MonoBehaviour
{
	const string GOLD_AUDIO_ID = "Purchase";
	
	public GameObject m_target;
	public string m_functionName = "OnZomberriesSpent";
	
	UILabel m_numZomberriesGreenLabel;
	
	public int m_requiredZomberries = 123456789;
	public string m_itemDescription = string.Empty;
	
	void Awake()
	{
		m_numZomberriesGreenLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "GreenZomberriesLabel");
		
		UILabel redLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "RedZomberriesLabel");		
		if(redLabel!=null)
		{
			Debug.LogWarning("REMOVE RED LABEL", this);
			redLabel.gameObject.SetActiveRecursively(false);
		}
		
		UIButtonAudioClip clip = gameObject.GetComponent<UIButtonAudioClip>();
		if(clip!=null)
		{
			Debug.LogWarning("REMOVE AUDIO CLIP", this);
			Destroy(clip);
		}
		
		SetNumZomberriesNeeded(m_requiredZomberries, m_itemDescription);
	}

	void OnEnable()
	{
		m_numZomberriesGreenLabel.text = string.Empty + m_requiredZomberries;
	}
	
	public void SetNumZomberriesNeeded( int num, string itemDescription  )
	{
		m_requiredZomberries = num;
		m_itemDescription = itemDescription;
		
		// The label may not be found yet if this is called before Awake.
		if(m_numZomberriesGreenLabel!=null)
		m_numZomberriesGreenLabel.text = string.Empty + m_requiredZomberries;
	}
	
	void OnClick()
	{
		if(GameCurrencyController.Instance().SpendZomberries( m_requiredZomberries, m_itemDescription ))
		{				
			GeneralAudioManager.Instance().PlayClip(GOLD_AUDIO_ID, 1.0f, false);
			// DontRequireReceiver keeps a target without the method from raising an error.
			m_target.SendMessage( m_functionName, SendMessageOptions.DontRequireReceiver );
		}
	}
}
