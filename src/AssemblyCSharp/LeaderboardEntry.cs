/// <summary>
/// One leaderboard row, with position and percentile stored as strings and score as a double.
/// </summary>
public class LeaderboardEntry{
	public string username;
	public string crystalplayerid;
	public string position;
    public double score;
	public string percentile;
}
