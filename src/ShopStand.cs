/// <summary>
/// Shop item data; both ident fields start null, and regions starts as an empty array.
/// </summary>
public class ShopStand
{
	public string ident = null;
	public string identInternal = null;
	public int souls = 0;
	public string[] regions = new string[0];
        public StandType type;
	public bool isConsume;
}
