namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Num friends metric.
	/// </summary>
	public enum NumFriendsMetric
	{
		/// <summary>
		/// Members are passed to LogNumFriends as the metric argument.
		/// </summary>
		NumNeighbor,
		NumSnFriends,
		NumFriendsWithApp,
		NumNonFriendNeighbors
	}
}
