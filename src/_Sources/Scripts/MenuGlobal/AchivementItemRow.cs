/*
 * Fills one achievement row from its current stage. Every UI field is optional and skipped when
 * unset, and the get button shows only for a ready reward on the user's own profile.
 */
using UnityEngine;

public class AchivementItemRow : MonoBehaviour
{
	public tk2dTextMesh achivName;
	public tk2dSprite icon;
	public tk2dTextMesh progressText;
	public tk2dUIProgressBar progressBar;
	public tk2dTextMesh rewardText;
	public tk2dUIItem getButton;
	public GameObject separator;

	private AchievementStages stage;

	public void Init(AchievementStages stage)
	{
		this.stage = stage;
		Achievement current = stage.Current;

		if (icon != null)
			icon.SetSprite(stage.IconName);
		if (progressText != null)
		{
			// Progress is capped at the amount, so 12 of 10 reads 10/10.
			progressText.text = (stage.progress < current.amount ? stage.progress : current.amount) + "/" + current.amount;
			progressText.Commit();
		}
		if (progressBar != null)
			progressBar.Value = current.amount > 0 ? Mathf.Clamp((float)stage.progress / current.amount, 0f, 1f) : 1f;
		if (rewardText != null)
		{
			rewardText.text = current.reward_value.ToString();
			rewardText.Commit();
		}
		if (getButton != null)
		{
			bool ready = stage.progress >= current.amount && stage.rewarded_stage < stage.current_stage;
			getButton.gameObject.SetActive(ready && MenuAchivements.id == SAUser.USER_DB_ID);
			// Removing the handler first keeps a repeated Init from subscribing twice.
			getButton.OnClick -= OnGetClick;
			getButton.OnClick += OnGetClick;
		}
	}

	void OnGetClick()
	{
		getButton.gameObject.SetActive(false);
		SocketServerLink.Instance.GetAchievementReward(stage.Current.id);
	}

	public void RemoveSeparator()
	{
		if (separator != null)
			Destroy(separator);
	}
}
