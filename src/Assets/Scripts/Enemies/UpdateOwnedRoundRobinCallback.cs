// Called for one enemy (or owner) per frame, in turn, for its slower thinking.
public delegate void UpdateOwnedRoundRobinCallback();
