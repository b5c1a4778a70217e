/*
 * Serializable record of one daily reward: day, reward kind, power-up, amount and Collected value;
 * ToString prints every field.
 */
using UnityEngine;

[System.Serializable]
public class DailyReward
{
	public int DayNum;
	
	public GameData.DailyRewardType RewardType;
	public GameData.PowerUpType PowerUpType;
	public int Amount;
	
	public int Collected;
	
	public override string ToString()
	{
		return string.Format("DayNum={0}, RewardType={1}, PowerUpType={2}, Amount={3}, Collected={4}", DayNum, RewardType, PowerUpType, Amount, Collected);
	}
}
