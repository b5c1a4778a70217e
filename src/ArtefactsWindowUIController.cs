/*
 * Shows the artifact sets across three pages and plays a completion animation for each set that
 * can now be completed. Start loads item sprites, builds one ArtefactSet prefab per entry of the
 * set data, three to a page, and hides the window. OpenForm either collects every completable set
 * and runs a chain of coroutines that turns pages and animates each set in turn, or just shows the
 * page holding the "set" key. While that chain runs, _isInCompleteSequence makes the close and
 * scroll buttons do nothing. Closing passes control to the artifact-collected form through the
 * event manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArtefactsWindowUIController : BaseUIController {

	private const int PAGES_COUNT = 3;
	private const float REWARD_ANIMATION_TIME = 3f;

	/// <summary>
	/// Stays -1 until ResetItems or SetPageForce sets a real page.
	/// </summary>
	private int _currentPage = -1;
	private List<List<ArtefactSet>> _sets;
	private GameObject _buttonScrollRight;
	private GameObject _buttonScrollLeft;
	/// <summary>
	/// Each entry keeps the page index in x and the slot within that page in y; both are stored as
	/// floats and cast back to int when read.
	/// </summary>
	private List<Vector2> _setsThatWeCanComplete = new List<Vector2>();
	private bool _isInCompleteSequence;

	private Text _ArtifactsSetsTexts;

	public Dictionary<GameData.ItemType, Sprite> SilhouettesSprites { get; set; }
	public Dictionary<GameData.ItemType, Sprite> ItemsSprites { get; set; }

	private UIConsts.FORM_ID _initiator;
	private ArtifactsFonScript ArtefactsFon;

	public override bool OpenForm (EventData e) {
		if (e.Data.ContainsKey("initiator")) {
			_initiator = (UIConsts.FORM_ID)e.Data["initiator"];
		} else {
			_initiator = UIConsts.FORM_ID.NONE;
		}

		// "ischeck" is read without a ContainsKey check, so every caller has to supply it.
		bool isCheck = (bool)e.Data["ischeck"];
		bool needOpenMe = false;
		if (e.Data.ContainsKey("open")) {
			needOpenMe = (bool)e.Data["open"];
		}
		_isInCompleteSequence = false;
		if (isCheck) {
			_setsThatWeCanComplete.Clear();
			int pageToOpen = -1;
			// The scan goes page by page, so the queue is in page-then-slot order and pageToOpen
			// is the page of the first completable set.
			for (int p = 0; p < _sets.Count; p++) {
				for (int s = 0; s < _sets[p].Count; s++) {
					if (_sets[p][s].IsCanCompleteArtifactSet()) {
						_setsThatWeCanComplete.Add(new Vector2(p, s));
						if (pageToOpen < 0) {
							pageToOpen = p;
						}
					}
				}
			}
			// With nothing to complete, "open" true falls through to the normal display below;
			// otherwise the initiator form, if any, is reopened and this form reports it did not
			// open.
			if (_setsThatWeCanComplete.Count == 0) {
				if (needOpenMe) {
					// cool. Do nothing
				} else {
					if (_initiator != UIConsts.FORM_ID.NONE) {
						var reOpenArRe = new EventData("OnOpenFormNeededEvent");
						reOpenArRe.Data["form"] = _initiator;
						GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(reOpenArRe);
					}
					return false;
				}
			} else {
				// The object is activated before StartCoroutine, because Unity cannot start a
				// coroutine on an inactive GameObject.
				gameObject.SetActive(true);
				ResetItems();
				SetPageForce(pageToOpen);
				StartCoroutine(CompleteSequenceCoroutine());
				// ResetItems has just written the saved count; this rewrites it to include the
				// sets about to complete, e.g. 3 saved plus 2 queued shows "5 / 8".
				UpdateProgress(_setsThatWeCanComplete.Count);
				return true;
			}
		}
		ResetItems();
		int page = 0;
		if (e.Data.ContainsKey("set")) {
			// GetPageBySet matches the id against each set's GameObject name and falls back to
			// page 0.
			page = GetPageBySet((string)e.Data["set"]);
		}
		SetPageForce(page);
		return true;
	}

	/// <summary>
	/// Handles the head of the queue: reads it, waits, removes it, turns the page if needed, plays
	/// the set and text animations, waits REWARD_ANIMATION_TIME, then starts a fresh copy of itself
	/// for the next entry. The flag is cleared only once the queue is empty.
	/// </summary>
	IEnumerator CompleteSequenceCoroutine() {
		
		_isInCompleteSequence = true;
		int pageNumber = (int)_setsThatWeCanComplete[0].x;
		int iSet = (int)_setsThatWeCanComplete[0].y;
		yield return new WaitForSeconds(0.3f);
		ArtefactSet aSet = _sets[pageNumber][iSet];
		_setsThatWeCanComplete.RemoveAt(0);
		if (pageNumber != _currentPage) {
			ChangePage(pageNumber);
			UpdateArrowButtons();
			yield return new WaitForSeconds(0.3f);
		}
		aSet.CompleteAnimation();
		StartCoroutine(CompleteTextCoroutine());
		yield return new WaitForSeconds(REWARD_ANIMATION_TIME);
		if (_setsThatWeCanComplete.Count != 0) {
			StartCoroutine(CompleteSequenceCoroutine());
		} else {
			_isInCompleteSequence = false;
		}
	}

	/// <summary>
	/// The text starts at scale zero at y -100 and rises to 150 over 3 seconds. It grows in over
	/// 0.5 seconds and starts shrinking at 2 seconds, so it is gone at 2.5 seconds. The cancel
	/// stops tweens left over from the previous set.
	/// </summary>
	IEnumerator CompleteTextCoroutine() {
		MusicManager.playSound("artifact_set_completed");
		GameObject completeText = transform.Find("ArtefactCompleteText").gameObject;
		completeText.transform.localScale = new Vector3(0f, 0f, 1f);
		completeText.transform.localPosition = new Vector3(0f, -100f, -0.5f);
		// Moving it to the last sibling makes it draw over the set objects created in CreatePages.
		completeText.transform.SetAsLastSibling();
		LeanTween.cancel(completeText);
		LeanTween.moveLocalY(completeText, 150f, REWARD_ANIMATION_TIME);
		LeanTween.scale(completeText, new Vector3(1f, 1f, 1f), 0.5f);
		yield return new WaitForSeconds(2f);
		LeanTween.scale(completeText, new Vector3(0f, 0f, 1f), 0.5f);
	}

	void Start() {
		_buttonScrollRight = transform.Find("ButtonScrollRight").gameObject;
		_buttonScrollLeft = transform.Find("ButtonScrollLeft").gameObject;
		ArtefactsFon = transform.Find("ArtefactsFon").GetComponent<ArtifactsFonScript>();
		_ArtifactsSetsTexts = ArtefactsFon.SetText.GetComponent<Text>();
		transform.Find("ArtefactCompleteText").localScale = new Vector3(0f, 0f, 1f);
		SilhouettesSprites = new Dictionary<GameData.ItemType, Sprite>();
		ItemsSprites = new Dictionary<GameData.ItemType, Sprite>();
		// Walks the enum by increment, so it fills every value from HouseWinderfall to HouseMarrow
		// inclusive, loading the "Slot_" silhouette and the plain item sprite for each.
		for (GameData.ItemType artType = GameData.ItemType.HouseWinderfall; artType <= GameData.ItemType.HouseMarrow; ++ artType) {
			SilhouettesSprites[artType] = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", "Slot_" + artType.ToString() + ".png");
			ItemsSprites[artType] = GameManager.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", artType.ToString() + ".png");
		}
		CreatePages();
		ArtefactsFon.MoveText();
		gameObject.SetActive(false);
	}	

	/// <summary>
	/// Sets _currentPage to 0 but does not change which sets are visible; callers follow it with
	/// SetPageForce.
	/// </summary>
	public void ResetItems() {
		_currentPage = 0;
		RefillSlots();
		UpdateProgress();
	}

	private void CreatePages() {
		_sets = new List<List<ArtefactSet>>();
		for (int p = 0; p < PAGES_COUNT; p++) {
			_sets.Add(new List<ArtefactSet>());
		}
		int setCount = -1;
		int page = -1;
		int iInPage = -1;
		Object resource = Resources.Load("Prefabs/UI/artefacts_window/ArtefactSet");
		foreach (KeyValuePair<string, ArtefactSetData> pair in GameManager.Instance.GameData.XMLartifactSetsData) {
			setCount ++;
			// PAGES_COUNT also serves as the number of sets per page. For example, the fifth entry
			// (setCount 4) goes to page 1, slot 1, and the eighth (7) to page 2, slot 1.
			page = setCount / PAGES_COUNT;
			iInPage = setCount % PAGES_COUNT;
			Transform newSet = (Instantiate (resource, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject).transform;
			newSet.parent = transform;
			newSet.SetAsLastSibling();
			ArtefactSet curSet = newSet.GetComponent<ArtefactSet>();
			curSet.InitSet(page, iInPage, pair.Value, SilhouettesSprites, ItemsSprites);
			_sets[page].Add(curSet);
			newSet.localScale = new Vector3(1f, 1f, 1f);
		}
		// Name text is moved only after every set exists, in a separate pass.
		for (int p = 0; p < _sets.Count; p++) {
			for (int s = 0; s < _sets[p].Count; s++) {
				_sets [p] [s].MoveTextName();
			}
		}
	}

	private void RefillSlots() {
		for (int p = 0; p < _sets.Count; p++) {
			for (int s = 0; s < _sets[p].Count; s++) {
				_sets [p] [s].Refill();
			}
		}
	}

	/// <summary>
	/// Uses the sets' ShowForce/HideForce and updates the arrows itself, unlike ChangePage, whose
	/// callers must call UpdateArrowButtons.
	/// </summary>
	private void SetPageForce(int page) {
		_currentPage = page;
		for (int p = 0; p < _sets.Count; p++) {
			if (p == page) {
				for (int s = 0; s < _sets[p].Count; s++) {
					_sets [p] [s].ShowForce();
				}
			} else {
				for (int s = 0; s < _sets[p].Count; s++) {
					_sets [p] [s].HideForce();
				}
			}
		}
		UpdateArrowButtons();
	}

	/// <summary>
	/// There is no bounds check here; the scroll buttons keep the page in range because
	/// UpdateArrowButtons hides them at the first and last page.
	/// </summary>
	private void ChangePage(int page) {
		_currentPage = page;
		for (int p = 0; p < _sets.Count; p++) {
			if (p == page) {
				for (int s = 0; s < _sets[p].Count; s++) {
					_sets [p] [s].Show();
				}
			} else {
				for (int s = 0; s < _sets[p].Count; s++) {
					_sets [p] [s].Hide();
				}
			}
		}
	}

	/* BUTTONS  */

	public void ButtonCloseOnClick() {
		if (_isInCompleteSequence) {
			return;
		}
		Hide();
		// "tryreopen" tells the artifact-collected form to show its next queued artifact, or go
		// back to its initiator if none is left.
		var reOpenArArc = new EventData("OnOpenFormNeededEvent");
		reOpenArArc.Data["form"] = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
		reOpenArArc.Data["tryreopen"] = true;
		if (_initiator != UIConsts.FORM_ID.NONE) {
			reOpenArArc.Data["initiator"] = _initiator;	
		}
		GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(reOpenArArc);
	}

	public void ButtonScrollLeftOnClick() {
		if (_isInCompleteSequence) {
			return;
		}
		ChangePage(_currentPage - 1);
		UpdateArrowButtons();
	}

	public void ButtonScrollRightOnClick() {
		if (_isInCompleteSequence) {
			return;
		}
		ChangePage(_currentPage + 1);
		UpdateArrowButtons();
	}

	private void UpdateArrowButtons() {
		if (_currentPage <= 0) {
			_buttonScrollLeft.SetActive(false);
			_buttonScrollLeft.GetComponent<UIButton>().Disable();
		} else {
			_buttonScrollLeft.SetActive(true);
			_buttonScrollLeft.GetComponent<UIButton>().Enable();
		}
		// 2 is the last page index for PAGES_COUNT pages.
		if (_currentPage >= 2) {
			_buttonScrollRight.SetActive(false);
			_buttonScrollRight.GetComponent<UIButton>().Disable();
		} else {
			_buttonScrollRight.SetActive(true);
			_buttonScrollRight.GetComponent<UIButton>().Enable();
		}
	}

	public override void ReInit () {
		base.ReInit ();
		for (int p = 0; p < _sets.Count; p++) {
			for (int s = 0; s < _sets[p].Count; s++) {
				_sets [p] [s].ReInit();
			}
		}
		// Refreshes the localized labels, for example after the language changes.
		transform.Find("ArtefactsFon").Find("ArtefactRewardsText").GetComponent<Text>().text = Localer.GetText("Rewards");
		transform.Find("ArtefactCompleteText").GetComponent<Text>().text = Localer.GetText("ArtifactSetComplete");
	}

	/// <summary>
	/// Counts the true entries in the saved set progress and adds plus; the total of 8 is fixed in
	/// the text.
	/// </summary>
	public void UpdateProgress(int plus  = 0) {
		int count = 0;
		foreach (KeyValuePair<string, bool> pair in GameManager.Instance.Settings.User.ArtefactSetsProgress) {
			if (pair.Value) {
				count ++;
			}
		}
		count += plus;
		_ArtifactsSetsTexts.text = Localer.GetText("ArtifactSets") + " " + count.ToString() + " / 8";
	}

	private int GetPageBySet(string setId) {
		for (int p = 0; p < _sets.Count; p++) {
			for (int s = 0; s < _sets[p].Count; s++) {
				if (_sets[p][s].name == setId) {
					return p;
				}
			}
		}
		return 0;
	}
}
