// Whether a block exit must have a door or must have none.
public enum eDoorRequirements
{
	NO_DOOR,
	FORCE,
}
