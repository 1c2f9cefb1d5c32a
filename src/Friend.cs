/// <summary>
/// Holds a friend's display name and id as strings.
/// </summary>
public class Friend 
{
    public string name { get; set; }

    public string id { get; set; }

}
