// A queued HUD message of MessageManager2d: its text, how long it shows and its id (for updating it in place).
public struct StaticMessage
{
	public string	text;
	public float	time;
	public int		id;
}
