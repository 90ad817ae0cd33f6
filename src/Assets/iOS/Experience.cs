/*
 * Keeps the player's experience and the level thresholds sent by the server, where each entry's
 * "experience" value is where a level starts.
 */
using Sfs2X.Entities.Data;

public static class Experience
{
	public static int Value;
	public static int[] levels = new int[0];

	public static void SetupLevels(ISFSArray lvls)
	{
		int size = lvls.Size();
		levels = new int[size];
		for (int i = 0; i < size; i++)
			levels[i] = lvls.GetSFSObject(i).GetInt("experience");
	}

	// levels[i] is the experience that level i + 1 starts at
	public static int GetLevel(int experience)
	{
		// The scan stops before index 0, so anything below levels[1] is level 1. With thresholds
		// {0,100,250}, 180 experience gives level 2.
		for (int i = levels.Length - 1; i > 0; i--)
		{
			if (experience >= levels[i])
				return i + 1;
		}
		return 1;
	}
}
