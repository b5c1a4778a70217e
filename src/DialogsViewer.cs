/*
 * Plays scripted dialogues over the map. Each dialogue name is looked up in the game's XML
 * dialogue data and its speeches are stepped through one at a time: characters are spawned into
 * left or right speaker slots, and quest popups pause the sequence until they close.
 * InitDialogsViewer must run first, because it creates the collections and popups and finds the
 * blur components. After that, progress comes from ShowNextSpeech calls scheduled with Invoke,
 * triggered by clicks, the end of a voice clip or popup close callbacks. When a dialogue runs out
 * of speeches it is closed and the next queued name is tried; the camera zoom and blur are tweened
 * in and back out only when the main camera has a blur component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;


public class DialogsViewer : MonoBehaviour
{
	public const float CHANGE_BACK_SPEED = 0.5f;
	public const float SHOW_DIALOG_SPEED = 1f;
	public const LeanTweenType ZOOMING_TWEEN = LeanTweenType.easeInOutQuad;
	
	public delegate void OnStartDialogsDelegate();
	public OnStartDialogsDelegate OnStartDialogs;
	
	public delegate void OnEndDialogsDelegate(string lastDialog);
	public OnEndDialogsDelegate OnEndDialogs;
	
	public delegate void OnNeedAddQuestDelegate(string questId);
	public OnNeedAddQuestDelegate OnNeedAddQuest;
	
	public Image Back;
	public Image Frame;
	
	public List<GameObject> RightSpeakers;
	public List<GameObject> LeftSpeakers;
	
	public GameObject QuestPopupPrefab;
	public GameObject AfterQuestPopupPrefab;
	public GameObject QuestPopupPlace;
	
	public Image Haze;
	
	public CanvasGroup SkipButtonGroup;
	public Button SkipButton;
	
	public List <GameObject> AvailableCharacters;
	public CanvasGroup QuestGroup;
	
	/// <summary>
	/// Characters on screen in the current dialogue, keyed by the speech's add name; cleared when
	/// the dialogue closes.
	/// </summary>
	protected Dictionary<string, Character> _characters;
	
	/// <summary>
	/// FIFO queue of dialogue names requested while another dialogue was showing.
	/// </summary>
	protected List<string> _dialoguesToShow;
	
	protected List<Speech> _speeches;
	/// <summary>
	/// Index into _speeches; -1 means none shown yet, so the first ShowNextSpeech moves it to 0.
	/// </summary>
	protected int _currentSpeech;
	
	/// <summary>
	/// Set only once a speech's voice has started playing, and cleared on every advance, so one
	/// click cannot advance twice.
	/// </summary>
	protected bool _canClick;
	protected bool _isShowing;
	
	protected string _dialogName;
	protected string _lastDialogName;
	
	protected float _prevOrthographicSize;
	protected QuestPopup _questPopup;
	protected AfterQuestPopup _afterQuestPopup;
	
	protected UnityStandardAssets.ImageEffects.BlurOptimized _blur;
	
	protected UnityStandardAssets.ImageEffects.BlurOptimized _blurUi;
	
	/// <summary>
	/// Set when the map menu was not slid up for the current zoom, so ZoomOutMap does not slide it
	/// down; reset after every zoom-out.
	/// </summary>
	protected bool _dontHideUI;
	
	public QuestPopup AQuestPopup
	{
		get { return _questPopup; }
		set { _questPopup = value; }
	}
	
	public AfterQuestPopup AAfterQuestPopup
	{
		get { return _afterQuestPopup; }
		set { _afterQuestPopup = value; }
	}
	public BlurOptimized MapBlur
	{
		get { return _blur; }
		set { _blur = value; }
	}
	
	public BlurOptimized MapBlurUi
	{
		get { return _blurUi; }
		set { _blurUi = value; }
	}
	
	public void InitDialogsViewer()
	{
		_characters = new Dictionary<string, Character>();
		_dialoguesToShow = new List<string>();
		_speeches = new List<Speech>();
		_currentSpeech = -1;
		_canClick = false;
		_isShowing = false;
		_dialogName = string.Empty;
		_lastDialogName = string.Empty;
		// Refreshed by ZoomInMap only when no dialogue is already showing.
		_prevOrthographicSize = Camera.main.orthographicSize;
		_dontHideUI = false;
		
		HideSkipButtonForce();
		
		// A zero duration makes these fades take effect at once.
		Haze.CrossFadeAlpha (0, 0, false);
		Back.CrossFadeAlpha (0, 0, false);
		Frame.CrossFadeAlpha (0, 0, false);
		
		QuestGroup.blocksRaycasts = false;

		// Both popups are created once here and reused for every quest.
		GameObject questPopupGameObject = Instantiate(QuestPopupPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		questPopupGameObject.transform.parent = QuestPopupPlace.transform;
		questPopupGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		questPopupGameObject.transform.localPosition = new Vector3(0, 0, 0);
		
		AQuestPopup = questPopupGameObject.GetComponent<QuestPopup>();		
		AQuestPopup.HidePopupForce();
		AQuestPopup.onHide += OnCloseQuestsPopup;
		
		GameObject afterPopupGameObject = Instantiate(AfterQuestPopupPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		afterPopupGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		afterPopupGameObject.transform.parent = QuestPopupPlace.transform;
		afterPopupGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		afterPopupGameObject.transform.localPosition = new Vector3(0, 0, 0);			

		AAfterQuestPopup = afterPopupGameObject.GetComponent<AfterQuestPopup>();		
		AAfterQuestPopup.HidePopupForce();
		AAfterQuestPopup.onHide += OnCloseAfterQuestsPopup;
		
		// The overlay starts out letting clicks through; ShowHaze makes it block them.
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		
		MapBlur = Camera.main.gameObject.GetComponent<BlurOptimized>();
		if (MapBlur)
		{
			MapBlur.enabled = false;
		}
		
		// Found by name; if absent, MapBlurUi stays null and only the map blur is used.
		GameObject UICamera = GameObject.Find("UICamera");
		
		
		if (UICamera != null)
		{
			MapBlurUi = UICamera.GetComponent<BlurOptimized>();
			if (MapBlurUi)
			{
				MapBlurUi.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Takes the front queued name. If ShowDialog rejects it, the method recurses to the next name
	/// and hides the haze once the queue is empty. With nothing left it ends the showing state,
	/// restores music volume, reports the last closed dialogue through OnEndDialogs and zooms the
	/// map back out.
	/// </summary>
	protected void TryShowNextDialogue()
	{
		if (_dialoguesToShow.Count > 0)
		{
			string dialogue = _dialoguesToShow[0];
			_dialoguesToShow.RemoveAt(0);
			
			if (!ShowDialog(dialogue))
			{
				if (_dialoguesToShow.Count == 0)
				{
					HideHaze();
				}
				TryShowNextDialogue();
			}
		}
		else
		{
			_isShowing = false;
			
			// The music restore, the tutorial lock and the zoom-out all sit inside this check, so
			// they are skipped when no OnEndDialogs handler is attached.
			if (OnEndDialogs != null)
			{
				if(_lastDialogName != "after_ForgedInTheFire") {
					MusicManager.setMusicVolume(Singleton<GameManager>.Instance.Settings.User.MusicVolume, 1f);	
				}
				
				if(_lastDialogName == "after_SpinMeRightRound") {
					Singleton<GameManager>.Instance.GameFlow.LockForTutorial();
				}
	
				OnEndDialogs(_lastDialogName);
				if (MapBlur != null) {
					ZoomOutMap();
				}
			}
		}
	}
	
	public bool IsShowing()
	{
		return _isShowing;
	}
	
	/// <summary>
	/// OnStartDialogs is called without a null check here, so a handler must be assigned before the
	/// first call that is not queued.
	/// </summary>
	public void TryShowDialogue(string dialogName)
	{
		if (_isShowing)
		{
			_dialoguesToShow.Add(dialogName);
		}
		else
		{
			OnStartDialogs();
			ShowDialog(dialogName);
		}
	}

    /// <summary>
    /// Returns false without touching any state for unknown names. Otherwise it resets the speech
    /// index, marks the viewer as showing and shows the haze, background and skip button. The music
    /// is lowered to the dialogue level only when the user's level is louder, and the first speech
    /// is scheduled after 0.5 s.
    /// </summary>
    public bool ShowDialog(string dialogName)
	{
		if (!Singleton<GameManager>.Instance.GameData.XMLdialogsData.ContainsKey (dialogName))
		{
			Debug.Log ("Dialog " + dialogName + " not exists!");
			return false;
		}
		
		_dialogName = dialogName;
		// Runs before _isShowing is set, so the first dialogue of a chain saves the camera size
		// that the zoom-out restores.
		if (MapBlur != null) {
			ZoomInMap();
		}
		
		GetComponent<AudioSource>().volume = Singleton<GameManager> .Instance.Settings.User.VoiceVolume;
		if (MapConsts.DIALOGS_MUSIC_VOLUME < Singleton<GameManager> .Instance.Settings.User.MusicVolume) {
			MusicManager.setMusicVolume(MapConsts.DIALOGS_MUSIC_VOLUME, 1f);
		}
		
		_currentSpeech = -1;
		_canClick = false;
		_isShowing = true;
		
		DialogsData dialog = Singleton<GameManager> .Instance.GameData.XMLdialogsData[dialogName];
		_speeches = dialog.Speeches;
		
		ShowHaze();
		
		// A BackId of 0 or below leaves the background hidden.
		if (dialog.BackId > 0)
		{
		    ShowBack(dialog.BackId);
		}
		if (dialog.CanSkip) {
			ShowSkipButton();
		} else {
			HideSkipButtonForce();
		}
		Invoke("ShowNextSpeech", 0.5f);
		return true;
	}
	
	/// <summary>
	/// Plays "before_" plus the quest id, then writes that id into the first speech that has a
	/// quest, so the quest popup shows this quest. Unlike TryShowDialogue it does not queue and
	/// fires OnStartDialogs after ShowDialog.
	/// </summary>
	public void ShowQuestDialog(string questId)
	{
		string name = "before_" + questId;
		if (!ShowDialog(name))
		{
			return;
		}
		
		OnStartDialogs();
		
		for (int i = 0; i < _speeches.Count; i++)
		{
			if (_speeches[i].quest != null)
			{
				Speech speech = _speeches[i];
				speech.quest = questId;
				_speeches[i] = speech;
				break;
			}
		}
	}
	
	/// <summary>
	/// The next artifact is picked even when the dialogue turns out to be missing. The quest id is
	/// written into the first speech that has a reward, because ShowNextSpeech uses it to look up
	/// the quest data.
	/// </summary>
	public bool ShowAfterQuestDialog(string questId)
	{
		MapQuestsStrategy.NextArtifact = Singleton<GameManager> .Instance.Settings.User.GenerateRandomArtefact(null);
		
		string name = "after_" + questId;
		
		if (!ShowDialog(name)) {
			name = string.Empty;
			
			return false;
		}
		
		OnStartDialogs();
		for (int i = 0; i < _speeches.Count; i++) {
			if (_speeches[i].reward != null) {
				Speech speech = _speeches[i];
				speech.quest = questId;
				_speeches[i] = speech;
				break;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Advances the index and acts on the speech kind. An add speech spawns a character and moves
	/// on after 0.3 s. A reward speech shows the after-quest popup, or closes the dialogue and
	/// opens the artifact form. A quest speech shows the quest popup. A speaker with text shows a
	/// bubble and plays the voice. The popups resume the sequence through their close callbacks.
	/// </summary>
	protected void ShowNextSpeech()
	{
		// _speeches is null after CloseCurrentDialogue, so a pending Invoke that fires after
		// closing does nothing.
		if (_speeches == null)
		{
			return;
		}
		
		_currentSpeech++;
		
		_canClick = false;
		
		// Also catches the out-of-range index that a skip sets when no quest or reward remains.
		if (_currentSpeech >= _speeches.Count)
		{
			CloseCurrentDialogue();
			
			return;
		}

		QuestGroup.blocksRaycasts = false;

		Speech currentSpeech = _speeches[_currentSpeech];
		if (currentSpeech.add != null)
		{
			AddCharacter(currentSpeech);
			Invoke("ShowNextSpeech", 0.3f);
			return;
		}
		
		if (currentSpeech.reward != null) {
			QuestData questData = Singleton<GameManager> .Instance.GameData.XMLquestsData[currentSpeech.quest];
			GameData.RewardType reward = questData.Reward;
			
			if (reward == GameData.RewardType.RT_Artifact) {
				// While artifacts remain to be collected, the dialogue closes and the artifact
				// form opens after a delay. Otherwise this reward falls back to the after-quest
				// popup like other reward types.
				if (!Singleton<GameManager> .Instance.Settings.IsAllArtifactsCollected()) {
					CloseCurrentDialogue();
					string mapUpgradeId = questData.MapUpgrade;
					
					Singleton<GameManager> .Instance.GameFlow.LockForArtifact();
					// The two branches differ only in delay: 1 s without a map upgrade, 4.5 s with
					// one.
					if (mapUpgradeId == string.Empty) {
						EventData eventData = new EventData("OnOpenFormNeededEvent");
						eventData.Data["form"] = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
						eventData.Data["artifact"] = MapQuestsStrategy.NextArtifact;
						eventData.Data["force"] = true;
						
						LeanTween.delayedCall(gameObject, 1f, () => {
							Singleton<GameManager> .Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
						});
					} else {
						EventData eventData = new EventData("OnOpenFormNeededEvent");
						eventData.Data["form"] = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
						eventData.Data["artifact"] = MapQuestsStrategy.NextArtifact;
						eventData.Data["force"] = true;
						
						LeanTween.delayedCall(gameObject, 4.5f, () => {
							Singleton<GameManager> .Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
						});
					}
				} else {
					QuestGroup.blocksRaycasts = true;
					AAfterQuestPopup.ShowAfterQuestPopup(currentSpeech.quest);					
					return;
				}
			} else {
				QuestGroup.blocksRaycasts = true;
				AAfterQuestPopup.ShowAfterQuestPopup(currentSpeech.quest);			
				return;
			}
		} else {
			if (currentSpeech.quest != null)
			{
				QuestGroup.blocksRaycasts = true;
				
				AQuestPopup.ShowQuestPopup(currentSpeech.quest);
				return;
			}
			
			if (currentSpeech.speaker != null && currentSpeech.text != null)
			{
				// The narrator has no character object, so only the voice plays and no bubble
				// appears.
				if (currentSpeech.speaker == "NARRATOR")
				{
					float delta = 0.3f;
					
					StartCoroutine(PlayVoiceCoroutine(delta, _dialogName, _currentSpeech));
					return;
				}
				
				// The speaker must have been added by an earlier add speech in this dialogue;
				// otherwise the dictionary indexer throws.
				Character speaker = _characters[currentSpeech.speaker];
				
				// The localization key is the dialogue name, an underscore and the speech's text
				// id; the voice clip uses the same name.
				string text = Localer.GetText (_dialogName + "_" + currentSpeech.text);
				
				float deltatime = 0.3f;
						
				// When a bubble is already up, the voice starts after 0.6 s instead of 0.3 s.
				if(speaker.IsBubbleShowing()) {
					deltatime *= 2;
				}
				
				speaker.ShowText (text, currentSpeech.bubbleSize);
				StartCoroutine(PlayVoiceCoroutine(deltatime, _dialogName, _currentSpeech));
				
				return;
				
			} else {
				Debug.LogError("Something wrong with dialogs");
			}
		}
	}
	
	private void SetCanClick()
	{
		_canClick = true;
	}
	
	private void Update(){
	}
	
	
	/// <summary>
	/// Skip and Next both do nothing until the voice coroutine has allowed clicks.
	/// </summary>
	public void SkipButtonOnClick()
	{
		if (_canClick)
		{
			HideSkipButton();
			
			CompleteSpeech(true);
		}
	}
	
	public void NextButtonOnClick()
	{
		if (_canClick)
		{
			Debug.Log("NEXT SPEECH");
			
			CompleteSpeech(false);
		}
	}
	
	/// <summary>
	/// Ignores a name that is already present, and adds nothing when no prefab's GameObject name
	/// matches. The portrait defaults to "Main", place indexes the speaker slot list, and any side
	/// other than "left" goes to the right.
	/// </summary>
	private void AddCharacter(Speech speech)
	{
		if (_characters.ContainsKey(speech.add))
		{
			return;
		}
		
		GameObject character = null;
		
		for (int i = 0; i < AvailableCharacters.Count; i++)
		{
			if (AvailableCharacters[i].name == speech.add)
			{
				character = Instantiate(AvailableCharacters[i], new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				character.name = speech.add;
			
				
				Character characterController = character.GetComponent<Character>();
				if (speech.portrait != string.Empty && speech.portrait != null) {
					characterController.InitCharacter(speech.portrait);
				} else {
					characterController.InitCharacter("Main");
				}
				
				_characters.Add(speech.add, characterController);
				
				if (speech.side == "left")
				{
					
					
					character.transform.parent = LeftSpeakers[speech.place].transform;
					// The offset is negated and the character flipped, mirroring the right-side
					// placement.
					character.transform.localPosition = -characterController.m_dXdY;;
					character.transform.localScale = new Vector3(1f, 1f, 1f);
					characterController.Flip();
				}
				else
				{
										
					character.transform.parent = RightSpeakers[speech.place].transform;
					character.transform.localScale = new Vector3(1f, 1f, 1f);
					character.transform.localPosition = characterController.m_dXdY;
				}
				characterController.ShowCharacter();
				
				return;
			}
		}
	}
	
	/// <summary>
	/// Saves the name for OnEndDialogs, hides and forgets the characters, drops the speeches and
	/// fades the background. The haze stays up while more names are queued, and the next one is
	/// tried after 0.5 s.
	/// </summary>
	protected void CloseCurrentDialogue()
	{
		Debug.Log("Close Current Dialog");
		
		_lastDialogName = _dialogName;
		_dialogName = string.Empty;
		
		foreach (KeyValuePair<string, Character> character in _characters)
		{
			character.Value.HideCharacter();
		}
		
		_characters.Clear();
		
		_speeches = null;
		
		HideBack();
		HideSkipButton();
		
		if (_dialoguesToShow.Count == 0)
		{
			HideHaze();
		}
		
		Invoke("TryShowNextDialogue", 0.5f);
	}
	
	protected void HideBack()
	{
		Back.CrossFadeAlpha (0, 0.5f, false);
		Frame.CrossFadeAlpha (0, 0.5f, false);
	}
	
	protected void ShowBack(int backId){
		Back.sprite = Resources.Load<Sprite>("art/dialogues/backs/dialogue_bg_" + backId);
		Back.SetNativeSize();
		
		Back.CrossFadeAlpha (1, 0.5f, false);
		Frame.CrossFadeAlpha (1, 0.5f, false);
	}
	
	/// <summary>
	/// Only turns off raycast blocking; the Haze image's alpha is not changed here.
	/// </summary>
	protected void HideHaze()
	{
		
		GetComponent<CanvasGroup>().blocksRaycasts = false;
	}
	
	protected void ShowHaze()
	{
		GetComponent<CanvasGroup>().blocksRaycasts = true;
	}

	/// <summary>
	/// After the delay, loads the clip named like the localization key from
	/// Resources/Sounds/Dialogs and allows clicks once playback starts. It then waits for the
	/// clip's length, or 1 s without a clip.
	/// </summary>
	protected IEnumerator PlayVoiceCoroutine(float delay, string dialogName, int currentSpeech)
	{
		yield return new WaitForSeconds(delay);
		
		string file = dialogName + "_" + _speeches[_currentSpeech].text;
		
		string path = "Sounds/Dialogs/";//note the paths
		AudioClip clip = Resources.Load(path + file) as AudioClip;

		GetComponent<AudioSource>().clip = clip;
		
		GetComponent<AudioSource>().Play();
		
		SetCanClick();
		
		if (clip != null)
		{
			yield return new WaitForSeconds(clip.length);
		} else {
			yield return new WaitForSeconds(1.0f);
		}
		
		
		
		// Auto-advance happens only if nobody clicked meanwhile and the same dialogue and speech
		// are still current, so a stale coroutine cannot skip a speech.
		if(Singleton<GameManager>.Instance.Settings.User.AutoDialogs &&  _canClick && _dialogName == dialogName && _currentSpeech == currentSpeech)
		{
			CompleteSpeech(false);
		}
	}
	
	protected void PlaySound(string file)
	{
		string path = "Sounds/Dialogs/";//note the paths
		AudioClip clip = Resources.Load(path + file) as AudioClip;

		GetComponent<AudioSource>().PlayOneShot(clip);
	}
	
	/// <summary>
	/// Stops the voice and hides the bubbles, waiting 0.3 s if any bubble was hidden and 0.1 s
	/// otherwise.
	/// </summary>
	protected void CompleteSpeech(bool trySkip)
	{
		_canClick = false;
		
		GetComponent<AudioSource>().Stop();
		
		float delay = 0.1f;
		
		foreach (KeyValuePair<string, Character> character in _characters) {
			if (character.Value.HideBubble()) {
				delay = 0.3f;
			}
		}
		
		// Skipping moves to just before the next quest or reward speech so ShowNextSpeech lands on
		// it. For example, with the current index 1 and a quest at 3, the index becomes 2 and the
		// next call shows 3.
		if (trySkip)
		{
			for (int i = _currentSpeech + 1; i < _speeches.Count; i++)
			{
				Speech speech = _speeches[i];
				
				if (speech.quest != null || speech.reward != null)
				{
					_currentSpeech = i - 1;
					Invoke("ShowNextSpeech", delay);
					
					return;
				}
			}
			
			// Any index at or past _speeches.Count makes ShowNextSpeech close the dialogue.
			_currentSpeech = 666;
			Invoke("ShowNextSpeech", delay);
			
			return;
		}
		
		Invoke("ShowNextSpeech", delay);
	}
	
	/// <summary>
	/// Fades out over 0.2 s, while HideSkipButtonForce hides the button at once.
	/// </summary>
	protected void HideSkipButton()
	{
		StartCoroutine(Helpers.FadeOutCanvasGroup(SkipButtonGroup, 0.2f));
		SkipButton.enabled = false;
	}
	
	protected void HideSkipButtonForce()
	{
		SkipButton.enabled = false;
		SkipButtonGroup.alpha = 0f;
	}
	
	protected void ShowSkipButton()
	{
		SkipButton.enabled = true;
		StartCoroutine(Helpers.FadeInCanvasGroup(SkipButtonGroup, 0.2f));
	}
	
	/// <summary>
	/// The index does not move while the popup is open, so it still points at the quest speech.
	/// OnNeedAddQuest is invoked without a null check.
	/// </summary>
	public void OnCloseQuestsPopup()
	{
		OnNeedAddQuest(_speeches[_currentSpeech].quest);
		
		Invoke("ShowNextSpeech", 0.3f);
	}
	
	public void OnCompleteQuest()
	{
		QuestGroup.blocksRaycasts = false;
		
		Invoke("ShowNextSpeech", 0.3f);	
	}
	
	public void OnCloseAfterQuestsPopup()
	{
		QuestGroup.blocksRaycasts = false;
	
		Invoke("ShowNextSpeech", 0.3f);
	}
	
	private void ZoomInMap() {
		// Zoom-out restores the size saved by the first zoom-in of a chain, e.g. size 10 zooms to 8 and then
		// back to 10.
		if (!_isShowing)
		{
			_prevOrthographicSize = Camera.main.orthographicSize;
		}
		// The tween targets 80% of the saved size, not the current size, so repeated zoom-ins do
		// not compound.
		LeanTween.value(gameObject, Camera.main.orthographicSize, _prevOrthographicSize * 0.8f, SHOW_DIALOG_SPEED).setEase(ZOOMING_TWEEN).setOnUpdate((float val) => {
			Camera.main.orthographicSize = val;
		});
		
		if (MapBlur != null) {
			MapBlur.enabled = true;
			float fromValue = MapBlur.blurSize;
			// Both blurs tween from the map blur's current size up to 2.
			LeanTween.value(gameObject, fromValue, 2.0f, SHOW_DIALOG_SPEED).setEase(ZOOMING_TWEEN).setOnUpdate((float val) => {
				MapBlur.blurSize = val;
			});	
			
			if (MapBlurUi != null) {
				MapBlurUi.enabled = true;
				LeanTween.value(gameObject, fromValue, 2.0f, SHOW_DIALOG_SPEED).setEase(ZOOMING_TWEEN).setOnUpdate((float val) => {
					MapBlurUi.blurSize = val;
				});	
			}
			
			// For these two dialogues the menu is not slid up, and the flag stops ZoomOutMap from
			// sliding it down.
			if(_dialogName != "Intro_1" && _dialogName != "before_ForgedInTheFire") {
				GameObject form = Singleton<GameManager> .Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
				form.GetComponent<MapMainMenuWindowUIController>().SlideUp(0);
			} else {
				_dontHideUI = true;
			}
		}
	}
	
	/// <summary>
	/// Reached only from TryShowNextDialogue when MapBlur is set, so MapBlur is read here without a
	/// check.
	/// </summary>
	private void ZoomOutMap() {
		LeanTween.value(gameObject, Camera.main.orthographicSize, _prevOrthographicSize, SHOW_DIALOG_SPEED).setEase(ZOOMING_TWEEN).setOnUpdate((float val) => {
			Camera.main.orthographicSize = val;
		});
		
		float fromValue = MapBlur.blurSize;
		
		LeanTween.value(gameObject, fromValue, 0.0f, SHOW_DIALOG_SPEED).setEase(ZOOMING_TWEEN).setOnUpdate((float val) => {
			MapBlur.blurSize = val;
		});	
		
		if (MapBlurUi != null) {
			LeanTween.value(gameObject, fromValue, 0.0f, SHOW_DIALOG_SPEED).setEase(ZOOMING_TWEEN).setOnUpdate((float val) => {
				MapBlurUi.blurSize = val;
			});	
		}
		 
		// Blur is switched off once the tweens have had SHOW_DIALOG_SPEED seconds to finish.
		Invoke("DisableBlur", SHOW_DIALOG_SPEED);
		
		if(!_dontHideUI) {
			GameObject form = Singleton<GameManager> .Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
			form.GetComponent<MapMainMenuWindowUIController>().SlideDown(0);
		}
		_dontHideUI = false;
	}
	
	private void DisableBlur() {
		MapBlur.enabled = false;
		if (MapBlurUi != null) {
			MapBlurUi.enabled = false;
		}
	}
}
