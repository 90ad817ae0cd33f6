/*
 * Fills in and shows a reward popup. The text setters size each label to its string before
 * committing it. Both SetBonusValue overloads and SetBoosterValue first hide the reward groups,
 * then show only the group that matches the reward and write the number into its labels. SetShowed
 * picks its sound from whichever group is active, so a value setter has to run before the dialog
 * is shown.
 */
using UnityEngine;

public class BonusDialog : DialogBasic
{
	public GameObject dollars;
	public tk2dTextMesh dollarsValue;

	public GameObject crystals;
	public tk2dTextMesh crystalsValue;

	public GameObject rankPoints;
	public tk2dTextMesh rankPointsValue;

	public GameObject experience;
	public tk2dTextMesh experienceValue;
	
	public GameObject Boosters;
	public tk2dTextMesh BoosterBullet;
	public tk2dTextMesh BoosterHealth;
	public tk2dTextMesh BoosterLocation;

	public tk2dTextMesh header;
	public tk2dTextMesh subheader;

	public tk2dUIItem getButton;
	public tk2dTextMesh getButtonLabel;

	public tk2dUIItem facebookButton;
	public tk2dTextMesh facebookButtonLabel;

	public void SetHeader(string text)
	{
		// maxChars is set to the string's own length so the mesh has room for every character;
		// Commit then rebuilds the mesh with the new text.
		header.maxChars = text.Length;
		header.text = text;
		header.Commit();
	}

	public void SetSubHeader(string text)
	{
		subheader.maxChars = text.Length;
		subheader.text = text;
		subheader.Commit();
	}

	public void SetGetButtonText(string text)
	{
		getButtonLabel.maxChars = text.Length;
		getButtonLabel.text = text;
		getButtonLabel.Commit();
	}

	public void SetFacebookButtonText(string text)
	{
		facebookButtonLabel.maxChars = text.Length;
		facebookButtonLabel.text = text;
		facebookButtonLabel.Commit();
	}

	public enum BonusValueType
	{
		Dollars,
		Crystals,
		Rankpoints,
		Experience,
	}

	/// <summary>
	/// Only Crystals and Dollars make a group visible; any other money type leaves every group
	/// hidden. rankPoints may be unassigned, hence the null check.
	/// </summary>
	public void SetBonusValue(Money.MoneyTypes type, int value)
	{
		dollars.SetActive(false);
		crystals.SetActive(false);
		if(rankPoints != null)
		{
			rankPoints.SetActive(false);
		}
		experience.SetActive(false);
		Boosters.SetActive(false);

		if (type == Money.MoneyTypes.Crystals)
		{
			crystals.SetActive(true);
		}
		if(type == Money.MoneyTypes.Dollars)
		{
			dollars.SetActive(true);
		}

		// Both labels get the same formatted number, even though only one of them is visible.
		dollarsValue.text = crystalsValue.text = value.ToString("n", Util.GetNumberFormat());

		dollarsValue.Commit();
		crystalsValue.Commit();
	}
	
	
	/// <summary>
	/// b1, b2 and b3 are the health, bullet and location counts, and each icon shows only when its
	/// count is above zero.
	/// </summary>
	public void SetBoosterValue(int b1, int b2, int b3)
	{
		dollars.SetActive(false);
		crystals.SetActive(false);
		if(rankPoints != null)
		{
			rankPoints.SetActive(false);
		}
		experience.SetActive(false);
		Boosters.SetActive(true);
		BoosterHealth.gameObject.SetActive(b1 > 0);
		BoosterBullet.gameObject.SetActive(b2 > 0);
		BoosterLocation.gameObject.SetActive(b3 > 0);
		
		
		// With all three shown, the icons keep their current positions. Two icons go to x 90 and
		// 320 and a single icon is centred at 205. For (2,0,1), health moves to 90 and location to
		// 320.
		if(b1 > 0 && b2 > 0 && b3 > 0)
		{
		}
		else if(b1 > 0 && b2 > 0)
		{
			BoosterHealth.transform.localPosition = new Vector3(90f, 5f, -3f);
			BoosterBullet.transform.localPosition = new Vector3(320f, 5f, -3f);
		}
		else if(b2 > 0 && b3 > 0)
		{
			BoosterBullet.transform.localPosition = new Vector3(90f, 5f, -3f);
			BoosterLocation.transform.localPosition = new Vector3(320f, 5f, -3f);
		}
		else if(b1 > 0 && b3 > 0)
		{
			BoosterHealth.transform.localPosition = new Vector3(90f, 5f, -3f);
			BoosterLocation.transform.localPosition = new Vector3(320f, 5f, -3f);
		}
		else if( b1 > 0 )
		{
			BoosterHealth.transform.localPosition = new Vector3(205f, 5f, -3f);
		}
		else if(b2 > 0)
		{
			BoosterBullet.transform.localPosition = new Vector3(205f, 5f, -3f);
		}
		else if(b3 > 0)
		{
			BoosterLocation.transform.localPosition = new Vector3(205f, 5f, -3f);
		}
		
		
		BoosterHealth.text = b1.ToString();
		BoosterBullet.text = b2.ToString();
		BoosterLocation.text = b3.ToString();
		
		BoosterHealth.Commit();
		BoosterBullet.Commit();
		BoosterLocation.Commit();
	}

	/// <summary>
	/// Unlike the Money overload, this one never touches Boosters, so the booster group keeps
	/// whatever state it had.
	/// </summary>
	public void SetBonusValue(BonusValueType type, int value)
	{
		dollars.SetActive(false);
		crystals.SetActive(false);
		if(rankPoints != null)
		{
			rankPoints.SetActive(false);
		}
		experience.SetActive(false);

		if (type == BonusValueType.Crystals)
		{
			crystals.SetActive(true);
		}
		if (type == BonusValueType.Dollars)
		{
			dollars.SetActive(true);
		}
		
		if (type == BonusValueType.Rankpoints)
		{
			rankPoints.SetActive(true);
		}
		if (type == BonusValueType.Experience)
		{
			experience.SetActive(true);
		}

		dollarsValue.text = crystalsValue.text = rankPointsValue.text = experienceValue.text = value.ToString("n", Util.GetNumberFormat());

		dollarsValue.Commit();
		crystalsValue.Commit();
		rankPointsValue.Commit();
		experienceValue.Commit();
	}
	
	/// <summary>
	/// Makes the reward sound play only on the first SetShowed call for this instance.
	/// </summary>
	private bool setShowed;
	
	public override void SetShowed()
	{
		base.SetShowed();

		if(!setShowed)
		{
	
			if(dollars.activeSelf)
			{
				Sounds.gameMenu.PlaySound("get_level");
			}
			if(crystals.activeSelf)
			{
				Sounds.gameMenu.PlaySound("get_new_rank");
			}
			
			setShowed = true;
		}

	}
}
