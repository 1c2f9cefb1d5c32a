/*
 * Builds popups from inspector settings by id. showPopup finds a PopupDescription, creates a
 * GUI_PopupParser and gives it "[popupId]" as its text. It then places the popup relative to
 * objectiveGO, points one of two arrows at the target and shows it. A popup is hidden after
 * showTime seconds by a coroutine, or when the target's UIButton is tapped, because the popup is
 * stored in that button's Data. The instance property finds the scene object named PopupList on
 * first use and caches its component.
 */
using UnityEngine;
using System.Collections;
using System;

public class PopupList : MonoBehaviour
{
	/// <summary>
	/// popupId is matched exactly in showPopup and also forms the text given to the popup.
	/// </summary>
	[Serializable]
	public class PopupDescription
	{
		public string popupId;
		public GameObject objectiveGO;

		public Vector3 popupOffset = Vector3.zero;
		public bool placeInChild = true;
		public PopupPosition popupPos;

		public GUI_NinePath.WidthLinkingSides widthLinking;
		public GUI_NinePath.HeightLinkingSides heightLinking;

		/// <summary>
		/// An exact 0 means unset. The arrow then follows the target's world x plus
		/// arrowHorizontalOffset.
		/// </summary>
		public float arrowHorizontalPosition;
		public float arrowHorizontalOffset;
		
		/// <summary>
		/// Seconds before the popup hides itself. Zero or less keeps it until its target's
		/// UIButton, if it has one, is tapped.
		/// </summary>
		public float showTime;

		public HintParser.TextFormat textFormat;

		public EffectSetting additionalEffectSetting;
	}

	[Serializable]
	public class EffectSetting
	{
		public GameObject effect;
		public GameObject objectForEffect;
		public Vector3 localIndent;

		/// <summary>
		/// Returns null and creates nothing when either object is unassigned. Otherwise the new
		/// instance is parented to objectForEffect at localIndent.
		/// </summary>
		public GameObject playEffect()
		{
			if (effect == null || objectForEffect == null) return null;

			GameObject effectInit = Instantiate(effect) as GameObject;
			effectInit.transform.parent = objectForEffect.transform;
			effectInit.transform.localPosition = localIndent;
			return effectInit;
		}
	}

	public enum PopupPosition
	{
		Top,
		Bottom,
		Left,
		Right
	}
	
	////////////////////////////////////////////////////
	
	public PopupDescription[] popups;
	/// <summary>
	/// Added to the z shift of Top and Bottom popups, leaving room for the arrow.
	/// </summary>
	private const float arrowHeight = 4;
	
	private static PopupList instance_;
	/// <summary>
	/// If no object named "PopupList" exists, GameObject.Find returns null and the first access
	/// throws.
	/// </summary>
	public static PopupList instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = GameObject.Find("PopupList").GetComponent<PopupList>();
			}
			return instance_;
		}
	}


	public GameObject showPopup(string popupId, bool createNewPopup = false)
	{
		// An unknown id returns null and creates nothing.
		PopupDescription popupDescript = Array.Find(popups, obj => {return obj.popupId == popupId;});
		if (popupDescript == null) return null;

		GUI_PopupParser popup = GUI_PopupParser.createNew();
		GUI_NinePath popupNinePath = popup.gameObject.bindObject<GUI_NinePath>();

		popupNinePath.widthLinking = popupDescript.widthLinking;
		popupNinePath.heightLinking = popupDescript.heightLinking;
		popup.curTextFormat = popupDescript.textFormat;

		popup.reset();
		popup.setString("[" + popupDescript.popupId + "]");
		
		// Size is read after the text is set, and these values drive every offset below.
		float popupWidth = popupNinePath.width;
		float popupHeight = popupNinePath.height;
		Vector3 slideIndent = Vector3.zero;

		// проставляем позицию попапу согласно родителю
		if (popupDescript.placeInChild)
		{
			// placeInChild parents the popup to the target at its origin, so the later
			// localPosition shifts are relative to the target. Otherwise the popup is only moved
			// to the target's world position.
			popup.gameObject.transform.parent = popupDescript.objectiveGO.transform;
			popup.gameObject.transform.localPosition = Vector3.zero;
		}
		else
		{
			popup.gameObject.transform.position = popupDescript.objectiveGO.transform.position;	
		}
		// Copies the target's layer onto the popup and all of its descendants.
		popup.gameObject.transform.applyToAllObjectsRecursively(obj=>{obj.gameObject.layer = popupDescript.objectiveGO.layer;});

		// двигаем попап
		switch(popupDescript.popupPos)
		{
		case PopupPosition.Top:
			// Top moves by 1 in y and, in z, by the target renderer's extents.z plus arrowHeight
			// plus half the popup height. For example, extents 10 and height 20 give 10 + 4 + 10 =
			// 24. Bottom mirrors this, and Left and Right get no shift.
			popup.gameObject.transform.Translate(0, 1, popupDescript.objectiveGO.renderer.bounds.extents.z + arrowHeight + popupHeight / 2);
			break;
		case PopupPosition.Bottom:
			popup.gameObject.transform.Translate(0, 1, -(popupDescript.objectiveGO.renderer.bounds.extents.z + arrowHeight + popupHeight / 2) );
			break;
		}
		
		// LEFT adds width/2 in x and RIGHT subtracts it. The height switch below does the same in
		// z for BOTTOM and TOP.
		switch (popupDescript.widthLinking)
		{
		case GUI_NinePath.WidthLinkingSides.LEFT:
			popup.gameObject.transform.localPosition += new Vector3(popupWidth / 2, 0, 0);
			break;
		case GUI_NinePath.WidthLinkingSides.RIGHT:
			popup.gameObject.transform.localPosition += new Vector3(-popupWidth / 2, 0, 0);
			break;
		}
		
		switch (popupDescript.heightLinking)
		{
		case GUI_NinePath.HeightLinkingSides.BOTTOM:
			popup.gameObject.transform.localPosition += new Vector3(0, 0, popupHeight / 2);
			break;
		case GUI_NinePath.HeightLinkingSides.TOP:
			popup.gameObject.transform.localPosition += new Vector3(0, 0, -popupHeight / 2);
			break;
		}
		
		// popupOffset is applied last, in the popup's own space.
		popup.gameObject.transform.Translate(popupDescript.popupOffset);

		// двигаем стрелку
			GameObject popArrowBottom = popup.gameObject.getFirstGameObjectInChilds("PopupArrowBottom");
			GameObject popArrowTop = popup.gameObject.getFirstGameObjectInChilds("PopupArrowTop");

		float arrowPos = 0f;
		if (popupDescript.arrowHorizontalPosition == 0f) {
			arrowPos = popupDescript.objectiveGO.transform.position.x + popupDescript.arrowHorizontalOffset;
		} else {
			arrowPos = popupDescript.arrowHorizontalPosition;	
		}

		// Bottom shows the top arrow, and every other position shows the bottom arrow. Only the
		// active arrow's x changes.
		if (popupDescript.popupPos == PopupPosition.Bottom)
		{
			popArrowTop.SetActive(true);
			popArrowTop.transform.position = new Vector3(arrowPos,
			                                             popArrowTop.transform.position.y,
			                                             popArrowTop.transform.position.z);
			
				popArrowBottom.SetActive(false);
		}
		else
		{
			popArrowBottom.SetActive(true);
			popArrowBottom.transform.position = new Vector3(arrowPos,
			                                                popArrowBottom.transform.position.y,
			                                                popArrowBottom.transform.position.z);
			
				popArrowTop.SetActive(false);
		}

		// Storing the popup in Data lets onClickAction find which popup to hide when the target is
		// tapped.
		UIButton uiButton = popupDescript.objectiveGO.GetComponent<UIButton>();
		if (uiButton != null)
		{
			uiButton.Data = popup;
			uiButton.AddInputDelegate(onClickAction);
		}

		if (popupDescript.showTime > 0)
		{
			StartCoroutine(waitAndHide(popupDescript.showTime, popup));
		}

		GameObject effect = null;
		if (popupDescript.additionalEffectSetting != null)
		{
			effect = popupDescript.additionalEffectSetting.playEffect();
		}

		// Top passes 10 to Show and every other position passes -10, along with the effect or
		// null.
		popup.Show(popupDescript.popupPos == PopupPosition.Top ? 10 : -10, effect);
		return popup.gameObject;
	}
	
	IEnumerator waitAndHide(float time, GUI_PopupParser popupToHide = null)
	{
		yield return new WaitForSeconds(time);
		
		hidePopup(popupToHide);
	}
	
	/// <summary>
	/// Only TAP events count. The delegate removes itself first, so each registration hides at most
	/// one popup.
	/// </summary>
	private void onClickAction(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			pointer.targetObj.RemoveInputDelegate(onClickAction);
			GUI_PopupParser popupToHide = pointer.targetObj.Data as GUI_PopupParser;
			if (popupToHide != null)
			{
				hidePopup(popupToHide);
			}
		}
	}
	
	public void hidePopup(GUI_PopupParser popupToHide)
	{
		// Detaching first means the popup no longer follows the target's transform while it hides.
		popupToHide.transform.parent = null;

		popupToHide.Hide();
	}
}
