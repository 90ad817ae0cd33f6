/*
 * Holds the dollar and crystal balances, each stored as a random number of parts whose sum is the
 * balance, and raises a change event on every set. Pay checks the balance before deducting and
 * plays a sound on success.
 */
using UnityEngine;

public static class Money 
{
	public delegate void OnDollarsChangeDeligate();
	public delegate void OnCryChangeDeligate();
	public static OnDollarsChangeDeligate OnDollarsChange;
	public static OnCryChangeDeligate OnCryChange;
	private static int [] _dollarsArr = new int[3];
	private static int [] _cryArr = new int[3];
	/// <summary>
	/// Pay handles only Dollars and Crystals; the other types return false.
	/// </summary>
	public enum MoneyTypes {  Dollars, Crystals, Experience,  Rankpoints, Boosters  };
	

	public static int Dollars
	{
		get
		{
			int dollars = 0;
			foreach (int i in _dollarsArr)
				dollars += i;
			return dollars;
		}
		set
		{
			if (value < 0)
			{
				value = 0;
			}
			// Each set spreads the value over 2 to 9 new slots, after negative values have been
			// clamped to 0.
			_dollarsArr = new int[Random.Range(2, 10)];
			int temporaryDollars = value;
			int tmpval = 0;
			for (int i = 0; i < _dollarsArr.Length; i++)
			{
				// Each slot takes a random share below what is left; Unity's integer Random.Range
				// excludes its upper bound and returns 0 when both bounds are 0.
				tmpval = Random.Range(0, temporaryDollars);
				if ((temporaryDollars - tmpval) >= 0)
				{
					_dollarsArr[i] = tmpval;
					temporaryDollars -= tmpval;
				}
				else
				{
					_dollarsArr[i] = 0;
				}
			}
			if (temporaryDollars > 0)
			{
				tmpval = 0;
				foreach (int i in _dollarsArr)
					tmpval += i;
				// Any remainder goes to the last slot. Example: a value of 10 in 3 slots taking 4,
				// 5 and 0 leaves 1, which is added to the last slot, giving 4 + 5 + 1 = 10.
				_dollarsArr[(_dollarsArr.Length-1)] += value - tmpval;
			}
			if ((value >= 0) && (OnDollarsChange != null))
			{
				OnDollarsChange();
			}
		}
	}

	public static int Cry
	{
		get
		{
			int crystals = 0;
			foreach (int i in _cryArr)
				crystals += i;
			return crystals;
		}
		set
		{
			if (value < 0)
			{
				value = 0;
			}
			// Same splitting as Dollars, applied to crystals.
			_cryArr = new int[Random.Range(2, 10)];
			int temporaryCrystals = value;
			int tmpval = 0;
			for (int i = 0; i < _cryArr.Length; i++)
			{
				tmpval = Random.Range(0, temporaryCrystals);
				if ((temporaryCrystals - tmpval) >= 0)
				{
					_cryArr[i] = tmpval;
					temporaryCrystals -= tmpval;
				}
				else
				{
					_cryArr[i] = 0;
				}
			}
			if (temporaryCrystals > 0)
			{
				tmpval = 0;
				foreach (int i in _cryArr)
					tmpval += i;
				_cryArr[(_cryArr.Length-1)] += value - tmpval;
			}
			if ((value >= 0) && (OnCryChange != null))
			{
				OnCryChange();
			}
		}
	} 

	public static bool Pay (int value, MoneyTypes type)
	{
		if (type == MoneyTypes.Dollars)
		{
			if (Dollars - value >= 0)
			{
				// The compound assignment reads the summed balance and sets it back, which
				// re-splits it and fires the change event.
				Dollars -= value;
				Sounds.menu.PlaySound("waste_money");
				return true;
			}else return false;
		}
		if (type == MoneyTypes.Crystals)
		{
			if (Cry - value >= 0)
			{
				Cry -= value;
				Sounds.gameMenu.PlaySound("waste_gems");
				return true;
			}else return false;
		}
		return false;
	}
}
