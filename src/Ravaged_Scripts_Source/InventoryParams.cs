/*
 * Holds two switches, read through EnforceServerValues and EnforceLocalValues, on a single
 * component exposed by the static Instance that Awake sets. OnSaveTweaks and OnLoadTweaks keep
 * both flags under the InventoryParams path of a profile.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

class InventoryParams : MonoBehaviour
{
	public bool m_enforceServerValues = true;

	public bool m_enforceLocalValues = true;

	/// <summary>
	/// Null until Awake runs; a later instance replaces an earlier one.
	/// </summary>
	private static InventoryParams g_instance = null;

	private void Awake()
	{
		g_instance = this;
	}

	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("InventoryParams");
		profile.SerialiseValue<bool>("m_enforceServerValues", ref this.m_enforceServerValues);
		profile.SerialiseValue<bool>("m_enforceLocalValues", ref this.m_enforceLocalValues);
		profile.PopPath();
	}

	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("InventoryParams");
		profile.SerialiseValue<bool>("m_enforceServerValues", ref this.m_enforceServerValues);
		profile.SerialiseValue<bool>("m_enforceLocalValues", ref this.m_enforceLocalValues);
		profile.PopPath();
	}

	public bool EnforceServerValues()
	{
		return this.m_enforceServerValues;
	}

	public bool EnforceLocalValues()
	{
		return this.m_enforceLocalValues;
	}

	public static InventoryParams Instance()
	{
		return InventoryParams.g_instance;
	}
}
