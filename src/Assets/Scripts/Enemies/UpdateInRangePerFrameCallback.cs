// Called every frame for an enemy that is within update range of the player.
public delegate void UpdateInRangePerFrameCallback();
