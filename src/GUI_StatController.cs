/*
 * Builds a scrolling statistics list from the inspector entries in statStrings. A Title entry
 * creates a title row. Stat entries fill rows two at a time, left column then right, with names
 * and values set from localisation keys through a GUI_StatParser whose output target is redirected
 * for each text. Once built, all rows go into the scroll list, and every enable scrolls it back to
 * the top.
 */
using UnityEngine;

using System.Collections.Generic;

public class GUI_StatController : MonoBehaviour 
{
	[System.Serializable]
	public class StatisticOutput
	{
		public enum OutputType
		{
			Title,
			Stat
		}
		
		public string text;
		public OutputType type = OutputType.Stat;
	}
	
	private GUI_StatParser statParser_;
	private GUI_StatParser statParser
	{
		get 
		{ 
			if (statParser_ == null)
			{
				statParser_ = GetComponent<GUI_StatParser>();
			}
			return statParser_; 
		}
	}
	
	public StatisticOutput[] statStrings;
	
	public GameObject titleGO;
	public GameObject rowGO;
	
	public UIScrollList scroll;
	
	private void Start()
	{
		GameObject currentRow = null;
		// Counts the stats since the last title. For example, Title, A, B, C gives a title row,
		// then a row with A left and B right, then a row with C left.
		int row = 0;
		List<GameObject> rows = new List<GameObject>();

		// Without a GUI_StatParser on this object, no rows are built.
		if (statParser == null)
		{
			return;
		}
		
		GameObject cont;
		
		Zoom.ViewSize size = new Zoom.ViewSize(GameObject.Find("GUI_Camera").camera);
		// The horizontal extent of the GUI_Camera view, right edge minus left edge.
		float width = size.right.Value - size.left.Value;

		foreach (StatisticOutput stat in statStrings)
		{
			if (stat.type == StatisticOutput.OutputType.Title)
			{
				currentRow = createRow(titleGO);
				rows.Add(currentRow);
				
				currentRow.GetComponent<LocalText>().template = "[Stat/" + stat.text + "]";
				currentRow.GetComponent<LocalText>().Translate();
				row = 0;
			}
			else
			{
				if (row % 2 == 0)
				{
					currentRow = createRow(rowGO);
					rows.Add(currentRow);
					
					cont = currentRow.transform.Find("LeftCollumn").gameObject;
				}
				else
				{
					cont = currentRow.transform.Find("RightCollumn").gameObject;
					
					// Takes the position of the parser's current target, the left column's Data
					// object, and moves the right column to half the view width.
					Vector3 pos = statParser.outputObject.transform.localPosition;
					pos.x = width / 2.0f;
					cont.transform.localPosition = pos;
				}
	
				// The same parser is reused: each text points it at a new object and calls
				// reset(null) before setString.
				statParser.outputObject = cont.transform.FindChild("Name").gameObject;
				statParser.reset(null);
				// A stat text of "Kills" yields the keys "[Stat/Kills_Name]" and
				// "[Stat/Kills_Data]".
				statParser.setString("[Stat/" + stat.text + "_Name]");
				
				statParser.outputObject = cont.transform.FindChild("Data").gameObject;
				statParser.reset(null);
				statParser.setString("[Stat/" + stat.text + "_Data]");

				++row;
			}
		}
		
		foreach (GameObject r in rows)
		{
			if (scroll != null)
			{
				scroll.AddItem(r);
			}
		}
		
		scroll.transform.Rotate(new Vector3(90.0f, 0.0f, 0.0f));
	}
	
	private GameObject createRow(GameObject templateGO)
	{
		GameObject rowInstance = Instantiate(templateGO) as GameObject;
		// New rows are parented to this object until the scroll list takes them in.
		rowInstance.transform.parent = gameObject.transform;
		
		return rowInstance;
	}
	
	private void OnEnable()
	{

		scroll.ScrollListTo(0f);
	}
}
