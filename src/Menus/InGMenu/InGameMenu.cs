/*
 * Pause menu that fades a main CanvasGroup in and out and slides sub-panels down from above the
 * screen. ShowMenu sets timeScale to 0, so all animation here uses unscaled time. HideMenu returns
 * the game speed through Global.controller and snaps any open panel away. busy rejects a new show
 * or hide until the running fade finishes. currentPanel holds the open panel's index, or -1.
 */
using UnityEngine;
using System.Collections;

public class InGameMenu : MonoBehaviour{
	public bool menuIsOn = false;
	private bool busy = false;
	public CanvasGroup cg;
	public LoadPrompt lp;
	public CanvasGroup menuCG;
	public Vector2[] topVector;
	public RectTransform[] panels;
	public SaveLoadPrompt slp;
	public OptionsPrompt op;
	public int currentPanel = -1;

	void Awake(){
		Global.inGameMenu = this;
	}
	
	void Start(){
		SetPanelHidePos();
	}

	void SetPanelHidePos(){
		for(int i = 0; i < panels.Length; i ++){
			if(panels[i] != null){
				// Half the screen height plus half the panel height plus 30 puts a centred panel
				// clear of the top edge; for example, a 1080 screen and a 600 panel give y = 870.
				// topVector needs at least as many entries as panels.
				topVector[i] = new Vector2(0, (Screen.height + panels[i].sizeDelta.y)/2 + 30);
				panels[i].anchoredPosition = topVector[i];
			}
		}
	}

	public void ShowMenu(){
		if(!busy){
			busy = true;
			menuIsOn = true;
			StartCoroutine(ShowCG(cg, 3));
			// The game freezes at once while the fade, at speed 3, takes about 0.33 s.
			Time.timeScale = 0;
		}
	}

	public void HideMenu(){
		if(!busy){
			busy = true;
			// At speed 5, the fade out takes 0.2 s.
			StartCoroutine(HideCG(cg, 5));
			Global.controller.ReturnToGameSpeed();
			CloseAllPanelsImmediate();
		}
	}
	
	public IEnumerator ShowCG(CanvasGroup _target, float _speed){
		_target.blocksRaycasts = true;
		float i = 0;
		while(i < 1){
			_target.alpha = i;
			yield return null;
			i += Time.unscaledDeltaTime * _speed;

		}
		_target.alpha = 1;
		yield return null;
		// Clicks are enabled only one frame after full opacity.
		_target.interactable = true;
		busy = false;
	}
	
	public IEnumerator HideCG(CanvasGroup _target, float _speed){
		// Keeps blocking raycasts during the fade, so input doesn't reach the game until the menu
		// is fully gone.
		_target.blocksRaycasts = true;
		_target.interactable = false;
		float i = 1;
		while(i > 0){
			_target.alpha = i;
			yield return null;
			i -= Time.unscaledDeltaTime * _speed;
		}
		_target.alpha = 0;
		yield return null;
		_target.blocksRaycasts = false;
		busy = false;
		// menuIsOn clears only after the fade finishes.
		menuIsOn = false;
	}
	
	/// <summary>
	/// ShowPanel doesn't check busy. The options panel refreshes its current option before and
	/// after it slides in.
	/// </summary>
	public void ShowPanel(int _num){
		if(_num == 2){
			panels[2].GetComponent<OptionsPrompt>().ShowCurrentOption();
		}
		StartCoroutine("PanelCo", _num);
	}

	public IEnumerator PanelCo(int _num){
		menuCG.alpha = 1;
		menuCG.blocksRaycasts = true;
		currentPanel = _num;
		panels[_num].GetComponent<CanvasGroup>().blocksRaycasts = true;
		if(_num == 0){
			// The save and load panels wait for their prompt's ReadCo to finish before sliding,
			// which takes 0.5 s at rate 2.
			yield return slp.StartCoroutine("ReadCo", true);
		}
		if(_num == 1){
			yield return lp.StartCoroutine("ReadCo");
		}
		float i = 0;
		while(i < 1){
			panels[_num].anchoredPosition = Vector2.Lerp(topVector[_num], Vector2.zero, i);
			yield return null;
			i += Time.unscaledDeltaTime * 2;
		}
		if(_num == 2){
			op.ShowCurrentOption();
		}
		panels[_num].anchoredPosition = Vector2.zero;
		panels[_num].GetComponent<CanvasGroup>().interactable = true;
		menuCG.interactable = true;
	}

	/// <summary>
	/// Needs an open panel, because a currentPanel of -1 would index outside panels.
	/// </summary>
	public IEnumerator BackToMenuCo(){
		menuCG.interactable = false;
		panels[currentPanel].GetComponent<CanvasGroup>().interactable = false;
		float i = 0;
		while(i < 1){
			panels[currentPanel].anchoredPosition = Vector2.Lerp(Vector2.zero,topVector[currentPanel],i);
			yield return null;
			i += Time.unscaledDeltaTime * 2;
		}
		panels[currentPanel].anchoredPosition = topVector[currentPanel];
		panels[currentPanel].GetComponent<CanvasGroup>().blocksRaycasts = false;
		currentPanel = -1;
		menuCG.alpha = 0;
		menuCG.blocksRaycasts = false;
	}

	public void BackToMenu(){
		StartCoroutine("BackToMenuCo");
	}

	/// <summary>
	/// Does nothing when no panel is open; otherwise it resets the panel without animation.
	/// </summary>
	public void CloseAllPanelsImmediate(){
		if(currentPanel != -1){
			panels[currentPanel].GetComponent<CanvasGroup>().interactable = false;
			panels[currentPanel].anchoredPosition = topVector[currentPanel];
			panels[currentPanel].GetComponent<CanvasGroup>().blocksRaycasts = false;
			currentPanel = -1;
			menuCG.alpha = 0;
			menuCG.blocksRaycasts = false;
			menuCG.interactable = false;
		}
	}
	
	public void ClickResume(){
		HideMenu();
	}
}
