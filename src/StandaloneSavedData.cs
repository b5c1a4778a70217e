using System;
using System.Collections.Generic;

/// <summary>
/// What the save file holds: every user, the levels' info, the current user's name and the user
/// selection's scroll position.
/// </summary>
[Serializable]
public class StandaloneSavedData
{
	public int SettingsVersion;
	public Dictionary<string, UserData> Users;
	public Dictionary<int, MatchLevelInfo> LevelsInfo;
	public string CurrentUser;
	public float UserSelectionNormX;
	public float UserSelectionNormY;
}
