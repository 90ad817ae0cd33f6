/*
 * Reward for one place in one rating league, read from a server SFS object.
 */
using Sfs2X.Entities.Data;

public class RatingReward
{
	public int league;
	public int place;
	public int reward;

	public RatingReward(ISFSObject o)
	{
		league = o.GetInt("league");
		place = o.GetInt("place");
		reward = o.GetInt("reward");
	}
}
