/*
 * Steps an integer between a minimum and a maximum while a plus or minus button is held, and
 * reports each held change by SendMessage to a target object. The start and stop adding or
 * removing messages set the step direction, Update repeats the step, and Allocate clamps the
 * value, refreshes the label and enables or disables the two buttons.
 */
using UnityEngine;

class PlusMinusWidget : MonoBehaviour
{
	const float FIRST_ALLOCATION_TIME = 1.0f;
	const float MIN_TIME_BETWEEN_ALLOCATION = .1f;
	
	public int m_min;
	public int m_max = int.MaxValue;
	
	public GameObject m_target;
	public string m_functionName = "OnNumChanged";
	
	int m_increment = 0;
	
	int m_allocated = 1;
	float m_timeToNextAllocation = FIRST_ALLOCATION_TIME;
	float m_timeAllocating;
	
	Transform m_minusButton;
	Transform m_plusButton;
	UILabel m_allocatedLabel;
	
	void Awake()
	{
		m_minusButton = GameObjectUtils.FindChildTransform( transform, "MinusButton" );
		m_plusButton = GameObjectUtils.FindChildTransform( transform, "PlusButton" );
		m_allocatedLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "NumLabel" );
	}
	
	public void Init( int num, int min, int max )
	{
		m_allocated = num;
		m_min = min;
		m_max = max;
		m_increment = 0;
		
		Allocate();
	}
	
	void Update()
	{
		if(m_increment!=0)
		{
			m_timeAllocating += Time.deltaTime;
			
			if(m_timeAllocating > m_timeToNextAllocation)
			{
				m_timeAllocating = 0;
				// Each repeat cuts the wait by a quarter, down to 0.1 s. After the immediate first
				// step, later steps come 1.0, 0.75, 0.5625… seconds apart.
				m_timeToNextAllocation *= .75f;
				m_timeToNextAllocation = Mathf.Max( m_timeToNextAllocation, MIN_TIME_BETWEEN_ALLOCATION );
				
				Allocate();
			}
		}
	}
	
	void Allocate()
	{
		m_allocated += m_increment;
		m_allocated = Mathf.Clamp( m_allocated, m_min, m_max );
		
		m_allocatedLabel.text = "" + m_allocated;
		
		// Init calls this with a zero increment, so the target only hears about changes made by
		// holding a button.
		if(m_increment != 0 && m_target!=null)
		m_target.SendMessage(m_functionName, m_allocated);
		
		// Reaching either bound zeroes the increment, so a held button stops repeating. When min
		// equals max, both buttons end up disabled.
		if(m_allocated == m_min)
		{
			m_increment = 0;
			NGUIUtils.ActivateButton( m_minusButton, false );
		}
		else if(!m_minusButton.collider.enabled)
		NGUIUtils.ActivateButton( m_minusButton, true );
		
		if(m_allocated == m_max)
		{
			m_increment = 0;
			NGUIUtils.ActivateButton( m_plusButton, false );
		}		
		else if(!m_plusButton.collider.enabled)
		NGUIUtils.ActivateButton( m_plusButton, true );
	}
	
	void OnStartAdding()
	{
		m_increment = 1;
		m_timeAllocating = 0;
		m_timeToNextAllocation = FIRST_ALLOCATION_TIME;
		
		Allocate();
	}
	
	void OnStopAdding()
	{
		m_increment = 0;
	}
	
	void OnStartRemoving()
	{
		m_increment = -1;
		m_timeAllocating = 0;
		m_timeToNextAllocation = FIRST_ALLOCATION_TIME;
		
		Allocate();
	}
	
	void OnStopRemoving()
	{
		m_increment = 0;
	}
}
