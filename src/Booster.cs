/*
 * Booster read from a server SFS object. The integer type is cast straight to Types: 0 is health,
 * 1 is bullet and 2 is location.
 */
using Sfs2X.Entities.Data;

public class Booster
{
	public enum Types { health, bullet, location }

	public int id;
	public Types type;
	public int amount;

	public Booster(ISFSObject o)
	{
		id = o.GetInt("id");
		type = (Types)o.GetInt("type");
		amount = o.GetInt("amount");
	}
}
