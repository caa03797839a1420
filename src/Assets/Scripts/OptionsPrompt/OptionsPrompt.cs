/*
 * Copies the fifteen settings in Global.options onto sliders and back. ShowCurrentOption pushes
 * each stored value into its slider and has that slider's LobbyOptionSlider handle it.
 * UploadCurrent writes every slider value back, cast to int.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsPrompt : MonoBehaviour {
	public bool inGameMenu = false;

	public Slider shadow;
	public Slider antialiasing;
	public Slider texture;
	public Slider master;
	public Slider music;
	public Slider sfx;
	public Slider keyboard;
	public Slider fullScreen;
	public Slider uiScale;
	public Slider worldDetail;
	public Slider ssao;
	public Slider motionBlur;
	public Slider globalIllumination;
	public Slider cursorSettings;
	public Slider autoSave;


	public void ShowCurrentOption() {
		SetSlider(shadow, Global.options.shadow);
		SetSlider(antialiasing, Global.options.antialiasing);
		SetSlider(texture, Global.options.texture);
		SetSlider(master, Global.options.master);
		SetSlider(music, Global.options.music);
		SetSlider(sfx, Global.options.sfx);
		SetSlider(keyboard, Global.options.keyboard);
		SetSlider(fullScreen, Global.options.fullscreen);
		SetSlider(uiScale, Global.options.uiScale);
		SetSlider(worldDetail, Global.options.worldDetail);
		SetSlider(ssao, Global.options.ssao);
		SetSlider(motionBlur, Global.options.motionBlur);
		SetSlider(globalIllumination, Global.options.globalIllumination);
		SetSlider(cursorSettings, Global.options.cursorSettings);
		SetSlider(autoSave, Global.options.autoSave);
	}

	/// <summary>
	/// Change is called directly, so the LobbyOptionSlider handles the new value right away. Every
	/// slider passed in needs a LobbyOptionSlider component, or GetComponent returns null and the
	/// call throws.
	/// </summary>
	void SetSlider(Slider _slider, int _val) {
		_slider.value = _val;
		_slider.GetComponent<LobbyOptionSlider>().Change(_slider);
	}

	/// <summary>
	/// The cast truncates toward zero. Whole-number sliders round-trip exactly, but a fractional
	/// value such as 2.7 would be stored as 2.
	/// </summary>
	public void UploadCurrent() {
		Global.options.shadow = (int)shadow.value;
		Global.options.antialiasing = (int)antialiasing.value;
		Global.options.texture = (int)texture.value;
		Global.options.master = (int)master.value;
		Global.options.music = (int)music.value;
		Global.options.sfx = (int)sfx.value;
		Global.options.keyboard = (int)keyboard.value;
		Global.options.fullscreen = (int)fullScreen.value;
		Global.options.uiScale = (int)uiScale.value;
		Global.options.worldDetail = (int)worldDetail.value;
		Global.options.ssao = (int)ssao.value;
		Global.options.motionBlur = (int)motionBlur.value;
		Global.options.globalIllumination = (int)globalIllumination.value;
		Global.options.cursorSettings = (int)cursorSettings.value;
		Global.options.autoSave = (int)autoSave.value;
	}
}
