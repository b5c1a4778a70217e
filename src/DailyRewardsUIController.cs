/*
 * Builds and shows a 30-day grid of daily rewards stored in the user's data. Start advances the
 * day counters from the last login date, and regenerates the table when Casino upgrade progress is
 * negative, the table is empty or more than 30 real days have passed. When every artifact is
 * owned, it also swaps out uncollected artifact rewards. It then lays out one slot prefab per
 * table entry and hides the panel. The reward lists filled by PrepareLists are shared state read
 * by both table builders, and OpenForm records which form to return to on close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class DailyRewardsUIController : BaseUIController
{
	private GameObject _slotsContainer;
	private const int SLOTS_ROWS = 5;
	private const int SLOTS_COLS = 6;
	private const float SLOTS_DX = 126f;
	private const float SLOTS_DY = 88f;
	private const float SLOTS_START_X = -317f;
	private const float SLOTS_START_Y = 170f;

	UIConsts.FORM_ID _initiator;

	private UserData _user = Singleton<GameManager>.Instance.Settings.User;

	// Use this for initialization
	void Start () 
	{
		// Must be set before PrepareLists, which reads it to drop the artifact reward type.
		_isAllArtifactsCollected = _user.IsAllArtifactsCollected();
		if ( _isAllArtifactsCollected )
		{
			PrepareLists();
			ReplaceArtifactsInDailyRewardsTable();
		}

		if ( Singleton<GameManager>.Instance.Settings.GetUpgradeProgress("Casino") < 0 )
		{
			GenerateNewTable();
		}
		else
		{
			// Counts whole calendar days and ignores time of day; e.g. a last login yesterday at
			// 23:59 and now 00:01 gives 1.
			int changedDays = ( DateTime.Now.Date - _user.lastLoginDate.Date ).Days;
			if ( changedDays > 0 ) // If last login was not today
			{
				_user.realDayCount += changedDays;
				// The game day moves on by one however many real days passed, while the real count
				// adds them all.
				_user.gameDayCount += 1;
				_user.availableDRSlotToken = 1;
			}

			if ( _user.realDayCount > 30 || _user.DailyRewardsTable.Count == 0) 
			{
				GenerateNewTable();
			}
		}

		_user.lastLoginDate = DateTime.Now;

		CreateSlots();

		Text txtDaysLeft = transform.Find("DailyRewardsObj/Background/txtResetInfo").GetComponent<Text>();
		if ( txtDaysLeft != null )
		{
			// E.g. realDayCount 28 gives 2 and the plural text; 29 gives 1 and the singular; 30 or
			// more clears the text.
			int daysLeft = 30 - _user.realDayCount;
			if ( daysLeft > 0 )
			{
				if ( daysLeft > 1 )
				{
					txtDaysLeft.text = string.Format(Localer.GetText("DR_DaysLeft_plural"), daysLeft.ToString());
				}
				else
				{
					txtDaysLeft.text = string.Format(Localer.GetText("DR_DaysLeft_singular"), daysLeft.ToString());
				}
			}
			else
			{
				txtDaysLeft.text = string.Empty;
			}
		}

		this.gameObject.SetActive(false);
	}

	#region Private methods

	List<GameData.DailyRewardType> availableRewards;
	List<GameData.PowerUpType> availablePowerUps;

	void PrepareLists()
	{
		availableRewards = new List<GameData.DailyRewardType>();
		availablePowerUps = new List<GameData.PowerUpType>();

		foreach (GameData.DailyRewardType value in Enum.GetValues(typeof(GameData.DailyRewardType))) 
		{ 
			availableRewards.Add(value); 
		}

		// Starts at index 1, so the first PowerUpType value is never offered.
		for (int i = 1; i < Enum.GetValues( typeof(GameData.PowerUpType) ).Length; i++) 
		{ 
			availablePowerUps.Add((GameData.PowerUpType)Enum.GetValues(typeof(GameData.PowerUpType)).GetValue(i)); 
		}

		if ( _isAllArtifactsCollected )
		{
			availableRewards.Remove(GameData.DailyRewardType.DRT_Artifact);
		}
	}

	bool _isAllArtifactsCollected;

	public void GenerateNewTable()
	{
		Debug.Log("----> GenerateNewTable ::::::::::::::::::::: Daily rewards");

		_user.realDayCount = 1;
		_user.gameDayCount = 1;

		_user.DailyRewardsTable = new List<DailyReward>();

		for ( int i = 0; i < SLOTS_ROWS; ++i )
		{
			// Lists are refilled for each row, so the removals below limit repeats within one row
			// only.
			PrepareLists();

			for ( int j = 0; j < SLOTS_COLS; ++j )
			{
				DailyReward dailyReward = new DailyReward();
				dailyReward.Collected = -1;
				// Days run 1 to 30 row by row; e.g. row 2, column 3 gives 2*6+4 = 16.
				dailyReward.DayNum = i * SLOTS_COLS + (j + 1);

				int rewardIndex;
				int whileCounter = 0;
				// Redraws while the type matches the slot one row up (index DayNum-7 is the same
				// column in the previous row), giving up after 15 draws; the first row has no slot
				// above.
				do 
				{ 
					rewardIndex = GetRandomReward();
					dailyReward.RewardType = availableRewards[rewardIndex];
					whileCounter++;
				} while( dailyReward.DayNum > 6 && ( dailyReward.RewardType == _user.DailyRewardsTable[dailyReward.DayNum - 7].RewardType && whileCounter < 15) );

				// Non-power-up types leave the row's list once used; power-ups stay drawable, but
				// each power-up kind is removed once picked.
				if ( availableRewards[rewardIndex] != GameData.DailyRewardType.DRT_PowerUp )
				{
					availableRewards.Remove(availableRewards[rewardIndex]);
				}
				
				if ( dailyReward.RewardType == GameData.DailyRewardType.DRT_PowerUp )
				{
					rewardIndex = UnityEngine.Random.Range(0, availablePowerUps.Count);
					dailyReward.PowerUpType = availablePowerUps[rewardIndex];
					availablePowerUps.Remove(availablePowerUps[rewardIndex]);
				}
				
				dailyReward.Amount = CountRewardAmount( dailyReward.RewardType, dailyReward.DayNum );
				_user.DailyRewardsTable.Add( dailyReward );
			}
		}
	}

	int GetRandomReward()
	{
		int rewardIndex;

		// One draw in three targets the power-up entry directly; otherwise any entry in
		// availableRewards is picked uniformly.
		if ( UnityEngine.Random.Range(0, 3) == 0 )
		{
			rewardIndex = availableRewards.IndexOf(GameData.DailyRewardType.DRT_PowerUp);
		}
		else
		{
			rewardIndex = UnityEngine.Random.Range(0, availableRewards.Count);
		}

		return rewardIndex;
	}

	int CountRewardAmount(GameData.DailyRewardType rewardType, int dayNum)
	{
		int minAmount = 0, maxAmount = 0;
		float a;
		
		switch (rewardType)
		{
		case GameData.DailyRewardType.DRT_Gold:
			minAmount = 3;
			maxAmount = 25;
			break;
			
		case GameData.DailyRewardType.DRT_PhoenixFeather:
			minAmount = 1;
			maxAmount = 3;
			break;
			
		case GameData.DailyRewardType.DRT_SlotTocken:
			minAmount = 1;
			maxAmount = 6;
			break;
			
		case GameData.DailyRewardType.DRT_GoldKey:
			minAmount = 1;
			maxAmount = 3;
			break;
			
		case GameData.DailyRewardType.DRT_PowerUp:
			minAmount = 1;
			maxAmount = 3;
			break;
			
		case GameData.DailyRewardType.DRT_Artifact:
			minAmount = 1;
			maxAmount = 1;
			break;
		}
		// a is about dayNum/30 and Lerp clamps it to 0..1; e.g. gold on day 15 gives Lerp(3, 25,
		// 0.5) = 14, and on day 1 gives 3.73, truncated to 3.
		a = 0.033333335f * dayNum;
		return (int)Mathf.Lerp(minAmount, maxAmount, a);
	}

	void ReplaceArtifactsInDailyRewardsTable()
	{
		for ( int i = 0; i < _user.DailyRewardsTable.Count; ++i )
		{
			if ( _user.DailyRewardsTable[i].RewardType == GameData.DailyRewardType.DRT_Artifact )
			{
				// Only uncollected slots (-1 or 0) change; the new type and amount are drawn
				// without removing anything from the lists, and the edited entry is stored back at
				// index i.
				if ( _user.DailyRewardsTable[i].Collected == -1 || _user.DailyRewardsTable[i].Collected == 0 )
				{
					DailyReward dailyReward = _user.DailyRewardsTable[i];

					int rewardIndex = GetRandomReward();
					dailyReward.RewardType = availableRewards[rewardIndex];

					if ( dailyReward.RewardType == GameData.DailyRewardType.DRT_PowerUp )
					{
						dailyReward.PowerUpType = availablePowerUps[UnityEngine.Random.Range(0, availablePowerUps.Count)];
					}

					dailyReward.Amount = CountRewardAmount(dailyReward.RewardType, dailyReward.DayNum);

					_user.DailyRewardsTable[i] = dailyReward;
				}
			}
		}
	}

	void CreateSlots()
	{
		_slotsContainer = new GameObject();
		_slotsContainer.name = "SlotsContainer";
		_slotsContainer.transform.SetParent( this.transform );

		// Slot (row i, column j) sits at (126*j, -88*i) from the container at (-317, 170); e.g.
		// slot 8 (row 1, column 1) is at (126, -88).
		_slotsContainer.transform.localPosition = new Vector3( SLOTS_START_X, SLOTS_START_Y, 0 );
		_slotsContainer.transform.localScale = Vector3.one;

		UnityEngine.Object slot = Resources.Load( "Prefabs/UI/daily_rewards/DailyRewardsSlot" );
		GameObject slotInst;
		int slotNumber;

		for ( int i = 0; i < SLOTS_ROWS; ++i )
		{
			for ( int j = 0; j < SLOTS_COLS; ++j)
			{
				slotNumber = i * SLOTS_COLS + ( j + 1 );

				slotInst = (GameObject)Instantiate(slot);
				slotInst.name = "DailyRewardsSlot_" + slotNumber;
				slotInst.transform.SetParent( _slotsContainer.transform );
				slotInst.transform.localPosition = new Vector3( SLOTS_DX * j, -( i * SLOTS_DY ), 0 );
				slotInst.transform.localScale = Vector3.one;

				DailyRewardsSlot slotController = slotInst.GetComponent<DailyRewardsSlot>();
				// Needs at least 30 table entries; slot n shows entry n-1.
				slotController.dailyReward = _user.DailyRewardsTable[slotNumber - 1];
				slotController.InitSlot();
			}
		}
	}

	#endregion

	#region Public Methods

	public void ButtonCloseOnClick()
	{
		Hide();

		// Closing reopens the form that opened this one, without the arrow.
		if ( _initiator != UIConsts.FORM_ID.NONE )
		{
			EventData eventData = new EventData( "OnOpenFormNeededEvent" );
			eventData.Data[ "form" ] = _initiator;
			eventData.Data[ "arrow" ] = false;
			
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent( eventData );
		}
	}

	public override bool OpenForm(EventData e)
	{
		if (e.Data.ContainsKey("initiator"))
		{
			_initiator = (UIConsts.FORM_ID)e.Data["initiator"];
		}
		else
		{
			// With no initiator in the event, closing returns to the slot machine form.
			_initiator = UIConsts.FORM_ID.SLOT_MACHINE;
		}

		return true;
	}

	#endregion
}
