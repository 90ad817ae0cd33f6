/*
 * Tracks which child spawn points hold an enemy and keeps a parallel list of spawned enemies,
 * looked up by enemy name or spawn id. SpawnEnemy instantiates the enemy prefab at a free point,
 * fills it from server data, and records it on both the point and the list. RemoveEnemy and
 * ResetAllEnemies undo both records. Update watches SAUser.booster_location and adds or clears
 * location markers on enemies not on the player's team. Start must run before any lookup, since it
 * fills spawnPoints.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Logging;

public class GameSpawnPoints : MonoBehaviour
{
	public GameSpawnPoint[] spawnPoints;
	public GameObject enemyPrefab;
	List<GameEnemy> gameEnemies = new List<GameEnemy> ();
	private Object arrow;
	private bool booster_on = false;

	public string lightProbeName = "LightProbes";
	
		void Start() {
		arrow = Resources.Load("Prefabs/Location");
		booster_on = false;
		spawnPoints = new GameSpawnPoint[transform.childCount];
		// This replaces the array allocated above with every active GameSpawnPoint on this object
		// and its descendants.
		spawnPoints = GetComponentsInChildren<GameSpawnPoint>();

		if (SniperArena.APP_DEBUGMODE) {
			Debug.Log("Spawn point count: OFF");
		}
		}

	public bool IsSpawnPointEngaged (int spawnid)
	{
		// An id of -1 is reported as engaged, so callers treat it as unusable.
		if (spawnid == -1)
						return true;
		if (GetPointViaId (spawnid).enemy == null)
			return false;
		return true;
	}

	public GameEnemy GetEnemyViaName(string nameEnemy) {
		foreach(GameEnemy e in gameEnemies) {
						if (e.nameEnemy == nameEnemy) {
								return e;
						}
				}
				return null;
		}

	public List<GameEnemy> GetEnemies() {
		return gameEnemies;
	}

	public void ResetAllEnemies() {
		// The extra Remove below keeps the loop finite when no point holds the enemy, because
		// RemoveEnemy then only logs a warning.
		while(gameEnemies.Count > 0) {
			GameEnemy first = gameEnemies[0];
			RemoveEnemy(first.nameEnemy);
			gameEnemies.Remove(first);
		}
	}

	/// <summary>
	/// Returns false for an unknown id or an occupied point. adddata must carry a double
	/// "camouflage" and an int "team".
	/// </summary>
	public bool SpawnEnemy(string enemyName, int spawnid, ISFSObject adddata) {
		GameSpawnPoint point = GetPointViaId (spawnid);
			if (point == null) {
				if (SniperArena.APP_DEBUGMODE) {
					Debug.LogWarning("Cant get GameSpawnPoint probably is detroied");
				}
				return false;
			}
				if (point.enemy == null) {
						GameObject enemy = (GameObject)Instantiate (enemyPrefab);

            enemy.transform.position = point.transform.position;
						enemy.transform.rotation = point.transform.rotation;
						EnemyAnimationControl anim = enemy.GetComponent<EnemyAnimationControl> ();
						anim.pose = point.pose;
						GameEnemy gameEnemy = enemy.GetComponent<GameEnemy> ();
						gameEnemy.nameEnemy = enemyName;
						gameEnemy.spawnPoint = spawnid;
						gameEnemy.health = 100;
			gameEnemy.camouflage = adddata.GetDouble ("camouflage");
			gameEnemy.team = adddata.GetInt ("team");
						point.enemy = gameEnemy;
						gameEnemies.Add (gameEnemy);
			if (booster_on) {
				// Team 0 always gets a marker, as does any team other than the local player's.
				if (gameEnemy.team == 0 || gameEnemy.team != SAUser.my_team) {
					GameObject loctex = (GameObject)Instantiate (arrow);
					gameEnemy.SetChild (loctex, GetPointViaId (gameEnemy.spawnPoint).pose);
				}
			}
						return true;
				} else {
						if (point.enemy.nameEnemy == enemyName) {
								Debug.LogWarning ("Spawn point engaged the same user");
						} else {
								Debug.LogWarning ("Spawn point engaged other user");
						}
						return false;
				}
		}

	public void RemoveEnemy(string nameEnemy) {
			// If no point holds that name, the null point throws, the warning is logged, and the
			// list is left unchanged.
			try {
				GameSpawnPoint gmEnem = GetPointViaEnemyName(nameEnemy);
				gameEnemies.Remove(gmEnem.enemy);
				gmEnem.Reset();
			} catch {
				Debug.LogWarning("Enemy not found. Cant remove from list");
			}
		}

	/// <summary>
	/// Empty points are skipped, and the first match wins.
	/// </summary>
	public GameSpawnPoint GetPointViaEnemyName(string nameEnemy) {
		foreach(GameSpawnPoint point in spawnPoints) {
						if (point.enemy == null)
								continue;
						if (point.enemy.nameEnemy == nameEnemy) {
								return point;
						}
				}
				return null;
		}

		public int GetFreePointsSize() {
		int res = 0;
		foreach(GameSpawnPoint point in spawnPoints) {
			if (point.enemy == null) {
				res++;
			}
		}
		return res;
	}

	public GameSpawnPoint GetPointViaId(int spawnid) {
		foreach(GameSpawnPoint point in spawnPoints) {
			if (point.id == spawnid) {
				return point;
			}
		}

		return null;
	}

	/// <summary>
	/// Each handler runs once per change of booster_location between zero and nonzero, not every
	/// frame.
	/// </summary>
	void Update() {
		if (booster_on == false) {
			if (SAUser.booster_location != 0) {
				OnBoosterOn();
			}
		}
		if (booster_on) {
			if (SAUser.booster_location == 0) {
				OnBoosterOff();
			}
		}
	}

	public void OnBoosterOn() {

		foreach (GameEnemy point in gameEnemies) {

			// Enemies with health at or below zero get no marker.
			if (point.health > 0) {
				if (point.team == 0 || point.team != SAUser.my_team) {
					GameObject loctex = (GameObject)Instantiate (arrow);
					point.SetChild (loctex, GetPointViaId (point.spawnPoint).pose);
				}
			}
		}
		booster_on = true;
	}

	public void OnBoosterOff() {
		// Markers are cleared on all enemies, whatever their team.
		foreach (GameEnemy point in gameEnemies) {
			point.ClearChild();
		}
		booster_on = false;
	}

	void OnDestroy() {
	}
}
