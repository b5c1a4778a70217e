/*
 * Runs a side goal of matching five randomly chosen chip types in order. Each swap event passes
 * both swapped chip types to OnMatch, which lights the next slot when either type equals the
 * expected one and schedules a reset when a started run is broken. A fifth match plays a sound,
 * grants a random resource reward, slides the slots up, shows a completion text and builds a new
 * sequence 1.5 s later. The same event also counts moves for tutorial prompts on levels 2, 3 and
 * 4.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SequenceDock : MonoBehaviour
{
	public Transform SlotsPlace;
	
	public GameObject SequenceSlotPrefab;
	
	public Text 	  SequenceCompleteText;
	
	public List<AudioClip> MatchSounds;
	
	/// <summary>
	/// Horizontal gap between slots, so the slot at index 4 sits at x = 192.
	/// </summary>
	private const float SLOTS_DX = 48.0f;
	public List<GameObject> Slots { get; set; }
	
	public List<int> 		Sequence { get; set; }
	private List<GameObject> _chipsSprites;
	
	private const int SEQUENCE_LENGTH = 5;
	/// <summary>
	/// Index of the next slot to match, from 0 to 5; 5 means the sequence is complete and waiting
	/// to be rebuilt.
	/// </summary>
	public int Activated { get; set; }
	
	private long                        _movesCounter;   // счетчик ходов для выдачи туторов
	/// <summary>
	/// Counts only the moves made while ActiveArea is 1.
	/// </summary>
	private long                        _movesCounter_11;   // счетчик ходов для выдачи туторов
	
	void Awake()
	{
		EventManager.OnMatchSwapEvent += OnMatchEvent;
	}
	
	void OnDestroy()
	{
		EventManager.OnMatchSwapEvent -= OnMatchEvent;
	}
	
	void Start () 
	{
		_chipsSprites = new List<GameObject>();
		
		// Chip objects for types 1 to MaxChipsCount are kept hidden and serve only as sprite
		// sources; the sprite for type t is at index t - 1.
		for(int i = 1; i <= MatchConsts.MaxChipsCount; ++i )
		{
			GameObject chip = MatchAnimFabrik.InstantiateChipObject(i, null);
			chip.transform.SetParent(gameObject.transform);
			chip.SetActive(false);
			_chipsSprites.Add(chip);
		}
		
		_movesCounter       = 0;
		_movesCounter_11       = 0;
		Slots = new List<GameObject>();
		for(int i = 0; i < SEQUENCE_LENGTH; ++i )
		{
			GameObject slotObject = Instantiate(SequenceSlotPrefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
			slotObject.transform.SetParent(SlotsPlace, false);
			slotObject.transform.localPosition = new Vector3(i * SLOTS_DX, 0, 0);
			slotObject.gameObject.name = i.ToString();
			Slots.Add(slotObject);
		}
		
		Sequence = new List<int>();
		// A zero-duration fade hides the completion text at once.
		SequenceCompleteText.CrossFadeAlpha(0, 0, false);
		InitSequence();
		ReInit();
	}
	
	void InitSequence() 
	{
		Sequence.Clear();
		float deltaTime = 0;
		for (int i = 0; i < Slots.Count; i++) 
		{
			// The int overload excludes the upper bound, so types 1 to MaxChipsCount inclusive can
			// be drawn.
			int sequenceItem = Random.Range(1, MatchConsts.MaxChipsCount + 1);          
			Sequence.Add(sequenceItem);
			Slots[i].transform.Find("Icon").GetComponent<Image>().sprite = _chipsSprites[sequenceItem - 1].GetComponent<SpriteRenderer>().sprite;
			((Image)Slots[i].transform.Find("BackGlow").GetComponent<Image>()).CrossFadeAlpha(0f, 0, false);
			
			float destX = Slots[i].transform.localPosition.x;
			// Slots slide back to y = 0, undoing the rise after a completed sequence; each one
			// starts 0.1 s after the previous one.
			LeanTween.moveLocal(Slots[i], new Vector3(destX, 0, 0), 0.2f).setDelay(deltaTime);
			deltaTime += 0.1f;
            
		}
			
		Activated = 0;
	}
	
	void OnMatch(int chipTypeA, int chipTypeB)
	{
		// Between completion and the rebuild 1.5 s later, Activated stays at 5 and all matches are
		// ignored.
		if (Activated >= Sequence.Count)
		{
			return;
		}
		
        
		if (Sequence[Activated] == chipTypeA || Sequence[Activated] == chipTypeB)
		{			
			AddGlowToSlot(Activated);
			++Activated;
			// 5 equals SEQUENCE_LENGTH, which is also the slot count.
			if (Activated == 5)
			{
				MusicManager.playSound("sequence_complete");
				GiveReward();
				float deltaTime = 0.4f;
				for (int i = 0; i < Slots.Count; i++) 
				{
					float destX = Slots[i].transform.localPosition.x;
					LeanTween.moveLocal(Slots[i], new Vector3(destX, 100, 0), 0.3f).setDelay(deltaTime);
					deltaTime += 0.1f;
				}
					SequenceCompleteText.CrossFadeAlpha(1, 0.25f, false);
				GameObject patricle = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/SequenceCompleteEffect"));
				patricle.transform.parent = transform;
				patricle.transform.localPosition = new Vector3(0, 0, -1);
                patricle.transform.SetAsLastSibling();
				patricle.transform.localScale = new Vector3(1, 1, 1);
				Destroy(patricle, 4);


				// Invoke finds these methods by name, so renaming InitSequence, HideText or
				// ResetSequence breaks the calls.
				Invoke("InitSequence", 1.5f);
				Invoke("HideText", 1.8f);
			}
			
		}
		else if (Activated >= 1)
		{
			Invoke("ResetSequence", 0.1f);
		}
	}
	
	public void ReInit() 
	{
			transform.Find("CompleteText").GetComponent<Text>().text = Localer.GetText("SequenceComplete");
	}
	
	void HideText()
	{
		SequenceCompleteText.CrossFadeAlpha(0, 0.25f, false);
	}
	
	void ResetSequence()
	{
		Activated = 0;
		for (int i = 0; i < Slots.Count; i++) 
		{
			((Image)Slots[i].transform.Find("BackGlow").GetComponent<Image>()).CrossFadeAlpha(0f, 0.2f, false);
		}
	}
	
	void GiveReward()
	{
		// Prize type 0, 1 or 2 is cast to ResourceType and used as an icon index by
		// SequenceRewardAnim.
		int prizeType = Random.Range(0, 3);
		int prizeAmount = GetResourceCountForPot();
		
		GameObject rewardPrefab = (GameObject)Instantiate(
			Resources.Load("Prefabs/UI/match_3_main_menu/SequenceRewardAnim"));
		rewardPrefab.transform.parent = transform;
		rewardPrefab.transform.localPosition = new Vector3(0, -100, 0);
		rewardPrefab.GetComponent<SequenceRewardAnim>().ShowAnim(prizeType, prizeAmount);
	}
	
	void AddGlowToSlot(int iSlot)
	{
		MusicManager.playSound("sequence_match_" + (iSlot + 1));
		((Image)Slots[iSlot].transform.Find("BackGlow").GetComponent<Image>()).CrossFadeAlpha(1f, 0.2f, false);	
    }
	
	void OnMatchEvent(EventData e)
	{
		++_movesCounter;
		if (Singleton<GameManager>.Instance.Settings.User.MatchBoardData.ActiveArea == 1)
		{
			++_movesCounter_11;
		}
		
		int typeA = (int)e.Data["typeA"];
		int typeB = (int)e.Data["typeB"];
		OnMatch(typeA, typeB);
		
		int curLevel = Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber;
		if (curLevel == 2)
		{
			// The equality checks fire a prompt only on exactly the tenth counted move; since the
			// counters only grow, this happens at most once per panel lifetime.
			if (_movesCounter == 10 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("4"))
			{
				Singleton<GameManager>.Instance.ShowTutorial("4", false);
			}
		}
		else if (curLevel == 4)
		{
			if (_movesCounter_11 == 10 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("11"))
			{
				Singleton<GameManager>.Instance.ShowTutorial("11", false);
			}
		}
		
		if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 3 && _movesCounter == 5)
		{            
			EventData nextData = new EventData("OnNeedTutor8Event");
			Singleton<GameManager>.Instance.EventManager.CallOnNeedTutor8Event(nextData);
		}
	}
	
	private int GetResourceCountForPot()
	{
		// The int overload excludes its upper bound, hence the +1, so SEQUENCE_REWARD_MAX itself
		// can be drawn.
		return Random.Range(Consts.SEQUENCE_REWARD_MIN, Consts.SEQUENCE_REWARD_MAX + 1);
	}	
}
