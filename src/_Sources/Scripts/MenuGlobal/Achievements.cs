/*
 * Holds the user's achievement progress, one AchievementStages per achievement id. Setup groups
 * the login reply's stages by id into a static table ordered by stage number, then builds the
 * user's instance from the progress array. The constructor reads that table, so Setup must fill it
 * first. A reward reply credits the current stage, advances it and re-sorts.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

public class Achievements
{
	// stage lists of every achievement, by achievement id (from the login data)
	private static Dictionary<int, List<Achievement>> stages = new Dictionary<int, List<Achievement>>();

	public Dictionary<int, AchievementStages> achievements = new Dictionary<int, AchievementStages>();
	public List<AchievementStages> sorted_achievements = new List<AchievementStages>();

	public Achievements(ISFSArray progress)
	{
		foreach (KeyValuePair<int, List<Achievement>> s in stages)
		{
			AchievementStages a = new AchievementStages();
			a.achievements = s.Value.ToArray();
			a.current_stage = 1;
			// A list is created only when a stage is added to it, so index 0 exists and holds the
			// lowest stage.
			a.base_sort_pos = a.achievements[0].sort_pos;
			achievements.Add(s.Key, a);
		}

		if (progress != null)
		{
			foreach (ISFSObject p in progress)
			{
				AchievementStages a;
				if (achievements.TryGetValue(p.GetInt("id"), out a))
				{
					// The stage is kept within 1 and the stage count, so a saved 5 with 3 stages
					// becomes 3. Ids that are absent from the table are ignored.
					a.current_stage = Mathf.Clamp(p.GetInt("stage"), 1, a.achievements.Length);
					a.rewarded_stage = p.GetInt("rewarded_stage");
					a.progress = p.GetInt("progress");
				}
			}
		}
		SortAchievements();
	}

	public static void Setup(ISFSObject responseData)
	{
		stages.Clear();
		foreach (ISFSObject o in responseData.GetSFSArray("achievements"))
		{
			Achievement a = new Achievement(o);
			if (!stages.ContainsKey(a.id))
				stages.Add(a.id, new List<Achievement>());
			stages[a.id].Add(a);
		}
		foreach (List<Achievement> l in stages.Values)
			l.Sort((x, y) => x.stage.CompareTo(y.stage));

		SAUser.achievements = new Achievements(responseData.GetSFSArray("achievementprogress"));
	}

	public static void OnAchievementReward(ISFSObject response)
	{
		AchievementStages a;
		if (SAUser.achievements == null || !SAUser.achievements.achievements.TryGetValue(response.GetInt("id"), out a))
			return;

		// An unknown reward type credits nothing, but the stage is still marked rewarded.
		switch (a.Current.reward_type)
		{
			case "DOLLARS":
				Money.Dollars += a.Current.reward_value;
				break;
			case "CRYSTALS":
				Money.Cry += a.Current.reward_value;
				break;
			case "RANKPOINTS":
				Rankpoints.Value += a.Current.reward_value;
				break;
			case "EXPERIENCE":
				Experience.Value += a.Current.reward_value;
				break;
		}

		a.rewarded_stage = a.current_stage;
		// At the last stage current_stage stays put, so rewarded_stage reaching the stage count
		// marks the achievement finished.
		if (a.current_stage < a.achievements.Length)
			a.current_stage++;
		SAUser.achievements.SortAchievements();
	}

	static bool IsRewardReady(AchievementStages a)
	{
		return a.progress >= a.Current.amount && a.rewarded_stage < a.current_stage;
	}

	public int GetTotalNumberOfStages()
	{
		int total = 0;
		foreach (AchievementStages a in achievements.Values)
			total += a.achievements.Length;
		return total;
	}

	public int GetCompletedStages()
	{
		int completed = 0;
		foreach (AchievementStages a in achievements.Values)
			completed += a.current_stage - 1 + (a.progress >= a.Current.amount ? 1 : 0);
		return completed;
	}

	public void ReportSingleAchievement(int id)
	{
		AchievementStages a;
		if (achievements.TryGetValue(id, out a) && a.progress >= a.Current.amount)
			GameKitPlugin.ReportAchievements(a.Current.name_gc);
	}

	// waiting rewards first, then by position, finished achievements last
	public void SortAchievements()
	{
		foreach (AchievementStages a in achievements.Values)
		{
			a.sort_pos = a.base_sort_pos;
			if (IsRewardReady(a))
				a.sort_pos -= 100000;
			else if (a.rewarded_stage >= a.achievements.Length)
				a.sort_pos += 100000;
		}
		sorted_achievements = new List<AchievementStages>(achievements.Values);
		sorted_achievements.Sort((x, y) => x.sort_pos.CompareTo(y.sort_pos));
	}
}
