/*
 * Turns a UISlider into a two-state toggle. Taps and releases animate the value to 0 or 1 with
 * iTween, and SetSliderValue copies each step into sliderValue. When the tween completes,
 * onChangeValue receives the final value.
 */
using System;
using UnityEngine;

public class GUI_Slider : MonoBehaviour {
	public Action<float> onChangeValue;

	private UISlider slider_;
	/// <summary>
	/// The last value set through SetSliderValue. Start uses it as the default, and input handling
	/// compares it with the live value to tell a tap from a drag.
	/// </summary>
	private float sliderValue;
	private UISlider slider {
        get {
            if (slider_ == null) {
                slider_ = GetComponent<UISlider>();
            }

            return slider_;
        }
    }
	void Start () {
		slider.AddInputDelegate(SliderInput);
		
		slider.defaultValue = sliderValue;
	}
	
	private void SliderInput(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// An unmoved tap flips the toggle: 0 goes to 1 and anything else goes to 0. After a
			// drag from 0 or 1, the value snaps to whichever side of 0.5 it reached.
			if(sliderValue == slider.Value){
				changeSliderTween(slider.Value == 0f ? 1 : 0);
			}else if(sliderValue == 0f){
				changeSliderTween(slider.Value > 0.5f ? 1 : 0);
			}else if(sliderValue == 1f){
				changeSliderTween(slider.Value < 0.5f ? 0 : 1);
			}
		}
		// A release snaps to the nearest end, so 0.7 goes to 1 and 0.3 goes to 0. Exactly 0.5
		// rounds to 0.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) {
			changeSliderTween(Mathf.RoundToInt(slider.Value));
		}
	}

	private void changeSlider() {
		changeSliderTween(slider.Value == 0f ? 1 : 0);
	}
	
	/// <summary>
	/// At speed 5, a full 0-to-1 move takes about 0.2 s. The tween ignores the time scale, so it
	/// still runs while the game is paused.
	/// </summary>
	private void changeSliderTween(int val){
		iTween.ValueTo(gameObject, iTween.Hash("from", slider.Value,
		                                       "to", val,
		                                       "speed", 5.0f,
		                                       "easetype", "linear",
		                                       "onupdate", "SetSliderValue",
		                                       "oncomplete", "changeValueComplete",
		                                       "ignoretimescale", true));
	}
	
	/// <summary>
	/// iTween calls this by the name given in "onupdate", and it calls changeValueComplete by its
	/// "oncomplete" name. Renaming either method breaks the toggle.
	/// </summary>
	public void SetSliderValue(float newValue) {
		if (slider != null) {
			slider.Value = sliderValue = newValue;
		}
	}

	private void changeValueComplete(){
		if(onChangeValue != null){
			onChangeValue(sliderValue);
		}
	}
}
