/*
 * Holds four shared static BundleOptions slots, each pairing a map prefab with a version number
 * that defaults to 2.
 */
using UnityEngine;

public static class GameEnvironment
{
	public class BundleOptions
	{
		public GameObject mapPrefab;
		public int version = 2;
	}
	
	public static BundleOptions environmentGame = new BundleOptions();
	public static BundleOptions environmentGame2 = new BundleOptions();
	public static BundleOptions environmentGame3 = new BundleOptions();
	public static BundleOptions environmentGame5 = new BundleOptions();
}
