/*
 * Loads, saves and applies game settings. OptionData is stored as JSON in Config.dat, read once
 * per run into the shared Global.options, and then pushed into Unity quality settings,
 * post-processing, the audio mixer, canvas scale and other game systems. Awake reads the file only
 * while Global.optionFed is false, so later scenes reuse the in-memory copy and only reapply it.
 * Each save path writes the whole Global.options object to disk, calls Apply and has the options
 * prompt redisplay its values.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Fields are small option indices that Apply compares one by one, except the volume levels (100 by
/// default) and rotationSensitivity.
/// </summary>
[Serializable]
public class OptionData
{
	public int shadow;

	public int antialiasing;

	public int texture;

	public int master;

	public int music;

	public int sfx;

	public int keyboard;

	public int fullscreen;

	public int uiScale;

	public int worldDetail;

	public int ssao;

	public int rotationSensitivity;

	public int motionBlur;

	public int cursorSettings;

	public int autoSave;

	public int globalIllumination;

	public bool wizard;
}

public class Options : MonoBehaviour
{
	private void Awake()
	{
		// The "/.." places the file in the parent of the data folder rather than inside it.
		this.path = Application.dataPath + "/../Config.dat";
		// Global.optionFed lasts for the whole run, so the disk read happens once and later scenes
		// only reapply the cached settings.
		if (!Global.optionFed)
		{
			this.Read();
			Global.optionFed = true;
		}
		this.Apply();
	}

	/// <summary>
	/// A second pass in Start picks up Global references set after this Awake, since Apply skips
	/// any that are still null.
	/// </summary>
	private void Start()
	{
		if (Global.optionFed)
		{
			this.Apply();
		}
	}

	public void Read()
	{
		if (!File.Exists(this.path))
		{
			this.CreateDefault();
		}
		if (File.Exists(this.path))
		{
			this.Load();
		}
	}

	private void Load()
	{
		OptionData optionData = null;
		// JsonUtility throws ArgumentException on malformed text. Catching it leaves optionData
		// null so the recovery below runs.
		try
		{
			optionData = JsonUtility.FromJson<OptionData>(File.ReadAllText(this.path));
		}
		catch (ArgumentException)
		{
		}
		// Unreadable content is overwritten with defaults and parsed again, so the previous file
		// contents are lost.
		if (optionData == null)
		{
			this.CreateDefault();
			optionData = JsonUtility.FromJson<OptionData>(File.ReadAllText(this.path));
		}
		// OptionData is a class, so opt and Global.options point at the same object and share
		// edits.
		Global.options = optionData;
		this.opt = Global.options;
		this.Apply();
	}

	public void SaveNow()
	{
		File.WriteAllText(this.path, JsonUtility.ToJson(Global.options));
		this.Apply();
		this.op.ShowCurrentOption();
	}

	/// <summary>
	/// Both branches run the same steps. op.UploadCurrent runs before the write, so whatever it
	/// puts into Global.options is what gets saved.
	/// </summary>
	public void SaveCurrent()
	{
		if (Global.currentLevel == null)
		{
			this.op.UploadCurrent();
			File.WriteAllText(this.path, JsonUtility.ToJson(Global.options));
			this.Apply();
			this.op.ShowCurrentOption();
		}
		else if (Global.currentLevel != null)
		{
			this.op.UploadCurrent();
			File.WriteAllText(this.path, JsonUtility.ToJson(Global.options));
			this.Apply();
			this.op.ShowCurrentOption();
		}
	}

	/// <summary>
	/// Each setting is a separate equality check, so an index outside the handled values leaves
	/// that engine state as it was.
	/// </summary>
	private void Apply()
	{
		if (Global.options.texture == 0)
		{
			QualitySettings.SetQualityLevel(0);
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
		}
		if (Global.options.texture == 1)
		{
			QualitySettings.SetQualityLevel(1);
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
		}
		if (Global.options.texture == 2)
		{
			QualitySettings.SetQualityLevel(2);
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
		}
		if (Global.options.shadow == 0)
		{
			QualitySettings.shadowDistance = 0f;
			QualitySettings.shadows = ShadowQuality.Disable;
		}
		if (Global.options.shadow == 1)
		{
			QualitySettings.shadowDistance = 150f;
			QualitySettings.shadows = ShadowQuality.All;
			QualitySettings.shadowResolution = ShadowResolution.High;
		}
		// MSAA is always off. Antialiasing comes from the post-process layer or CTAA: 0 none, 1
		// FXAA, 2 SMAA, and 3 CTAA with the layer's own mode off.
		QualitySettings.antiAliasing = 0;
		if (Global.options.antialiasing == 0)
		{
			this.ppl.antialiasingMode = PostProcessLayer.Antialiasing.None;
			if (this.ppl.GetComponent<CTAA_PC>() != null)
			{
				this.ppl.GetComponent<CTAA_PC>().CTAA_Enabled = false;
			}
		}
		if (Global.options.antialiasing == 1)
		{
			this.ppl.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
			if (this.ppl.GetComponent<CTAA_PC>() != null)
			{
				this.ppl.GetComponent<CTAA_PC>().CTAA_Enabled = false;
			}
		}
		if (Global.options.antialiasing == 2)
		{
			this.ppl.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
			if (this.ppl.GetComponent<CTAA_PC>() != null)
			{
				this.ppl.GetComponent<CTAA_PC>().CTAA_Enabled = false;
			}
		}
		if (Global.options.antialiasing == 3)
		{
			this.ppl.antialiasingMode = PostProcessLayer.Antialiasing.None;
			if (this.ppl.GetComponent<CTAA_PC>() != null)
			{
				this.ppl.GetComponent<CTAA_PC>().CTAA_Enabled = true;
			}
		}
		if (Global.options.motionBlur == 0)
		{
			MotionBlur motionBlur;
			this.ppp.TryGetSettings<MotionBlur>(out motionBlur);
			motionBlur.enabled.value = false;
		}
		if (Global.options.motionBlur == 1)
		{
			MotionBlur motionBlur2;
			this.ppp.TryGetSettings<MotionBlur>(out motionBlur2);
			motionBlur2.enabled.value = true;
		}
		// Each stored level goes through audioCurve, so master 100 writes whatever the curve
		// returns at time 100 to the exposed OptionMasterVol parameter.
		this.masterMixer.SetFloat("OptionMasterVol", this.ConvertToAudio(Global.options.master));
		this.masterMixer.SetFloat("OptionMusicVol", this.ConvertToAudio(Global.options.music));
		this.masterMixer.SetFloat("OptionFXVol", this.ConvertToAudio(Global.options.sfx));
		AmbientOcclusion ambientOcclusion;
		this.ppp.TryGetSettings<AmbientOcclusion>(out ambientOcclusion);
		if (Global.options.ssao == 0)
		{
			ambientOcclusion.enabled.value = false;
		}
		if (Global.options.ssao == 1)
		{
			ambientOcclusion.enabled.value = true;
			ambientOcclusion.mode.value = AmbientOcclusionMode.ScalableAmbientObscurance;
			ambientOcclusion.intensity.value = 1f;
		}
		if (Global.options.ssao == 2)
		{
			ambientOcclusion.enabled.value = true;
			ambientOcclusion.mode.value = AmbientOcclusionMode.MultiScaleVolumetricObscurance;
			ambientOcclusion.intensity.value = 0.7f;
		}
		// Index n sets a canvas scale of 1 + n/10, so 3 gives 1.3. Values above 10 change nothing.
		if (Global.options.uiScale == 0)
		{
			this.uiScale.scaleFactor = 1f;
		}
		if (Global.options.uiScale == 1)
		{
			this.uiScale.scaleFactor = 1.1f;
		}
		if (Global.options.uiScale == 2)
		{
			this.uiScale.scaleFactor = 1.2f;
		}
		if (Global.options.uiScale == 3)
		{
			this.uiScale.scaleFactor = 1.3f;
		}
		if (Global.options.uiScale == 4)
		{
			this.uiScale.scaleFactor = 1.4f;
		}
		if (Global.options.uiScale == 5)
		{
			this.uiScale.scaleFactor = 1.5f;
		}
		if (Global.options.uiScale == 6)
		{
			this.uiScale.scaleFactor = 1.6f;
		}
		if (Global.options.uiScale == 7)
		{
			this.uiScale.scaleFactor = 1.7f;
		}
		if (Global.options.uiScale == 8)
		{
			this.uiScale.scaleFactor = 1.8f;
		}
		if (Global.options.uiScale == 9)
		{
			this.uiScale.scaleFactor = 1.9f;
		}
		if (Global.options.uiScale == 10)
		{
			this.uiScale.scaleFactor = 2f;
		}
		if (Global.worldDetail != null)
		{
			Global.worldDetail.SetDetail(Global.options.worldDetail);
		}
		if (Global.date != null)
		{
			Global.date.SetSunColor();
		}
		LobbyCursorAnimator component = base.GetComponent<LobbyCursorAnimator>();
		if (component != null)
		{
			component.SetCursorAccordingToSettings();
		}
		if (!Application.isEditor)
		{
			if (Global.options.fullscreen == 0)
			{
				Screen.fullScreen = false;
			}
			if (Global.options.fullscreen == 1)
			{
				Screen.fullScreen = true;
			}
		}
		if (Global.autoSaveController != null)
		{
			Global.autoSaveController.Refresh();
		}
		// GI reads Global.currentLevel as well as Global.segi. Index 0 turns it off and uses
		// lightIntensity. Any higher index turns it on, uses giLightIntensity and selects
		// presets[index], so the index must fit the preset array.
		if (Global.segi != null)
		{
			if (Global.options.globalIllumination == 0)
			{
				Global.segi.enabled = false;
				RenderSettings.ambientIntensity = Global.currentLevel.lightIntensity;
			}
			if (Global.options.globalIllumination > 0)
			{
				Global.segi.enabled = true;
				RenderSettings.ambientIntensity = Global.currentLevel.giLightIntensity;
				Global.segi.ApplyPreset(Global.segi.GetComponent<SEGIPresets>().presets[Global.options.globalIllumination]);
				Global.guest.ApplyGIToAll();
			}
		}
	}

	private float ConvertToAudio(int _level)
	{
		float num = (float)_level * 1f;
		num = this.audioCurve.Evaluate(num);
		return num;
	}

	/// <summary>
	/// Replaces Global.options with a new object, so an opt set by an earlier Load keeps the old
	/// one. Unlike CreateDefault, rotationSensitivity is 20 rather than 60 and wizard is true.
	/// </summary>
	public void ResetToDefault()
	{
		Global.options = new OptionData
		{
			shadow = 1,
			antialiasing = 2,
			texture = 1,
			master = 100,
			music = 100,
			sfx = 100,
			keyboard = 0,
			fullscreen = 1,
			uiScale = 0,
			worldDetail = 2,
			ssao = 2,
			motionBlur = 1,
			globalIllumination = 1,
			cursorSettings = 2,
			autoSave = 2,
			rotationSensitivity = 20,
			wizard = true
		};
		this.op.ShowCurrentOption();
		File.WriteAllText(this.path, JsonUtility.ToJson(Global.options));
		this.Apply();
	}

	/// <summary>
	/// Only writes the file. Global.options stays untouched until Load parses the file.
	/// </summary>
	private void CreateDefault()
	{
		OptionData optionData = new OptionData();
		optionData.shadow = 1;
		optionData.antialiasing = 2;
		optionData.texture = 1;
		optionData.master = 100;
		optionData.music = 100;
		optionData.sfx = 100;
		optionData.keyboard = 0;
		optionData.fullscreen = 1;
		optionData.uiScale = 0;
		optionData.worldDetail = 2;
		optionData.ssao = 2;
		optionData.motionBlur = 1;
		optionData.globalIllumination = 1;
		optionData.cursorSettings = 2;
		optionData.autoSave = 2;
		optionData.rotationSensitivity = 60;
		optionData.wizard = false;
		File.WriteAllText(this.path, JsonUtility.ToJson(optionData));
	}

	public PostProcessProfile ppp;

	public PostProcessLayer ppl;

	public OptionData opt;

	public OptionsPrompt op;

	public Lobby lobby;

	public AudioMixer masterMixer;

	public CanvasScaler uiScale;

	public Camera mainCam;

	public AnimationCurve audioCurve;

	private string path = string.Empty;
}
