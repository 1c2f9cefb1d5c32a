/// <summary>
/// String constants for GameObject tag names, with separate tags for dead enemies and dead allies.
/// </summary>
public class Tag
{
	public static readonly string Untagged = "Untagged";
	public static readonly string Mock = "Mock";

	public static readonly string Enemy = "Enemy";           // враги
	public static readonly string DeadEnemy = "DeadEnemy";   // враги
	public static readonly string Allied = "Allied";         // свои
	public static readonly string DeadAllied = "DeadAllied"; // свои
}
