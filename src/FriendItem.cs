/// <summary>
/// One leaderboard row; an empty Pic gives the default avatar and MaxScoreThisWeek orders the
/// ranking.
/// </summary>
public class FriendItem
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Pic { get; set; }
    public int MaxScoreThisWeek { get; set; }

}
