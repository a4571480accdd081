/// <summary>
/// Three leaderboard choices in the order me, friend, top, with values 0 to 2.
/// </summary>
public enum leaderboardType {
	me,
	friend,
	top
}
