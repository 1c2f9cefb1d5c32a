// Stand-in for the EZ GUI sprite and GUI kit: UIScrollList and its items (UIListItemContainer).
using System.Collections.Generic;
using UnityEngine;

public abstract class ControlBase : MonoBehaviour, IUIObject
{
	public object Data { get; set; }

	// Lists and their items take no input delegates here, so there is none to remove.
	public void RemoveInputDelegate(EZInputDelegate del) { }
}

public class UIListItemContainer : ControlBase, IUIListObject
{
}

/// <summary>
/// Holds its items as children in order. ScrollPosition runs from 0 (first item) to 1 (last); the
/// snapped item is the one the list scrolls to, or the one nearest to where it was put.
/// Scrolling goes on while the game is paused (unscaled time).
/// </summary>
public class UIScrollList : ControlBase
{
	public Vector2 viewableArea;
	public bool touchScroll = true;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvokeOnSelect = string.Empty;

	readonly List<IUIListObject> items = new List<IUIListObject>();
	float scrollPos;
	float scrollFrom, scrollTo, scrollTime, scrollElapsed;
	bool scrolling;
	int snapIndex;

	public int Count { get { return items.Count; } }

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < items.Count ? items[index] : null;
	}

	/// <summary>Adds the object (as a UIListItemContainer when it holds no list item) at the end.</summary>
	public IUIListObject AddItem(GameObject itemGO)
	{
		IUIListObject item = itemGO.GetComponent<IUIListObject>();
		if (item == null)
			item = itemGO.AddComponent<UIListItemContainer>();
		itemGO.transform.parent = transform;
		items.Add(item);
		return item;
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in items)
		{
			if (item.gameObject == null)
				continue;
			if (destroy)
				Destroy(item.gameObject);
			else
				item.transform.parent = null;
		}
		items.Clear();
		ScrollPosition = 0;
	}

	public float ScrollPosition
	{
		get { return scrollPos; }
		set
		{
			scrolling = false;
			scrollPos = Mathf.Clamp01(value);
			snapIndex = Mathf.RoundToInt(scrollPos * Mathf.Max(0, items.Count - 1));
		}
	}

	public void ScrollListTo(float pos) { ScrollPosition = pos; }

	/// <summary>Scrolls evenly to the item over scrollTime seconds (at once when 0).</summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		if (items.Count == 0)
			return;
		index = Mathf.Clamp(index, 0, items.Count - 1);
		float target = items.Count > 1 ? (float)index / (items.Count - 1) : 0f;
		if (scrollTime <= 0)
		{
			ScrollPosition = target;
			return;
		}
		snapIndex = index;
		scrollFrom = scrollPos;
		scrollTo = target;
		this.scrollTime = scrollTime;
		scrollElapsed = 0;
		scrolling = true;
	}

	void Update()
	{
		if (!scrolling)
			return;
		scrollElapsed += Time.unscaledDeltaTime;
		float t = Mathf.Clamp01(scrollElapsed / scrollTime);
		scrollPos = Mathf.Lerp(scrollFrom, scrollTo, t);
		if (t >= 1)
			scrolling = false;
	}

	public IUIListObject SnappedItem
	{
		get
		{
			return items.Count == 0 ? null : items[Mathf.Clamp(snapIndex, 0, items.Count - 1)];
		}
	}

	/// <summary>Length of the items (their sprites' widths) that does not fit in viewableArea.</summary>
	public float UnviewableArea
	{
		get
		{
			float length = 0;
			foreach (IUIListObject item in items)
			{
				SpriteRoot s = item.gameObject.GetComponent<SpriteRoot>();
				if (s != null)
					length += s.width;
			}
			return Mathf.Max(0, length - viewableArea.x);
		}
	}

	/// <summary>Stand-in only: the item at index is tapped: the list snaps to it and calls methodToInvokeOnSelect.</summary>
	public void SimulateSelect(int index)
	{
		if (GetItem(index) == null)
			return;
		ScrollToItem(index, 0);
		EZMethodCall.Invoke(scriptWithMethodToInvoke, methodToInvokeOnSelect, this);
	}
}
