/*
 * Drives the hardware cursor through a small state machine in which each state loops its own
 * texture sequence. Each Set method records the state in ms, stops the coroutine held in AnimCo
 * and starts the matching one, so only one animation calls Cursor.SetCursor at a time. While ms is
 * idle, Update turns left-button presses into a down animation and releases into an up animation
 * that ends back in idle. Zoom is drawn with a UI Image instead, and SetLastCursor hides it and
 * resumes the animation that ms still names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class CursorAnimator : MonoBehaviour 
{
	public Texture2D editCursor_0, editCursor_1; // Legacy
	
	public MouseState ms;
	public Vector2 idleHotSpot, hammerHotSpot, rulerHotSpot;
	
	/// <summary>
	/// Handle of the running animation, kept so the next Set call can stop it before starting
	/// another.
	/// </summary>
	IEnumerator AnimCo; // cache Co
	/// <summary>
	/// Last click frame shown, shared by the down and up animations so a release during a press
	/// reverses from the frame the press reached.
	/// </summary>
	int lastClick;

	public Texture2D [] idle;
	public Texture2D [] hover;
	public Texture2D [] click;
	public Texture2D [] ruler;
	public Texture2D [] hammer;
	public Sprite [] magnify;

	public Image staticMouse;

	public enum MouseState
	{
		idle,
		zoom,
		hover,
		hammer,
		relocate,
		hide
	}

	void Awake()
	{
		Global.cursorAnimator = this; // Refer after Awake.
		 
		// The cursor starts hidden and confined. SetIdleCursor is the only method here that sets
		// Cursor.visible back to true.
		SetHideCursor();
	}


	public void SetHideCursor () 
	{
		ms = MouseState.hide;
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		Cursor.lockState = CursorLockMode.Confined;
		Cursor.visible = false;
	}

	public void SetEditCursor () 
	{
		ms = MouseState.relocate;
		staticMouse.enabled = false;
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		AnimCo = CursorRelocateCo();
		StartCoroutine(AnimCo);
	}	
	
	void Update ()
	{ 
		// Clicks animate only from idle. SetClickDownCursor and SetClickUpCursor leave ms
		// unchanged, so it stays idle and the release is still caught.
		if(ms == MouseState.idle)
		{
			if(Input.GetKeyDown(KeyCode.Mouse0))
				SetClickDownCursor();
			if(Input.GetKeyUp(KeyCode.Mouse0))
				SetClickUpCursor();
		}
	}

	public IEnumerator CursorIdleCo() 
	{
		// With no idle frames the coroutine ends at once and the previous cursor image stays.
		if (idle.Length == 0)
			yield break;
		while (true) 
		{		
			for (int i = 0; i < idle.Length ; i++ ) 
			{
				Cursor.SetCursor(idle[i], idleHotSpot, CursorMode.Auto);
				// A wait this short ends on the next frame, so frames advance once per rendered
				// frame. Realtime waits keep running when Time.timeScale is 0.
				yield return new WaitForSecondsRealtime(0.0005f);	
			}
		}
	}

	public IEnumerator CursorHoverCo() 
	{
		while (true) 
		{		
			for (int i = 0; i < hover.Length ; i++ ) 
			{
				Cursor.SetCursor(hover[i], idleHotSpot, CursorMode.Auto);
				yield return new WaitForSecondsRealtime(0.0005f);	
			}
		}
	}

	public IEnumerator CursorRelocateCo()
	{
		while (true) 
		{
			for (int i = 0; i < ruler.Length; i++) 
			{
				Cursor.SetCursor(ruler[i], rulerHotSpot, CursorMode.Auto);
				// Ruler frames change at most about every 0.03 s, roughly 33 per second.
				yield return new WaitForSecondsRealtime(0.03f);	
			}
		}
	}
	
	public IEnumerator CursorHammerCo() 
	{
		while (true) 
		{
			for (int i = 0; i < hammer.Length; i++) 
			{
				Cursor.SetCursor(hammer[i], hammerHotSpot, CursorMode.Auto);
				yield return new WaitForSecondsRealtime(0.0005f);	
			}
		}
	}
	

	
	public IEnumerator CursorZoomCo()
	{
		// The magnifier is placed once, at the mouse offset by (-30, 29), and does not follow the
		// mouse while the loop runs.
		Vector3 pos = Input.mousePosition;
		staticMouse.GetComponent<RectTransform>().anchoredPosition = pos;
		staticMouse.GetComponent<RectTransform>().anchoredPosition += new Vector2(-30f, 29f);
		staticMouse.enabled = true;
		
		while (true) 
		{
			for (int i = 0; i < magnify.Length; i++) 
			{
				staticMouse.sprite = magnify[i];
				yield return new WaitForSecondsRealtime(0.005f);	
			}
		}
	}
	
	
	public IEnumerator CursorClickDownCo()
	{
		// Plays forward from lastClick to the last frame. Example: with 5 frames and lastClick 0
		// it shows frames 0 to 4 and leaves lastClick at 4.
		for (int i = lastClick; i < click.Length; i++)
		{
			Cursor.SetCursor(click[i], idleHotSpot, CursorMode.Auto);
			lastClick = i;
			yield return new WaitForSecondsRealtime(0.0002f);	
		}
	}
	
	public IEnumerator CursorClickUpCo()
	{	
		// Plays back down to frame 1 and then switches to idle. Example: lastClick 4 shows frames
		// 4, 3, 2, 1 and leaves lastClick at 1, where the next press starts.
		for (int i = lastClick; i > 0; i--)
		{		
			Cursor.SetCursor(click[i], idleHotSpot, CursorMode.Auto);
			lastClick = i; 
			yield return new WaitForSecondsRealtime(0.001f);	
		}	
		SetIdleCursor();	
	}

	// Rules
	public void EnterAI() // Hover/Unhover AI
	{
		if (ms == MouseState.idle) // After clicking, the mouse will no longer check whether its over AI or not
			SetHoverCursor();
	}
	
	public void ExitAI() // Hover/Unhover AI
	{
		if (ms == MouseState.hover)
			SetIdleCursor();
	}
	
	/// <summary>
	/// SetZoomCursor leaves ms untouched, so ms still names the state to resume. Hover falls back
	/// to idle, and relocate or hide only get the magnifier hidden.
	/// </summary>
	public void SetLastCursor ()
	{	
		staticMouse.enabled = false;
		if (ms == MouseState.idle)
			SetIdleCursor();
		if (ms == MouseState.hammer)
			SetHammerCursor();
		if (ms == MouseState.hover)
			SetIdleCursor();
	}
	

	public void SetIdleCursor ()
	{
		ms = MouseState.idle;
		staticMouse.enabled = false;
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		AnimCo = CursorIdleCo();
		StartCoroutine(AnimCo);
		Cursor.visible = true;
	}
	
	public void SetHoverCursor ()
	{
		ms = MouseState.hover;
		staticMouse.enabled = false;
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		AnimCo = CursorHoverCo();
		StartCoroutine(AnimCo);
	}

	public void SetRelocateCursor ()
	{
		ms = MouseState.relocate;	
		staticMouse.enabled = false;			
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		AnimCo = CursorRelocateCo();
		StartCoroutine(AnimCo);
	}
	
	public void SetHammerCursor ()
	{
		ms = MouseState.hammer;
		staticMouse.enabled = false;
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		AnimCo = CursorHammerCo();
		StartCoroutine(AnimCo);
	}  
	

	public void SetClickDownCursor ()
	{
		staticMouse.enabled = false;
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		AnimCo = CursorClickDownCo();
		StartCoroutine(AnimCo);
	}

	public void SetClickUpCursor ()
	{
		staticMouse.enabled = false;
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		AnimCo = CursorClickUpCo();
		StartCoroutine(AnimCo);
	}
	
	public void SetZoomCursor ()
	{		
		if (AnimCo != null)
			StopCoroutine(AnimCo);
		AnimCo = CursorZoomCo();
		StartCoroutine(AnimCo);
	}

	[ContextMenu("SetIdleCursor")]
	public void SetIdleC() // To set automatic cursor thru context menu	 
	{ 
		// Editor helper that replaces idle with an array sized to the count of .png files in
		// _Cursor/idle under the data path. GetFiles throws if that folder is missing.
		string rootFolder = "/_Cursor/idle/";
		string fullPath = Application.dataPath + rootFolder;
		DirectoryInfo dir = new DirectoryInfo(fullPath);
		FileInfo[] info = dir.GetFiles("*.png");
		idle = new Texture2D[info.Length];
		for (int i = 0; i < idle.Length; i++) 
		{
		}
	}  
	
	[ContextMenu("SetHoverCursor")]
	public void SetHoverC() // To set automatic cursor thru context menu 
	{
		string rootFolder = "/_Cursor/hover/";
		string fullPath = Application.dataPath + rootFolder;
		DirectoryInfo dir = new DirectoryInfo(fullPath);
		FileInfo[] info = dir.GetFiles("*.png");
		hover = new Texture2D[info.Length];
		for (int i = 0; i < hover.Length; i++) 
		{
		}
	}  
	
	[ContextMenu("SetHammerCursor")]
	public void SetHammerC() // To set automatic cursor thru context menu	 
	{
		string rootFolder = "/_Cursor/hammer/";
		string fullPath = Application.dataPath + rootFolder;
		DirectoryInfo dir = new DirectoryInfo(fullPath);
		// Counts .psd files here rather than .png.
		FileInfo[] info = dir.GetFiles("*.psd");
		
		hammer = new Texture2D[info.Length];
		for (int i = 0; i < hammer.Length; i++) 
		{
		}
	}

	
	[ContextMenu("SetClickCursor")]
	public void SetClickC() // To set automatic cursor thru context menu	 
	{
		string rootFolder = "/_Cursor/click/";
		string fullPath = Application.dataPath + rootFolder;
		DirectoryInfo dir = new DirectoryInfo(fullPath);
		FileInfo[] info = dir.GetFiles("*.png");
		click = new Texture2D[info.Length];
		for (int i = 0; i < click.Length; i++) 
		{
		}
	}  
	
	[ContextMenu("SetRulerCursor")]
	public void SetRelocateC() // To set automatic cursor thru context menu	 
	{
		string rootFolder = "/_Cursor/ruler/";
		string fullPath = Application.dataPath + rootFolder;
		DirectoryInfo dir = new DirectoryInfo(fullPath);
		FileInfo[] info = dir.GetFiles("*.png");
		ruler = new Texture2D[info.Length];
		for (int i = 0; i < ruler.Length; i++) 
		{
		}
	}  
	
	[ContextMenu("SetMagnifyCursor")]
	public void SetMagnifyC() // To set automatic cursor thru context menu 
	{
		string rootFolder = "/_Cursor/magnify/";
		string fullPath = Application.dataPath + rootFolder;
		DirectoryInfo dir = new DirectoryInfo(fullPath);
		FileInfo[] info = dir.GetFiles("*.png");
		magnify = new Sprite[info.Length];
		for (int i = 0; i < magnify.Length; i++) 
		{
		}
	}  
}
