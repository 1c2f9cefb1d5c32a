/*
 * An on-screen debug log. Lines added with addString appear in a 400 by 400 text area at the top
 * left, and the space key toggles it. instance finds the object named VisualLog or creates one
 * with this component.
 */
using UnityEngine;

public class VisualLog : MonoBehaviour
{
	private static VisualLog instance_;
	public static VisualLog instance
	{
		get
		{
			if (instance_ == null)
			{
				GameObject obj = GameObject.Find("VisualLog");
				if (obj == null)
				{
					obj = new GameObject("VisualLog", new System.Type[]{typeof(VisualLog)});
				}

				instance_ = obj.GetComponent<VisualLog>();
			}

			return instance_;
		}
	}

	string lines_;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Space))
		{
			isVisible = !isVisible;
		}
	}

	void OnGUI()
	{
		if (!isVisible)
			return;

		Rect rect = new Rect(10, 10, 400, 400);
		GUI.TextArea(rect, lines_);
	}

	public void addString(string line)
	{
		// lines_ starts null, and concatenating a null string with text yields just the new line
		// and its newline.
		lines_ += line + "\n";
	}

	bool isVisible = false;
}
