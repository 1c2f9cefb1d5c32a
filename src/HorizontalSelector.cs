/*
 * A horizontal scroll list of WaveListItem entries under a ribbon texture that scrolls with it.
 * Awake binds the list and ribbon and routes list selection to itemSelected, and Start computes
 * the ribbon's units per pixel. Each LateUpdate shifts the ribbon texture and raises
 * onItemSelected when the snapped item changes.
 */
using UnityEngine;

public class HorizontalSelector : BaseGuiControl 
{
	#region Variables
	private UIScrollList scrollList_;
	private GameObject ribbon_;
	private Sprite ribbonSprite_;
	
	private float parrotsPerPixels_ = 0.0f;
	
	private float ribbonOffset_ = 0.0f;
	
	private IUIListObject lastSelectedItem_ = null;
	#endregion
	
	#region Properties
	public event System.Action<WaveListItem> onItemSelected = null;
	
	public WaveListItem selectedItem
	{
		get
		{
			IUIListObject snappedItem = scrollList_.SnappedItem;
			
			if (snappedItem != null)
			{
				return snappedItem.gameObject.GetComponent<WaveListItem>();
			}
			return null;
		}
	}
	#endregion
	
	#region Functions
	public void selectLast()
	{
		if (scrollList_.Count > 0)
		{
			scrollList_.ScrollToItem(scrollList_.Count-1, 1.0f);
		}
	}
	#endregion
	
	#region Unity functions
	private void Awake()
	{
		scrollList_ = bindControl<UIScrollList>("ScrollList");
		ribbonSprite_ = bindControl<Sprite>("Ribbon");
		ribbon_ = ribbonSprite_.gameObject;
		
		scrollList_.scriptWithMethodToInvoke = this;
		scrollList_.methodToInvokeOnSelect = "itemSelected";
	}
	
	private void Start () 
	{
		// The ribbon width divided by its pixel width; LateUpdate uses it to turn scroll distance
		// into pixels.
		parrotsPerPixels_ = ribbonSprite_.width/ribbonSprite_.PixelSize.x;
	}
	
	void itemSelected()
	{
		if(onItemSelected != null)
		{
			onItemSelected(selectedItem);
		}
	}
	
	private void LateUpdate()
	{
		// For example, with a pixel width of 200 and a ribbon position of 450, the remainder is 50
		// and the offset is 50 / 200 = 0.25, always between 0 and 1.
		float ribbonLocalPosition = (scrollList_.ScrollPosition * scrollList_.UnviewableArea / parrotsPerPixels_);
		ribbonOffset_ = (ribbonLocalPosition % ribbonSprite_.PixelSize.x)/ribbonSprite_.PixelSize.x;
		ribbon_.renderer.material.mainTextureOffset = new Vector2(ribbonOffset_, 0.0f);
		
		// Compares references, so the event also fires when scrolling alone snaps to a new item,
		// and with null when nothing is snapped.
		if(scrollList_.SnappedItem != lastSelectedItem_)
		{
			lastSelectedItem_ = scrollList_.SnappedItem;
			if(onItemSelected != null)
			{
				onItemSelected(selectedItem);
			}
		}
	}
	#endregion

	#region add items
	public void addItem(GameObject item)
	{
		scrollList_.AddItem(item);
	}
	#endregion
}
