/*
 * Drives an on-screen helper character that delivers text messages. HelperThread loops each frame.
 * A message set by InteractiveMsg goes first and stays shown until EndInteractiveMsg. Then all
 * priority messages play in order, then at most one normal message per pass. Each message slides
 * the helper in if needed, fades in a box that tracks the helper's head, waits for a time based on
 * text length, fades out, and slides the helper away once the normal queue is empty. All timing is
 * unscaled, so it keeps running when Time.timeScale is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Helper : MonoBehaviour{
	public RectTransform box;
	public CanvasGroup cg;
	public Text boxText;
	public Transform headRef;
	public Vector3 offSet;
	public Transform dropPos;
	public Transform stagePos;
	public Transform helper;
	public Camera helperCam;
	public IEnumerator HelperCamCo;
	public CanvasScaler cs;
	public List<MessageClass> queue = new List<MessageClass>();
	public List<string> priorityQueue = new List<string>();
	private bool takeControl = false;
	private string iMsg;
	public AnimationCurve helperDuration;
	public bool showingHelper = false;


	/// <summary>
	/// EnableLight reads exactly 11 entries, one per level index.
	/// </summary>
	public GameObject[] levelLighting = new GameObject[11];

	void Awake(){
		Global.helper = this;
	}

	public void EnableLight(){
		// Only the object whose index equals the current level is turned on; a level outside 0-10
		// leaves all of them off.
		int l = Global.currentLevel.levelInt;
		for(int i = 0 ; i < 11 ; i ++){
			if(i == l){
				levelLighting[i].SetActive(true);
			}else if(i != l){
				levelLighting[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Drops the projected y so the box sits on the screen's bottom edge, then adds offSet scaled
	/// by the canvas scale factor. Because of the paired yields, the box moves every fourth frame
	/// to a position sampled two frames earlier.
	/// </summary>
	public IEnumerator HelperCamRef(){
		while(true){

			Vector3 pos = helperCam.WorldToScreenPoint(headRef.position);
			yield return null;
			yield return null;
			pos.y = 0;
			box.position = (pos + offSet * cs.scaleFactor);
			yield return null;
			yield return null;
		}
	}

	void Start(){
		StartCoroutine("HelperThread");
	}

	/// <summary>
	/// An interactive message is checked only at the start of each pass, so it waits for any
	/// message already playing to finish.
	/// </summary>
	public IEnumerator HelperThread(){
		while(true){
			yield return null;
			if(takeControl){
				yield return null;
				if(!showingHelper){
					yield return StartCoroutine("ShowHelper");
					yield return new WaitForSecondsRealtime(0.2f);
				}
				boxText.text = iMsg;
				StartCoroutine("ShowBox");
				yield return new WaitForSecondsRealtime(1f);
				while(takeControl){
					yield return null;
				}
				yield return StartCoroutine("HideBox");
				yield return new WaitForSecondsRealtime(0.3f);
				// The helper leaves only when no normal messages are waiting; waiting priority
				// messages don't keep it on stage.
				if(showingHelper && queue.Count == 0){
					yield return StartCoroutine("HideHelper");
				}
			}
			while(priorityQueue.Count > 0){
				string rec = priorityQueue[0];
				priorityQueue.RemoveAt(0);
				yield return null;
				yield return StartCoroutine(Msg(rec));
			}
			// Only one normal message plays per pass, so priority messages added in the meantime
			// go ahead of the rest.
			if(queue.Count > 0){
				string rec = queue[0].msg;
				queue.RemoveAt(0);
				yield return null;
				yield return StartCoroutine(Msg(rec));
			}
			yield return null;
			Global.feedback.helperQueue = queue.Count;
			Global.feedback.priorityHelperQueue = priorityQueue.Count;
			Global.feedback.Refresh();
		}
	}

	/// <summary>
	/// Appends without checking for duplicates, unlike AddPriorityMsg, which skips text already
	/// waiting.
	/// </summary>
	public void AddMsg(string _msg, int _motion){
		MessageClass temp = new MessageClass();
		temp.msg = _msg;
		temp.motion = _motion;
		queue.Add(temp);
		Global.feedback.helperQueue = queue.Count;
		Global.feedback.priorityHelperQueue = priorityQueue.Count;
		Global.feedback.Refresh();
	}

	public void AddPriorityMsg(string _msg){
		if(!priorityQueue.Contains(_msg))
			priorityQueue.Add(_msg);
		Global.feedback.helperQueue = queue.Count;
		Global.feedback.priorityHelperQueue = priorityQueue.Count;
		Global.feedback.Refresh();
	}

	public void InteractiveMsg(string _msg){
		iMsg = _msg;
		takeControl = true;

	}

	public void EndInteractiveMsg(){
		takeControl = false;
	}

	public IEnumerator Msg(string _text){
		if(!showingHelper){
			yield return StartCoroutine("ShowHelper");
			yield return new WaitForSecondsRealtime(0.2f);
		}
		boxText.text = _text;
		StartCoroutine("ShowBox");
		// Text length, clamped to 0-90, is the curve input, and the wait is 2.5 s plus the curve
		// value. Example: a 120-character text is evaluated at 90.
		float adjTextL = _text.Length;
		adjTextL = Mathf.Clamp(adjTextL, 0, 90);
		float dur = helperDuration.Evaluate(adjTextL);
		yield return new WaitForSecondsRealtime(2.5f + dur);
		yield return StartCoroutine("HideBox");
		yield return new WaitForSecondsRealtime(0.3f);
		if(showingHelper && queue.Count == 0){
			yield return StartCoroutine("HideHelper");
		}
	}

	public IEnumerator ShowHelper(){
		showingHelper = true;
		helperCam.enabled = true;
		Vector3 startingP = helper.position;
		float i = 0; 
		while(i < 1){
			helper.position = Vector3.Lerp(startingP, stagePos.position, i);
			yield return null;
			// A rate of 1.1 makes the slide in take about 0.9 s; the slide out at 0.9 takes about
			// 1.1 s.
			i += Time.unscaledDeltaTime * 1.1f;
		}
		helper.position = stagePos.position;
	}

	public IEnumerator HideHelper(){
		showingHelper = false;
		Vector3 startingP = helper.position;
		float i = 0;
		while(i < 1){
			helper.position = Vector3.Lerp(startingP, dropPos.position, i);
			yield return null;
			i += Time.unscaledDeltaTime * 0.9f;
		}
		helper.position = dropPos.position;
		helperCam.enabled = false;
	}

	public IEnumerator ShowBox(){
		// The same enumerator is reused, so after HideBox stops it, the next ShowBox resumes that
		// one tracker instead of starting a second.
		if(HelperCamCo == null){
			HelperCamCo = HelperCamRef();
		}
		StartCoroutine(HelperCamCo);
		float i = 0; 
		while(i < 1){
			cg.alpha = Global.panel.alphaCurve.Evaluate(i);
			cg.transform.localScale = Vector3.one * Global.panel.popCurve.Evaluate(i);
			yield return null;
			// The pop-in takes about 0.67 s; HideBox's fade at 2.5 takes 0.4 s.
			i += Time.unscaledDeltaTime * 1.5f;
		}
		cg.alpha = 1;
		cg.transform.localScale = Vector3.one;
	}

	public IEnumerator HideBox(){
		float i = 1;
		while(i > 0){
			cg.alpha = i;
			yield return null;
			i -= Time.unscaledDeltaTime * 2.5f;
		}
		cg.alpha = 0;
		if(HelperCamCo != null)
			StopCoroutine(HelperCamCo);
	}
}

/// <summary>
/// One queued normal message: its text and a motion number.
/// </summary>
public class MessageClass{
	public string msg;
	public int motion;
}
