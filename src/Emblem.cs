/*
 * Emblem read from a server SFS object, holding its id, its name and the level it requires.
 */
using Sfs2X.Entities.Data;

public class Emblem
{
	public int id;
	public string name;
	public int req_level;

	public Emblem(ISFSObject o)
	{
		id = o.GetInt("id");
		name = o.GetUtfString("name");
		req_level = o.GetInt("req_level");
	}
}
