// What Health sends with the OnHurt message: who hurt the object, by how much, and the health left.
using UnityEngine;

public struct OnHurtParams
{
	public GameObject	m_attacker;
	public float		m_damage;
	public float		m_newHealth;
}
