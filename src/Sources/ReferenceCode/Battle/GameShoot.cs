/*
 * Runs a sniper rifle's fire cycle. Mobile buttons, the mouse GUI button and keys call Shoot, Zoom
 * and Reload, which set shootState and start WaitForShootState to move to the next state once the
 * animation time has passed. Shoot spawns a bullet that MoveBullet aims by a raycast from the
 * screen centre, reports through OnFire, flies over distance/bulletSpeed seconds and then reports
 * through OnCheckHit and the static OnTargetHit. bulletCount is shared by shooting, reloading and
 * the on-screen counter, and Update starts Reload once it reaches zero while idle. Start caches
 * scopeControl, which every other method uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GameScopeControl))]
public class GameShoot : MonoBehaviour
{
	#region enums
	/// <summary>
	/// Only idle accepts Shoot, and Zoom acts only from idle or shooting; WaitForShootState picks
	/// its action from the state at the moment its wait ends.
	/// </summary>
	public enum ShootStates {
		idle,
		shooting,
		reloading,
		zooming
	};

	public enum ShootSpace {
		FreeShoot,
		EnemySniper,
		Bonus
	}
	#endregion

	#region delegates
	public delegate void OnFireDgt(string enemyName, string enemyPart);
	public delegate void OnHitDgt(string enemyName, double movingTime);
	public delegate void OnReloadDgt();
	#endregion
	
	#region variables
	GameScopeControl scopeControl;

	List<GameObject> bullets = new List<GameObject>();
	
	public OnFireDgt OnFire;
	public OnHitDgt OnCheckHit;
	public OnReloadDgt OnReloadStart;
	public OnReloadDgt OnReloadEnd;

	/// <summary>
	/// Static, so one handler list is shared by every instance until OnDestroy clears it.
	/// </summary>
	private static Action<GameObject> OnTargetHitHandler;
	public static event Action<GameObject> OnTargetHit {
		add 			{ OnTargetHitHandler += value; }
		remove 			{ OnTargetHitHandler -= value; }
	}

	public Game game;
	public GameStatisticBattle battleStatistic;

	public ShootStates shootState;
	public WeaponAnimationControl weaponAnimation;
	public GameScopeControl.ShootEffect shootEffect;
	
	[Range(0, 50)]
	public float spreadOnFree;

	public GameObject bulletPrefab;
	public Transform bulletSpawn;
	public float bulletSpeed;
	public double damage;
	/// <summary>
	/// Magazine size: bulletCount is set back to this at Start, in ResetBulletsCount and when a
	/// reload finishes.
	/// </summary>
	public int bulletCage = 5;
	
	int bulletCount;
	public tk2dTextMesh bulletCountMesh;

	public float fireSpeed;
	public float reloadSpeed;
	public float zoomInSpeed;

	/// <summary>
	/// Read after a shot to re-enter the scope; any manual zoom clears it, and so does the end of
	/// each shot cycle.
	/// </summary>
	bool autoScope;
	#endregion

	#region static dictonaries
	static Dictionary<string, int> iq;
	#endregion

	#region reset bullets count
	/// <summary>
	/// Refills the magazine without changing shootState, keeping the animation's ammo count and the
	/// counter text in step.
	/// </summary>
	public void ResetBulletsCount() {
		bulletCount = bulletCage;
		weaponAnimation.ammoCount = bulletCount;
		StartCoroutine(weaponAnimation.RiflePrepear(0));
		UpdateBulletsMesh();
	}
	#endregion

	#region scope switch
	/// <summary>
	/// Shoot shows the next-shot indicator only while scoped, so leaving the scope hides it.
	/// </summary>
	void OnScopeSwitch(bool isOn) {
		if (!isOn)
			scopeControl.scope.OffNextShootIndicator();
	}
	#endregion

	#region start, shoot, zoom
	void Start() {
		scopeControl = GetComponent<GameScopeControl>();
		scopeControl.OnScopeSwitch += OnScopeSwitch;
		// Only mobile input uses the on-screen shoot button; mouse input shoots through the GUI
		// button hooked below.
		if (SniperArena.inputType == SniperArena.InputType.mobile)
			scopeControl.actionButtons.shootButton.OnDown += Shoot;
		bulletCount = bulletCage;
		UpdateBulletsMesh();
		
		scopeControl.actionButtons.scopeButton.OnDown += Zoom;
		// Both handlers sit on the scope button, so a button press zooms and also cancels
		// autoScope.
		scopeControl.actionButtons.scopeButton.OnDown += ButtonZoom;

		if (SniperArena.inputType == SniperArena.InputType.mouse) {
			scopeControl.scope.gameLooking.GameLookingGUIButton.OnDown += OnMouseShoot;
        }
	}

	void OnMouseShoot() {
		if (!SAUser.IsTutorial() || (SAUser.IsTutorial() && SAUser.GetTutorialStage() >= 110))
			Shoot();
    }

	void Update() {
		if (SniperArena.inputType == SniperArena.InputType.mouse) {
			// Scope input is ignored while tk2d input is disabled, but the Control-key shot below
			// is not gated by this.
			if (tk2dUIManager.Instance.InputEnabled) {
				if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt)) {
					if (!SAUser.IsTutorial() || (SAUser.IsTutorial() && SAUser.GetTutorialStage() >= 108)) {
						Zoom();
						autoScope = false;
					}
				}
			}
			if ((Input.GetKeyDown(KeyCode.LeftControl)) || Input.GetKeyDown(KeyCode.RightControl)) {
				if (!SAUser.IsTutorial() || (SAUser.IsTutorial() && SAUser.GetTutorialStage() >= 110))
					Shoot();
			}
		}
		// Reload switches the state to reloading, so this fires once per empty magazine, and only
		// after the game has started.
		if (shootState == ShootStates.idle && bulletCount <= 0 && game.isStarted)
			Reload();

		// Auto-fires on a locked target; the idle check plus the fireSpeed wait in Shoot limit the
		// rate.
		if (shootState == ShootStates.idle && SAUser.tpar_switch && game.enemyFinder.is_target_locked && Weapons.GetActiveWeapon().type == 13 /* hack for anchor. it know about target */) {
			Shoot();
		}
	}

	void ButtonZoom() {
		autoScope = false;
	}

	void Zoom() {
		// The cursor is unlocked before the early return, so an open statistics screen still frees
		// it.
		Screen.lockCursor = false;

		if (battleStatistic.statisticMeshes.activeSelf)
			return;
		
		// Out of scope and idle, this zooms in over two timers: with zoomInSpeed 1 the scope opens
		// at 0.65 s and WaitForZoom returns to idle at 1.0 s. When scoped, it leaves the scope at
		// once without changing state, and when shooting out of scope it does nothing.
		if (shootState == ShootStates.idle || shootState == ShootStates.shooting) {
			if (!scopeControl.InScope()) {
				if (shootState != ShootStates.shooting) {
					shootState = ShootStates.zooming;
					weaponAnimation.ZoomIn(zoomInSpeed);
					scopeControl.scope.freeScope.SetActive(false);
					StartCoroutine("WaitForShootState", zoomInSpeed - zoomInSpeed*0.35f);
					Screen.lockCursor = true;
				}
			} else {
				scopeControl.OnScopeButtonDown();
				scopeControl.scope.freeScope.SetActive(true);
			}
		}
	}

	void Shoot() {
		// With no ammo or a non-idle state nothing fires, but the counter text is still refreshed
		// below.
		if (bulletCount > 0 && shootState == ShootStates.idle) {
			shootState = ShootStates.shooting;
			weaponAnimation.Shoot(fireSpeed);
			bulletCount--;
			weaponAnimation.ammoCount = bulletCount;
			scopeControl.DoShootEffect(shootEffect);

			GameObject bullet = (GameObject)Instantiate(bulletPrefab, bulletSpawn.position, bulletSpawn.rotation);
			bullets.Add(bullet);
			StartCoroutine("MoveBullet", bullet);

			// Returns shooting to idle after fireSpeed seconds, so shots cannot come closer
			// together than that.
			StartCoroutine("WaitForShootState", fireSpeed);
			if (scopeControl.InScope()) {
				scopeControl.scope.nextShootTime = fireSpeed;
				scopeControl.scope.ShowNextShootIndicator();
			}
			
			Sounds.weapon.PlaySoundRandom(weaponAnimation.shotSounds);
			if (weaponAnimation.reloadSound != null)
				StartCoroutine("WaitForReload");
		}
		UpdateBulletsMesh();
	}

	IEnumerator DestroySound(string clipName, float waitTime) {
		// Allows half a second beyond the clip length before stopping the clip by name.
		yield return new WaitForSeconds(waitTime + 0.5f);
		Sounds.weapon.StopSound(clipName);
	}

	IEnumerator DestroySoundShellDrop(string clipName, float waitTime) {
		yield return new WaitForSeconds(waitTime);
		Sounds.game.StopSound(clipName);
	}

	IEnumerator WaitForReload() {
		// The delay is chosen by clip name, and any other clip waits 0.2 s.
		if (weaponAnimation.reloadSound.name == "PGM_reload" || weaponAnimation.reloadSound.name == "PGM2_reload")
			yield return new WaitForSeconds(1.1f);
		else if (weaponAnimation.reloadSound.name == "ORSIS_reload")
			yield return new WaitForSeconds(0.75f);
		else if (weaponAnimation.reloadSound.name == "DSR50_reload")
			yield return new WaitForSeconds(0.5f);
		else
			yield return new WaitForSeconds(0.2f);

		Sounds.weapon.PlaySoundPitch(weaponAnimation.reloadSound, (float)weaponAnimation.reloadSoundSpeed);
		StartCoroutine(DestroySound(weaponAnimation.reloadSound.name, weaponAnimation.reloadSound.length));

		string[] shell_drop_sound = { "shell_drop_4", "shell_drop_5", "shell_drop_7", "shell_drop_8" };

		// The returned index names the clip that was played, so the same shell-drop sound is
		// stopped 2.5 s later.
		int idx = Sounds.game.PlaySoundRandom(shell_drop_sound, 1f, 1.5f);
		StartCoroutine(DestroySoundShellDrop(shell_drop_sound[idx], 2.5f));
	}

	void Reload() {
		Screen.lockCursor = false;
		shootState = ShootStates.reloading;
		// When scoped, the rifle leaves the scope first; both branches then run the same reload
		// animation and timer.
		if (scopeControl.InScope()) {
			scopeControl.OnScopeButtonDown();
			scopeControl.scope.freeScope.SetActive(true);
			weaponAnimation.Reload(reloadSpeed);
			StartCoroutine("WaitForShootState", reloadSpeed);
		} else {
			weaponAnimation.Reload(reloadSpeed);
			StartCoroutine("WaitForShootState", reloadSpeed);
		}
        scopeControl.scope.reloadTime = reloadSpeed;
        scopeControl.scope.ShowReloadIndicator();

		// The pitch is chosen by magazine clip name, and any other clip passes 0f.
		var pitch_v = 0f;
		if (weaponAnimation.reloadMagazineSound.name == "SR25_reload_magazine") {
			pitch_v = 1.0f;
		}
		if (weaponAnimation.reloadMagazineSound.name == "Cheytac_reload_magazine") {
			pitch_v = 1.0f;
		}
		if (weaponAnimation.reloadMagazineSound.name == "TRAC300_reload_magazine") {
			pitch_v = 0.8f;
		}

        if (weaponAnimation.reloadMagazineSound.name == "DSR50_reload_magazine")
        {
            pitch_v = 1.5f;
        }

		Sounds.weapon.PlaySoundPitch(weaponAnimation.reloadMagazineSound, (float)weaponAnimation.reloadMagazineSoundSpeed, pitch_v);
		StartCoroutine(DestroySound(weaponAnimation.reloadMagazineSound.name, weaponAnimation.reloadMagazineSound.length));

		// OnReloadStart fires at once, while OnReloadEnd fires 0.05 s after the magazine is
		// refilled.
		if (OnReloadStart != null)
			OnReloadStart();
	}

	IEnumerator WaitForScopeBtn(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		// Once the wait ends, a bolt rifle still scoped with autoScope set is taken out of the
		// scope through Zoom.
		if ((autoScope) && (scopeControl.InScope()) && (weaponAnimation.currentRifle.type == Rifle.Type.bolt)) {
			Zoom();
			scopeControl.scope.OffNextShootIndicator();
		}
	}

	IEnumerator WaitForZoom(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		shootState = ShootStates.idle;
	}

	IEnumerator WaitForShootState(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		// The refill happens only here, so a reload changes bulletCount only after reloadSpeed
		// seconds.
		if (shootState == ShootStates.reloading) {
			shootState = ShootStates.idle;
			bulletCount = bulletCage;
			UpdateBulletsMesh();
			weaponAnimation.ammoCount = bulletCount;
			yield return new WaitForSeconds(0.05f);
			if (OnReloadEnd != null)
				OnReloadEnd();
		} else if (shootState == ShootStates.zooming) {
			// Opens the scope, and WaitForZoom returns to idle after the remaining 35% of
			// zoomInSpeed.
			scopeControl.OnScopeButtonDown();
			StartCoroutine("WaitForZoom", zoomInSpeed*0.35f);
		} else if (shootState == ShootStates.shooting) {
            shootState = ShootStates.idle;
			// Re-scopes after a shot only when autoScope is set, the scope is closed and ammo
			// remains.
			if ((!scopeControl.InScope()) && autoScope && (bulletCount > 0))
				Zoom();
			autoScope = false;
		}
	}
	#endregion

	#region update bullets
	void UpdateBulletsMesh() {
		// Pads to two digits, so 5 shows as "05" and 12 as "12".
		bulletCountMesh.text = string.Format("{0:00}", bulletCount);
		bulletCountMesh.Commit();
	}
	#endregion

	#region checkfor
	bool CheckForEnemyTarget (GameObject t)
	{
		if (t != null) {
						if (t.tag == "EnemyHead" ||
								t.tag == "EnemyBody" ||
								t.tag == "EnemyArms" ||
								t.tag == "EnemyLegs") {
								return true;
						}
				}
				return false;
		}

	bool CheckForBonusTarget (GameObject t)
	{
		if (t != null) {
			if (t.tag == "MapBonus") {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A non-null object with an unknown tag counts as EnemyBody; null gives null.
	/// </summary>
	string GetEnemyPart(GameObject t) {
		if (t != null) {
			if (t.tag == "EnemyHead") {
				return "EnemyHead";
			} else if (t.tag == "EnemyBody") {
				return "EnemyBody";
			} else if (t.tag == "EnemyArms") {
				return "EnemyArms";
			} else if (t.tag == "EnemyLegs") {
				return "EnemyLegs";
			}
			return "EnemyBody";
		}
		return null;
	}
	#endregion

	#region fire
	IEnumerator MoveBullet (GameObject bullet)
	{
		var gameBullet = bullet.GetComponent<GameBullet>();
		gameBullet.parentScript = GetComponent<GameShoot>();
		// Aims at the screen centre on the near clip plane.
		Vector3 shootPoint = new Vector3(scopeControl.mainCamera.pixelWidth / 2, scopeControl.mainCamera.pixelHeight / 2, scopeControl.mainCamera.nearClipPlane);
		
		// Without the scope, each axis is moved by up to spreadOnFree pixels using its own random
		// value.
		if (!scopeControl.InScope()) {
			shootPoint.x += Mathf.Cos(UnityEngine.Random.Range(0f, 360f))*spreadOnFree;
			shootPoint.y += Mathf.Sin(UnityEngine.Random.Range(0f, 360f))*spreadOnFree;
		}
		Ray targetRay = scopeControl.mainCamera.ScreenPointToRay(shootPoint);
		RaycastHit hit;
		Vector3 target = Vector3.zero;
		ShootSpace shootSpace = ShootSpace.FreeShoot;
		string enemyPart = string.Empty;
		// Hits within 1,000,000 units set the target and, by tag, the shoot space and body part.
		if (Physics.Raycast(targetRay, out hit, 1000000)) {
			target = hit.point;
			gameBullet.target = hit.transform.gameObject;
			if (CheckForEnemyTarget (gameBullet.target)) {
				shootSpace = ShootSpace.EnemySniper;
				enemyPart  = GetEnemyPart (gameBullet.target);
			}
			if (CheckForBonusTarget(gameBullet.target)) {
				shootSpace = ShootSpace.Bonus;
			}
		}
		// With no hit, the bullet aims at the far clip plane instead, with a new random spread.
		if (gameBullet.target == null) {
			shootPoint = new Vector3(scopeControl.mainCamera.pixelWidth / 2, scopeControl.mainCamera.pixelHeight / 2, scopeControl.mainCamera.farClipPlane);
			if (!scopeControl.InScope()) {
				shootPoint.x += Mathf.Cos(UnityEngine.Random.Range(0f, 360f))*spreadOnFree;
				shootPoint.y += Mathf.Sin(UnityEngine.Random.Range(0f, 360f))*spreadOnFree;
			}
			target = scopeControl.mainCamera.ScreenToWorldPoint(shootPoint);
		}

		// For example, 500 units at bulletSpeed 1000 gives 0.5 s, which OnCheckHit later receives
		// as 500 ms.
		float movingTime = Vector3.Distance(bullet.transform.position, target)/bulletSpeed;
		if (OnFire != null) {
			string enemyName = string.Empty;
			if (shootSpace == ShootSpace.EnemySniper)
				enemyName = gameBullet.target.transform.root.GetComponent<GameEnemy>().GetName();
			else if (shootSpace == ShootSpace.FreeShoot)
				enemyName = string.Empty;
			else if (shootSpace == ShootSpace.Bonus) {
				enemyName = "Bonus";
				enemyPart = gameBullet.target.GetComponent<MapBonus>().spawnid.ToString();
			}
								OnFire (enemyName, enemyPart);
						}

		// Each frame the bullet is interpolated from bulletSpawn's current position to the target;
		// if the bullet is destroyed mid-flight, the coroutine stops with a warning.
		for (float t = 0; t < movingTime; t += Time.deltaTime) {
			if (bullet != null) {
								bullet.transform.position = Vector3.Lerp(bulletSpawn.position, target, t / movingTime);
						} else {
				Debug.LogWarning ("Bullet not found");
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}

		try {
			if (shootSpace == ShootSpace.EnemySniper && OnCheckHit != null) {
				OnCheckHit (gameBullet.target.transform.root.GetComponent<GameEnemy>().GetName(),
					Convert.ToDouble(movingTime*1000));
			}

			// After the flight the bullet is snapped to the target, handed to GameBullet.OnTarget
			// when it hit something, or destroyed otherwise.
			bullet.transform.position = target;
			if (gameBullet.target != null) {
				gameBullet.OnTarget();
				if (OnTargetHitHandler != null) {
					OnTargetHitHandler(gameBullet.target);
				}
			} else {
				DestroyBullet (bullet);
			}
		} catch (Exception e) {
			try {
				DestroyBullet (bullet);
			} catch (Exception e2) {
			}
		}
	}

	/// <summary>
	/// Keeps the bullets list in step with the objects that still exist.
	/// </summary>
	public void DestroyBullet(GameObject bullet) {
		bullets.Remove(bullet);
		Destroy(bullet);
	}
	#endregion

	#region destroy
	void OnDestroy() {
		// Clears the shared static handler list, dropping every subscriber.
		OnTargetHitHandler = null;
	}
	#endregion
}
