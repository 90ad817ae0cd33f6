/*
 * Serializable record of a map bonus type, a count and a reward amount; the constructor sets them
 * once and the getters read them, while Unity serializes the private fields.
 */
using System;
using UnityEngine;

[Serializable]
public class BonusData
{
	[SerializeField]
	private MapBonus.MapBonusType m_Type;

	[SerializeField]
	private int m_Count;

	[SerializeField]
	private float m_RewardAmount;

	public BonusData(MapBonus.MapBonusType type, int count, float rewardAmount)
	{
		m_Type = type;
		m_Count = count;
		m_RewardAmount = rewardAmount;
	}

	public MapBonus.MapBonusType BonusType
	{
		get { return m_Type; }
		private set { m_Type = value; }
	}

	public int Count
	{
		get { return m_Count; }
	}

	public float RewardAmount
	{
		get { return m_RewardAmount; }
	}
}
