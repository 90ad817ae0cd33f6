/*
 * Reads an avatar's id, name and required level from a SmartFox object.
 */
using Sfs2X.Entities.Data;

public class Avatar
{
	public int id;
	public string name;
	public int req_level;

	public Avatar(ISFSObject o)
	{
		id = o.GetInt("id");
		name = o.GetUtfString("name");
		req_level = o.GetInt("req_level");
	}
}
