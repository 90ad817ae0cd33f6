/*
 * Daily quest read from a server SFS object. The constructor never reads progress, so it starts at
 * 0 until other code sets it.
 */
using Sfs2X.Entities.Data;

public class DailyQuest
{
	public int id;
	public string name;
	public string map;
	public int difficulty;
	public int type;
	public int amount;
	public int progress;
	public string reward_type;
	public int reward_amount;

	public DailyQuest(ISFSObject o)
	{
		id = o.GetInt("id");
		name = o.GetUtfString("name");
		map = o.GetUtfString("map");
		difficulty = o.GetInt("difficulty");
		type = o.GetInt("type");
		amount = o.GetInt("amount");
		reward_type = o.GetUtfString("reward_type");
		reward_amount = o.GetInt("reward_amount");
	}

	public bool IsCompleted()
	{
		// An amount of 0 or less counts as completed at once.
		return progress >= amount;
	}
}
