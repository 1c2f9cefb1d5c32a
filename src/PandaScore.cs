/// <summary>
/// One score entry: id, alias, score and level.
/// </summary>
public class PandaScore
{
    public string id { get; set; }

    public string alias { get; set; }

    public int score { get; set; }

    public int level { get; set; }
}
