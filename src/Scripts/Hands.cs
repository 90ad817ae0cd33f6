/*
 * Single shared holder for the hands model.
 */
using UnityEngine;

public static class Hands
{
	public class BundleOptions
	{
		public GameObject model;
	}

	public static BundleOptions hands = new BundleOptions();
}
