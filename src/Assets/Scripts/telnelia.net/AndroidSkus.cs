/*
 * Holds the store SKUs the server sends. SetupSkus replaces the whole list from an SFS array, and
 * a null array leaves it empty. GetSkuViaName scans the list and returns the first exact match, or
 * null if none matches.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public static class AndroidSkus
{
	public class Sku
	{
		public string SKU;
		public int reward;

		public Sku(ISFSObject o)
		{
			SKU = o.GetUtfString("sku");
			reward = o.GetInt("reward");
		}
	}

	public static List<Sku> skus = new List<Sku>();

	public static void SetupSkus(ISFSArray list)
	{
		skus.Clear();
		if (list == null)
			return;
		foreach (ISFSObject o in list)
			skus.Add(new Sku(o));
	}

	public static Sku GetSkuViaName(string name)
	{
		foreach (Sku s in skus)
		{
			if (s.SKU == name)
				return s;
		}
		return null;
	}
}
