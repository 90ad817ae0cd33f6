/// <summary>
/// Plain data for a country flag. Nothing in this class fills its fields.
/// </summary>
public class Flag
{
	public int id;
	public string name;
	public string country_code;
	public int shop;
	public int region;
}
