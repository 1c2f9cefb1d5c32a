/*
 * A wave entry that shows its index in a SpriteText and keeps its cost in a field. create
 * instantiates the prefab. waveIndex reads and writes the displayed text, so Awake must bind that
 * text first.
 */
using UnityEngine;


public class WaveListItem : BaseGuiControl 
{
	#region Path constants
	public static readonly string ResourcePath = "GUI/Controls/WaveListItem";
	#endregion
	
	#region Variables
	private SpriteText waveIndex_;
	
	private int waveCost_ = 0;
	
	#endregion
	
	#region Properties
	
	public int waveCost
	{
		get { return waveCost_; }
		set { waveCost_ = value; }
	}
	
	public int waveIndex
	{
		get 
		{
			int val = 0;
			// If the text does not parse, TryParse sets val to 0, so the index reads as 0.
			int.TryParse(waveIndex_.PlainText, out val);
			
			return val;
		}
		set { waveIndex_.Text = value.ToString(); }
	}
	
	#endregion
	
	#region Unity functions
	private void Awake()
	{
		waveIndex_ = this.bindControl<SpriteText>("WaveIndex");
	}
	#endregion
	
	#region Functions
	public static WaveListItem create()
	{
		GameObject newInstance = Instantiate(Resources.Load(ResourcePath)) as GameObject;
		return newInstance.GetComponent<WaveListItem>();
	}
	#endregion
}
