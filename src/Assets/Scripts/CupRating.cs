/*
 * Reads one rating entry from a server object: the flag id, the cups int array and rankpoints as a
 * long.
 */
using Sfs2X.Entities.Data;

public class CupRating
{
	public int flag_id;
	public int[] cups;
	public long rankpoints;

	public CupRating(ISFSObject o)
	{
		flag_id = o.GetInt("flag_id");
		cups = o.GetIntArray("cups");
		rankpoints = o.GetLong("rankpoints");
	}
}
