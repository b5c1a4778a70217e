using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the data of one level session as key/value pairs for the statistics server.
/// </summary>
public class ServerStatistic
{
	private readonly Dictionary<string, string> _sessionData = new Dictionary<string, string>();

	public void StartLevelSession()
	{
		_sessionData.Clear();
	}

	public void SetSessionData(string key, string value)
	{
		_sessionData[key] = value;
	}

	/// <summary>
	/// No statistics server is set yet, so the send fails.
	/// </summary>
	public void PostSessionToServer()
	{
		Debug.Log("ServerStatistic: no statistics server set; " + _sessionData.Count + " values not sent");
		Singleton<GameManager>.Instance.EventManager.CallOnStatisticSendFail(new EventData("OnStatisticSendFail"));
	}
}
