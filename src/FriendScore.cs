/// <summary>
/// Pairs a friend with an integer score.
/// </summary>
public class FriendScore
{
    public Friend friend { get; set; }

    public int score { get; set; }
}
