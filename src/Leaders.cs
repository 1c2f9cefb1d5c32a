/*
 * Holds per-level leaders: level number, leader id, and a total kept as a string.
 */
using System.Collections.Generic;

public class Leaders
{
    public IEnumerable<LevelLeader> leaders;
}


public class LevelLeader
{
    public int level;
    public string leader_id;
    public string total;
}
