/*
 * Counts frames over unscaled time and every updateInterval seconds shows frames divided by that
 * time, e.g. 30 frames in 0.5 s shows 60 FPS; enabling resets the count and shows fpsText,
 * disabling hides it.
 */
using UnityEngine;
using UnityEngine.UI;

//Frame counter, toggled with F5 by Controller
public class FPS : MonoBehaviour
{
	public Text fpsText;
	public float updateInterval = 0.5f;

	int frames;
	float timePassed;

	void OnEnable()
	{
		frames = 0;
		timePassed = 0;
		if (fpsText != null)
		{
			fpsText.text = string.Empty;
			fpsText.enabled = true;
		}
	}

	void OnDisable()
	{
		if (fpsText != null)
		{
			fpsText.enabled = false;
		}
	}

	void Update()
	{
		frames++;
		timePassed += Time.unscaledDeltaTime;
		if (timePassed >= updateInterval)
		{
			float fps = frames / timePassed;
			if (fpsText != null)
			{
				fpsText.text = fps.ToString("F0") + " FPS";
			}
			frames = 0;
			timePassed = 0;
		}
	}
}
