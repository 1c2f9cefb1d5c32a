/// <summary>
/// An analytics event for the game server: its name, the level it happened on (-1 outside a
/// level), four free parameters, a number and a flag.
/// </summary>
public class StatEvent
{
	public string eventName;
	public int level;
	public object param1;
	public object param2;
	public object param3;
	public object param4;
	public int value;
	public bool flag;

	/// <summary>
	/// When false, Stat.sendEvent returns only after the server has answered.
	/// </summary>
	public bool sendAsynth = true;

	public StatEvent(string eventName, int level = 0, object param1 = null, object param2 = null, object param3 = null, object param4 = null, int value = 0, bool flag = false)
	{
		this.eventName = eventName;
		this.level = level;
		this.param1 = param1;
		this.param2 = param2;
		this.param3 = param3;
		this.param4 = param4;
		this.value = value;
		this.flag = flag;
	}

	static readonly int[] currentSoulsGroups = { 0, 50, 100, 250, 500, 1000, 2500, 5000 };
	static readonly int[] goldGroups = { 0, 100, 200, 300, 500, 750, 1000, 1500, 2000, 3000 };
	static readonly int[] soulsGroups = { 0, 1, 10, 25, 50, 100, 200, 500 };
	static readonly int[] minutesGroups = { 0, 1, 5, 10, 15, 30, 60, 120 };

	/// <summary>
	/// The souls the player holds.
	/// </summary>
	public static string groupCurrentSouls(int souls)
	{
		return group(souls, currentSoulsGroups);
	}

	public static string groupGold(int gold)
	{
		return group(gold, goldGroups);
	}

	/// <summary>
	/// The souls a level gave.
	/// </summary>
	public static string groupSouls(int souls)
	{
		return group(souls, soulsGroups);
	}

	/// <summary>
	/// TimeTracking passes the session length in minutes.
	/// </summary>
	public static string groupTime(int minutes)
	{
		return group(minutes, minutesGroups);
	}

	/// <summary>
	/// Each bound starts a group that ends before the next bound, e.g. 120 in {0, 100, 200} gives
	/// "100-199" and 250 gives "200+". A one-number group gives that number alone, and a number
	/// below the first bound falls into the first group.
	/// </summary>
	static string group(int number, int[] bounds)
	{
		int i = bounds.Length - 1;
		while (i > 0 && number < bounds[i])
		{
			i--;
		}

		if (i == bounds.Length - 1)
		{
			return bounds[i] + "+";
		}

		int last = bounds[i + 1] - 1;
		return last == bounds[i] ? last.ToString() : string.Format("{0}-{1}", bounds[i], last);
	}
}
