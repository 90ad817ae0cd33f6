/*
 * Parses a server array into the static Series table, one entry per element with type, rank
 * points, experience, dollars and crystals. Each call replaces the whole table.
 */
using Sfs2X.Entities.Data;

public class Series
{
	public int type;
	public int rankpoints;
	public int experience;
	public int dollars;
	public int crystals;

	public static Series[] series = new Series[0];

	public static void SetupSeries(ISFSArray srs)
	{
		int size = srs.Size();
		// An empty array leaves a zero-length table.
		series = new Series[size];
		for (int i = 0; i < size; i++)
		{
			ISFSObject o = srs.GetSFSObject(i);
			series[i] = new Series();
			series[i].type = o.GetInt("type");
			series[i].rankpoints = o.GetInt("rankpoints");
			series[i].experience = o.GetInt("experience");
			series[i].dollars = o.GetInt("dollars");
			series[i].crystals = o.GetInt("crystals");
		}
	}
}
