// The sight cone's display state; the value indexes SightCone.m_models.
public enum eSightConeState
{
	INACTIVE,
	ACTIVE,
	INACTIVE_PRESSED,
	ACTIVE_PRESSED,
}
