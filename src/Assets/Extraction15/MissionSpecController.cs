/*
 * Maps each mission mode to one MissionSpec taken from this object's children, indexed by the
 * mode's integer value. Start, profile reset and scenario reset all rescan the children through
 * OverrideSpecs. Other code can also call OverrideSpecs with its own specs to replace entries.
 */
using UnityEngine;

public class MissionSpecController : MonoBehaviour
{
	private static MissionSpecController g_instance = null;
	public static MissionSpecController Instance()
	{
		return g_instance;
	}
	
	private void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Six slots, one for each mode value from 0 to 5; a slot stays null until a spec with that
	/// mode is supplied.
	/// </summary>
	private MissionSpec[] m_specs = new MissionSpec[6];

	private void Start ()
	{
		MissionSpec[] specs = gameObject.GetComponentsInChildren<MissionSpec>();
		OverrideSpecs(specs);
	}

	/// <summary>
	/// A mode value of 6 or more is outside the array and throws an index exception.
	/// </summary>
	public MissionSpec GetSpecForMode( eMode mode )
	{
		return m_specs[(int)mode];
	}

	public void OverrideSpecs(MissionSpec[] specs)
	{
		foreach ( var spec in specs )
		{
			int index = (int)spec.m_mode;
			// Modes of 6 or more are dropped, and when two specs share a mode the later one in the
			// array wins.
			if ( index < 6 )
			{
				m_specs[index] = spec;
			}
		}
	}

	private void OnResetProfile()
	{
		MissionSpec[] specs = gameObject.GetComponentsInChildren<MissionSpec>();
		OverrideSpecs(specs);
	}

	private void OnResetScenario()
	{
		MissionSpec[] specs = gameObject.GetComponentsInChildren<MissionSpec>();
		OverrideSpecs(specs);
	}


}
