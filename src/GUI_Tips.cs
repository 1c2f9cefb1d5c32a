/*
 * Tip dialog window. It starts inactive; in a game scene it hides the in-game GUI and waits for
 * onGUIHide before loading its materials, and elsewhere it loads at once. The window turns on only
 * when the MaterialLoader reports that loading is done. setCurrentTip binds a tip, wires the
 * button to next or close and pauses the game for non-skill-tree tips; close removes the pause,
 * unloads materials, restores the GUI and destroys the window.
 */
using System;
using UnityEngine;

public class GUI_Tips : MonoBehaviour
{
	private Tips.Tip currentTip_;
	public Tips.Tip currentTip {
		get { return currentTip_; }
		private set { currentTip_  = value;}
	}
	private GUI_NinePath_Button closeButton_;
	private GUI_NinePath_Button closeButton { 
		get { 
			if(closeButton_ == null)
				closeButton = Utils.bindObject<GUI_NinePath_Button>("TipButton", transform);
			return closeButton_; 
		}
		set { closeButton_ = value; }
	}
	
	public Action onTipClose;

    void Start() {
        gameObject.SetActive(false); // чтобы не мелькало во время загрузки

        if (GameSettings.instance != null) {
            // A present GameSettings marks an in-game scene.
            GUI_InGame.hideGui(false, false, true);

            GUI_InGame.instance.onGUIHide += OpenWithDelay;
        }
        else {
            OpenWithDelay();
        }
    }

    void OpenWithDelay() {
        // Unsubscribes so the dialog opens once per GUI hide.
        if (GUI_InGame.instance != null) GUI_InGame.instance.onGUIHide -= OpenWithDelay;

        MaterialLoader mat = GetComponent<MaterialLoader>();
        if (mat != null)
        {
            // Removing the handler first keeps asyncOpen from being subscribed twice.
            mat.onLoad -= asyncOpen;
            mat.onLoad += asyncOpen;   
            mat.load();
        }
    }

    private void asyncOpen()
    {
        gameObject.SetActive(true);
        AudioManager.instance.playSound("uiSFX/uiWindowOpen", gameObject, false, true);
    }
	
	public void setCurrentTip(Tips.Tip _tip) {
        currentTip = _tip;
        currentTip.tipDialog = this; // добавляем ссылку

        // Both handlers are removed first, so calling setCurrentTip again leaves only one.
        closeButton.onClick -= next;
        closeButton.onClick -= close;
        if (currentTip.nextTip != null) {
            closeButton.onClick += next;
            // Tips with a follow-up get a Next button; a last tip gets LearnMore if it is a
            // skill-tree tip and Okay otherwise.
            closeButton.setLabel("[GUI/Next]");
        }
        else {
            if (currentTip.tipType == Tips.Tip.TipType.Skilltree) {
                closeButton.setLabel("[GUI/LearnMore]");
			}
            else {
                closeButton.setLabel("[GUI/Okay]");
            }           
            closeButton.onClick += close;

        }

        if (_tip.tipType != Tips.Tip.TipType.Skilltree) TheGame.pause = true;
    }
	

	private void close() {
        currentTip.isClosed = true;

        MaterialLoader mat = GetComponent<MaterialLoader>();
        if (mat != null) mat.unload();

        AudioManager.instance.playSound("uiSFX/uiWindowClose", gameObject, false, true);
        // Unpauses even for skill-tree tips, which never paused the game.
        TheGame.pause = false;
        if (GameSettings.instance != null) GUI_InGame.showGui(false);

		if(onTipClose != null) onTipClose();

		Destroy(gameObject);
	}

    private void next() {
        currentTip.isClosed = true;
        // The follow-up tip is created through Tips with shownImmediately set; this window is not
        // closed here.
        currentTip.nextTip.shownImmediately = true;

        Tips.instance.createNewTip(currentTip.nextTip);
    }
}
