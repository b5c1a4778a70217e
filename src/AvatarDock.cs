/*
 * Builds a leaderboard for the current level from fake accounts and the locally stored users,
 * sorted from most to fewest points. It shows the avatar, name and points of the entry ranked just
 * above the current user, or the user's own avatar with rank-one texts when the user leads. Start
 * builds the list once; each score event writes the board's star points into the user's entry,
 * moves that entry up and redraws, and a change of the shown entry after the first draw spawns an
 * effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class AvatarDock : MonoBehaviour
{
	/// <summary>
	/// Entries are values, so one is changed by copying it out, editing the copy and storing it
	/// back, as UpdateAvatar does.
	/// </summary>
	List<LeaderboardData> _leaders;
	int _currentUserId;
	int _level;

	public List<GameObject> AvatarButtons;
	public Text NameText;
	public Text ScoreText;
	public GameObject EffectPrefab;

	/// <summary>
	/// UniqueId of the entry whose avatar is shown; -1 before the first draw so that draw spawns no
	/// effect.
	/// </summary>
	int _currentAvatarOwner;

	private void Awake()
	{
		EventManager.OnPointsCountChangedEvent += OnPointsCountChanged;
		EventManager.OnAddScorePoints += OnAddScorePoints;
	}

	private void OnDestroy()
	{
		EventManager.OnPointsCountChangedEvent -= OnPointsCountChanged;
		EventManager.OnAddScorePoints -= OnAddScorePoints;
	}

	private void OnAddScorePoints(EventData e)
	{
		UpdateAvatar();
	}

	private void OnPointsCountChanged(EventData e)
	{
		UpdateAvatar();
	}

	/// <summary>
	/// The user's entry is raised only when the live score beats its stored points; otherwise
	/// playersPlace stays 0 and MovePlayerUp does nothing. AvatarId is used as an index into
	/// AvatarButtons, so it must be below that list's count.
	/// </summary>
	private void UpdateAvatar()
	{
		int currentPoints = GameManager.Instance.Player.MatchBoardData.Scores.StarPoints;
		int playersPlace = 0;
		for (int i = 0; i < _leaders.Count; i++)
		{
			if (_leaders[i].UniqueId == _currentUserId)
			{
				if (_leaders[i].Points < currentPoints)
				{
					LeaderboardData ld = _leaders[i];
					ld.Points = currentPoints;
					_leaders[i] = ld;
					playersPlace = i;
				}
				break;
			}
		}

		MovePlayerUp(playersPlace);

		for (int i = 0; i < AvatarButtons.Count; i++)
		{
			AvatarButtons[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < _leaders.Count; i++)
		{
			if (_leaders[i].UniqueId == _currentUserId)
			{
				if (i == 0)
				{
					AvatarButtons[_leaders[i].AvatarId].gameObject.SetActive(true);

					NameText.text = Localer.GetText("YouAreRank");
					ScoreText.text = Localer.GetText("NumberOne");

					int lastAvatarOwner = _currentAvatarOwner;

					if (_currentAvatarOwner != _leaders[i].UniqueId)
					{
						_currentAvatarOwner = _leaders[i].UniqueId;

						if (lastAvatarOwner != -1)
						{
							CreateEffect();
						}
					}
				}
				else
				{
					// The user is not first, so the entry one place higher, i - 1, is shown.
					AvatarButtons[_leaders[i - 1].AvatarId].gameObject.SetActive(true);

					NameText.text = _leaders[i - 1].Name;
					ScoreText.text = _leaders[i - 1].Points.ToString();

					int lastAvatarOwner = _currentAvatarOwner;

					if (_currentAvatarOwner != _leaders[i - 1].UniqueId)
					{
						_currentAvatarOwner = _leaders[i - 1].UniqueId;

						if (lastAvatarOwner != -1)
						{
							CreateEffect();
						}
					}
				}
				break;
			}
		}
	}

	private void CreateEffect()
	{
		GameObject effect = (GameObject)Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		effect.transform.SetParent(transform);
		effect.transform.localScale = new Vector3(1f, 1f, 1f);
		effect.transform.localPosition = new Vector3(0f, 0f, 0f);
		Destroy(effect, 4);
	}
	/// <summary>
	/// The negated comparison sorts from most to fewest points; List.Sort is not stable, so equal
	/// points may end up in any order.
	/// </summary>
	private static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
	{
		return o1.Points.CompareTo(o2.Points) * (-1);		
	}

	public void OnCaveLevel()
	{
		OnDestroy();
		gameObject.SetActive(false);
	}

	private void Start()
	{
		if (GameManager.Instance.Settings.LevelsInfo.ContainsKey(GameManager.Instance.Player.CurrentLevelNumber) &&
		    GameManager.Instance.Settings.LevelsInfo[GameManager.Instance.Player.CurrentLevelNumber].LevelType == LevelType.Cave) {
			OnCaveLevel();
		}

		_level = GameManager.Instance.Player.CurrentLevelNumber;
		_leaders = new List<LeaderboardData>();

		int index = 0;
		int playersAvatar = GameManager.Instance.Settings.User.AvatarId;
		for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
		{
			LeaderboardData data;
			data.Name = Localer.GetText("FakePlayer_" + i);
			data.UniqueId = index++;
			data.IsPlayer = false;
			data.Place = 0;
			int sc = GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2];
			// A fake score is a truncated percentage of the third star threshold: 80 percent of
			// 5000 gives 4000.
			data.Points = (int)(GameManager.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * sc / 100f);
			// A fake whose id matches the user's avatar id gets avatar 6 if that id is even, else
			// 5 or 7 by the parity of _currentUserId as it stands here; other fakes use their own
			// id.
			if (data.UniqueId == playersAvatar)
			{
				if (data.UniqueId % 2 == 0)
				{
					data.AvatarId = 6;
				}
				else
				{
					if (_currentUserId % 2 == 0)
					{
						data.AvatarId = 5;
					}
					else
					{
						data.AvatarId = 7;
					}
				}
			}
			else
			{
				data.AvatarId = data.UniqueId;
			}

			_leaders.Add(data);
		}

		string playerName = GameManager.Instance.Settings.User.Name;
		
		LeaderboardData playerData = default(LeaderboardData);
		foreach(KeyValuePair<string, UserData> pair in GameManager.Instance.Settings.Users)
		{
			playerData.Name = pair.Key;
			playerData.UniqueId = index;
			playerData.Points = 0;
			playerData.Place = 0;
			playerData.AvatarId = GameManager.Instance.Settings.Users[playerData.Name].AvatarId;

			string lvlKey = _level.ToString();
			if (pair.Value.MapPointsData.ContainsKey(lvlKey)) {
				playerData.Points = pair.Value.MapPointsData[lvlKey].MaxPoints;
			}

			// The current user is always listed, even with 0 points; other users only with points
			// above 0 on this level.
			if (playerData.Name == playerName)
			{
				_currentUserId = playerData.UniqueId;
				playerData.IsPlayer = true;

				_leaders.Add(playerData);
				index++;
			}
			else if (playerData.Points > 0)
			{
				playerData.IsPlayer = false;
				_leaders.Add(playerData);
				index++;
			}
		}

		_currentAvatarOwner = -1;
		_leaders.Sort(SortByPoints);
		UpdateAvatar();
	}

	/// <summary>
	/// Swaps the entry at playersPlace upward while the entry above has no more points, so ties go
	/// to it: with 500, 300 and the user raised to 350 at index 2, one swap leaves the user at
	/// index 1.
	/// </summary>
	private void MovePlayerUp(int playersPlace)
	{
		for (int i = playersPlace - 1; i >= 0; i--)
		{
			if (_leaders[i].Points <= _leaders[i+1].Points)
			{
				LeaderboardData t = _leaders[i];
				_leaders[i] = _leaders[i+1];
				_leaders[i+1] = t;
			}
			else
			{
				break;
			}
		}
	}

	public void AvatarButtonOnClick()
	{
		if (GameManager.Instance.Settings.User.LastLevelWinTrigger) {
			return;
		}

		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.LEADERBOARD;
		GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}
}
