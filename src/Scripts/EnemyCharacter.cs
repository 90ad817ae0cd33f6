/*
 * One static, process-wide set of three enemy prefabs, all null until assigned.
 */
using UnityEngine;

public static class EnemyCharacter
{
	public class BundleOptions
	{
		public GameObject standPrefab;
		public GameObject sitPrefab;
		public GameObject lyingPrefab;
	}

	public static BundleOptions enemy = new BundleOptions();
}
