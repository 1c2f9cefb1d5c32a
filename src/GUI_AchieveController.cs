/*
 * Builds the achievements screen once, at Start, as a two-column scroll list. Achievements for the
 * current game type are laid out in pairs: each odd entry makes a new line prefab and fills its
 * first column, and the next entry fills the second column of the same line. Column width comes
 * from the GUI camera's visible width. Each cell gets a title, a localized hint, an icon and a
 * progress bar, drawn by setProgress. Finished lines are queued and added to the scroll list only
 * after the loop, and every time the screen is enabled the list scrolls back to the top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_AchieveController : MonoBehaviour
{
    public UIScrollList statScroll;
    public GameObject achieveLineGO;      
    public Material desaturationMaterial;

	void Start ()
	{
		GameObject line = null;
		GameObject cell, icon = null;
	    var cam = GameObject.Find("GUI_Camera").camera;

        Zoom.ViewSize vs = new Zoom.ViewSize(cam);
	    // Example: a visible width of 960 gives width = 960 / 2 - 120 = 360, and puts the second
	    // column at x = 490.
	    var dist = vs.right.Value - vs.left.Value;
	    var width = dist / 2 - 120;
	    var position = new Vector3();

	    var cellQueue = new Queue<GameObject>();
	    var i = 0;
		foreach(Achievements.Achievement achieve in Achievements.instance.ToList())
		{
		    if (!achieve.GameTypeIsCorrect())
		    {
                continue;
            }

			// i counts only the achievements that passed the game-type check, so a skipped entry
			// never leaves an empty slot in a line.
			i++;
			// :::::::: КОЛОНКА
			if(i % 2 == 1)
			{
				line = Instantiate(achieveLineGO) as GameObject;	   
				cell = line.transform.FindChild("FirstColumn").gameObject;

                // True for i = 1, 5, 9 and so on, which is the first, third and fifth line, so the
                // background strip is hidden on every other line.
                if ((i - 1)%4 == 0)
		        {
                    line.transform.FindChild("BackLines_Achieve").gameObject.SetActive(false);        
                }

				cellQueue.Enqueue(line);
				position = cell.transform.localPosition;
				position.x = 20F;
			}
			else
			{
				// The else branch reuses the line made for the previous odd entry, so line is
				// always set by the time it is reached.
				cell = line.transform.FindChild("SecondColumn").gameObject;
				position = cell.transform.localPosition;
				position.x = dist / 2 + 10;
			}

			// :::::::: Создаем достижения
			 
			var progressBarBack = cell.transform.FindChild("ProgressBar_Back").GetComponent<GUI_NinePath_Panel>();	
			var progressBarFill = cell.transform.FindChild("ProgressBar_Fill").GetComponent<GUI_NinePath_Panel>();
			var progressText = progressBarBack.transform.FindChild("Right").FindChild("Progress").GetComponent<SpriteText>();
			var achieveText = cell.transform.FindChild("Title").GetComponent<SpriteText>();
			progressBarBack.GetComponent<GUI_NinePath_Panel>().defaultWidth = width;
			progressBarBack.GetComponent<GUI_NinePath_Panel>().width = width;
				
			cell.transform.localPosition = position;		
			cell.GetComponent<HintParser>().width = width;
			achieveText.Text = achieve.getName();
			cell.GetComponent<HintParser>().setString(new string[] { TheGame.localization.getLocalizedString(string.Format("[{0}/AchieveDescription]", achieve.ident))});			

			// An empty stat name yields -1 instead of a counter lookup.
			var achievedStat = achieve.stat_name == string.Empty ? -1 : StatisticsController.instance.getCounterValue(achieve.stat_name);
            var targetStat = achieve.stat_count;

		    icon = Achievements.instance.setAchievementIcon(achieve.ident, Utils.getFirstGameObjectInChilds(cell, "Icon"), null, desaturationMaterial);
            Utils.applyToAllObjectsRecursively(icon.transform, obj =>
		    {
		        var sprite = obj.GetComponent<PackedSprite>();
		        
                if (sprite != null)
		        {
		            sprite.SetPlane(SpriteRoot.SPRITE_PLANE.XY);
		        }
		    });
		    // Puts the icon's first child at local z = -1, one unit in front of the rest of the
		    // icon.
		    icon.transform.GetChild(0).localPosition = new Vector3(0, 0, -1);

            // Обновление прогрессбарь
			setProgress(progressText, progressBarBack, progressBarFill, achievedStat, targetStat, achieve.showProgress);
		}
		
		while(cellQueue.Count > 0)
            statScroll.AddItem(cellQueue.Dequeue());

		 // The rotation runs after every item has been added.
		 statScroll.transform.Rotate(90, 0, 0);
	}
	
	void OnEnable()
	{
		statScroll.ScrollListTo(0);
	}

    /// <summary>
    /// Shows current against target progress, or hides the bar and clears the text when the target
    /// is 1 or showProgress is false. The value is clamped to the target, and the fill length
    /// scales the back bar's width. Example: 3 of 10 on a 360-wide back gives 108. If the result is
    /// shorter than the fill's own defaultWidth, the fill is hidden rather than shrunk. Example: 15
    /// of 10 is clamped to 10, so the text reads 10/10 and the fill gets the full width.
    /// </summary>
    void setProgress(SpriteText progressText, GUI_NinePath_Panel backProgBar, GUI_NinePath_Panel fillProgBar, int currentStatValue, int requireStatValue, bool showProgress = true)
    {
        if (requireStatValue != 1 && showProgress)
        {
            currentStatValue = currentStatValue > requireStatValue ? requireStatValue : currentStatValue;
            progressText.Text = currentStatValue + "/" + requireStatValue;

            var linLen = (currentStatValue * backProgBar.defaultWidth) / requireStatValue;

            if (linLen < fillProgBar.defaultWidth)
            {
                fillProgBar.gameObject.SetActive(false);
            }
            else
            {
                fillProgBar.defaultWidth = linLen;
            }
            fillProgBar.updatePanel();
        }
        else
        {
            progressText.Text = string.Empty;
            backProgBar.gameObject.SetActive(false);
            fillProgBar.gameObject.SetActive(false);
        }	
    }
}
