using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// Collects the data of one level session as key/value pairs and posts them, as a form, to the
/// statistics server at the address the environment variable STATISTICS_SERVER gives.
/// </summary>
public class ServerStatistic
{
	public const string SERVER_SETTING = "STATISTICS_SERVER";

	private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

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
	/// Waits for the server's answer, so the outcome event is raised on the calling thread.
	/// </summary>
	public void PostSessionToServer()
	{
		string server = Environment.GetEnvironmentVariable(SERVER_SETTING);
		bool sent = false;
		if (string.IsNullOrEmpty(server))
		{
			Debug.Log("ServerStatistic: no statistics server set in " + SERVER_SETTING);
		}
		else
		{
			try
			{
				using (HttpResponseMessage answer = Client.PostAsync(server, new FormUrlEncodedContent(_sessionData)).GetAwaiter().GetResult())
				{
					sent = answer.IsSuccessStatusCode;
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException)
			{
				Debug.Log("ServerStatistic: " + e.Message);
			}
		}
		if (sent)
		{
			Singleton<GameManager>.Instance.EventManager.CallOnStatisticSendOk(new EventData("OnStatisticSendOk"));
		}
		else
		{
			Singleton<GameManager>.Instance.EventManager.CallOnStatisticSendFail(new EventData("OnStatisticSendFail"));
		}
	}
}
