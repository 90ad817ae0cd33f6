/*
 * Runs a timed vision mode for the scope. A button press or the Space key moves it through the
 * States cycle, and the SwitchPower coroutine fades a black screen, swaps the scene lighting and
 * scenery material values, and repeatedly recolours enemy meshes as detected or hidden. The time
 * budget comes from the active helmet and weapon. Update adds up the time used, refreshes the
 * counter and button mask, reports usage to the server and turns the device off when time runs
 * out. Awake stores the default enemy materials and Start stores the lighting, so that powering
 * down can put them back.
 */
using GalreNor.Unity.Utils;
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(GameScopeControl))]
public class GameSpecialDevice : MonoBehaviour
{
	/// <summary>
	/// On moves off to poweron, SwitchPower moves poweron to on, Off moves on or poweron to
	/// poweroff, and the power-down branch ends in off. Presses during poweron or poweroff are
	/// ignored.
	/// </summary>
	public enum States
	{
		off,
		poweron,
		on,
		poweroff
	}

	[Serializable]
	public class SpecialMaterials
	{
		public Material defBodyMaterial;

		public Material defHeadMaterial;

		public Material detectedBodyMaterial;

		public Material detectedHeadMaterial;

		public Material defWeaponMaterial;

		public Material hidedMaterial;
	}

	/// <summary>
	/// Reset and Start overwrite this with helmet battery plus weapon ir_bonus.
	/// </summary>
	public float worktime = 25f;

	/// <summary>
	/// Seconds between scan passes. Update raises it to at least 0.1 while on.
	/// </summary>
	public float proctime = 3f;

	public float switchTime = 1f;

	/// <summary>
	/// Grows only while state is on. The seconds left are worktime minus workedtime.
	/// </summary>
	public float workedtime;

	public States state;

	public GameActionButtons actionButtons;

	public tk2dCamera guicamera;

	public BlackScreen blackScreen;

	public GameObject gunLights;

	public GameSpawnPoints spawnPoints;

	public SpecialMaterials specialMaterials;

	public tk2dTextMesh counterMesh;

	public GameSpecialDeviceEffect noiseEffect;

	/// <summary>
	/// Awake overwrites this with the scene's ambient light, and power-down restores it.
	/// </summary>
	public Color normalColor;

	public Color specialColor;

	public Renderer clouds;

	public Renderer cloudsAlpha;

	public Renderer mountains;

	/// <summary>
	/// Cached in Start. Power-up sets these to null and power-down puts them back.
	/// </summary>
	private LightmapData[] lightmaps;

	private LightProbes lightprobes;

	private Material skybox;

	/// <summary>
	/// Makes the low-time warning loop start once instead of every frame.
	/// </summary>
	private bool vision_finish;

	private Behaviour flareLayer;

	private SpecialButton specialButton;

	public GameObject freeScope;

	/// <summary>
	/// Static, so every instance shares it. It limits server updates to one every 3 seconds.
	/// </summary>
	private static long last_sent_time = 0L;

	/// <summary>
	/// Clears used time and recomputes the budget. For example, battery 20 plus ir_bonus 5 gives a
	/// counter of 25. A zero budget hides the button.
	/// </summary>
	public void Reset()
	{
		worktime = (float)Helmets.GetActiveHelmet().attributes.battery + Weapons.GetActiveWeapon().ir_bonus;
		proctime = (float)Helmets.GetActiveHelmet().attributes.frequencyTech;
		workedtime = 0f;
		counterMesh.text = Mathf.Ceil(worktime - workedtime).ToString();
		if (worktime == 0f)
		{
			specialButton.gameObject.SetActive(false);
		}
		specialButton.SetMask(worktime, workedtime);
	}

	private void Awake()
	{
		// Looked up by type name. It is disabled while vision is on and re-enabled on power-down.
		flareLayer = base.GetComponent<GameScopeControl>().mainCamera.GetComponent("FlareLayer") as Behaviour;
		normalColor = RenderSettings.ambientLight;
		if (clouds != null)
		{
			clouds.material.SetFloat("_AMultiplier", 1f);
			cloudsAlpha.material.SetFloat("_AMultiplier", 1f);
			mountains.material.SetFloat("_AMultiplier", 1f);
			mountains.material.renderQueue = 2970;
		}
		// Saves the enemy prefab's default materials by tag so that power-down can restore each
		// enemy's meshes.
		GameObjectUtil.IterateChildren(EnemyCharacter.enemy.standPrefab, delegate(GameObject go)
		{
			if (go.GetComponent<SkinnedMeshRenderer>() != null)
			{
				SkinnedMeshRenderer skinnedMeshRenderer = go.GetComponent<SkinnedMeshRenderer>();
				if (go.tag == "EnemyMeshBody")
				{
					specialMaterials.defBodyMaterial = skinnedMeshRenderer.material;
				}
				if (go.gameObject.tag == "EnemyMeshHead")
				{
					specialMaterials.defHeadMaterial = skinnedMeshRenderer.material;
				}
			}
			if (go.GetComponent<MeshRenderer>() != null)
			{
				MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
				if (go.gameObject.tag == "EnemyMeshWeapon")
				{
					specialMaterials.defWeaponMaterial = meshRenderer.material;
				}
			}
		}, true);
	}

	private void Start()
	{
		worktime = (float)Helmets.GetActiveHelmet().attributes.battery + Weapons.GetActiveWeapon().ir_bonus;
		proctime = (float)Helmets.GetActiveHelmet().attributes.frequencyTech;
		actionButtons.hideButton.OnDown += OnSpecialButtonDown;
		lightmaps = LightmapSettings.lightmaps;
		lightprobes = LightmapSettings.lightProbes;
		skybox = RenderSettings.skybox;
		UpdateCounter();
		specialButton = actionButtons.hideButton.GetComponent<SpecialButton>();
		if (worktime == 0f)
		{
			specialButton.gameObject.SetActive(false);
		}
		specialButton.SetMask(worktime, workedtime);
	}

	private void Update()
	{
		// The mask is only redrawn once some time has been used.
		if (worktime > 0f && workedtime > 0f && specialButton.gameObject.activeSelf)
		{
			specialButton.SetMask(worktime, workedtime);
		}
		if (worktime == 0f)
		{
			specialButton.gameObject.SetActive(false);
		}
		// GetKey stays true every frame the key is held. The poweron and poweroff states swallow
		// the repeats while the fades run.
		if (SniperArena.inputType == SniperArena.InputType.mouse && tk2dUIManager.Instance.InputEnabled && Input.GetKey(KeyCode.Space))
		{
			OnSpecialButtonDown();
		}
		if (state != States.on)
		{
			return;
		}
		if ((double)proctime < 0.1)
		{
			proctime = 0.1f;
		}
		// Keeps the noise animation's step no longer than the scan interval.
		if (proctime < noiseEffect.speedtime)
		{
			noiseEffect.speedtime = proctime;
		}
		workedtime += Time.deltaTime;
		// Off only acts from on or poweron, so the matching call at the end of SwitchPower's loop
		// does nothing after this one.
		if (!IsAllowWorking())
		{
			Off();
		}
		UpdateCounter();
		// With worktime 25, remaining time first drops under 5 just after workedtime passes 20,
		// and the warning loop starts then.
		if (!vision_finish && worktime - workedtime < 5f)
		{
			Sounds.game.PlaySoundLoop("vision_finish", 1f);
			vision_finish = true;
		}
		long uTCUnixTimeSecs = Util.GetUTCUnixTimeSecs();
		if (uTCUnixTimeSecs - last_sent_time >= 3)
		{
			// The value is rounded up, so 7.2 seconds used is sent as 8.
			SocketServerLink.Instance.SendIRWorkTime((int)Math.Ceiling(workedtime));
			last_sent_time = uTCUnixTimeSecs;
		}
	}

	private bool IsAllowWorking()
	{
		if (worktime - workedtime <= 0f)
		{
			return false;
		}
		return true;
	}

	private void OnSpecialButtonDown()
	{
		if (state == States.off)
		{
			On();
		}
		else if (state == States.on)
		{
			Off();
		}
	}

	public void UpdateCounter()
	{
		counterMesh.text = Mathf.Ceil(worktime - workedtime).ToString();
		counterMesh.Commit();
	}

	private void On()
	{
		if (state == States.off && IsAllowWorking())
		{
			state = States.poweron;
			// Started by name so that Off can stop it with StopCoroutine by the same name.
			StartCoroutine("SwitchPower", true);
		}
	}

	public void Off()
	{
		if (state == States.on || state == States.poweron)
		{
			// Stops a power-up still in progress, so its scan loop and state change cannot run
			// against the power-down.
			StopCoroutine("SwitchPower");
			state = States.poweroff;
			StartCoroutine("SwitchPower", false);
			Sounds.game.StopSound("vision_scan");
			Sounds.game.StopSound("vision_finish");
		}
	}

	private IEnumerator SwitchPower(bool isOn)
	{
		blackScreen.showhideSpeed = switchTime;
		// Places the black screen one unit in front of the noise effect so the fade covers it.
		blackScreen.transform.localPosition = new Vector3(blackScreen.transform.localPosition.x, blackScreen.transform.localPosition.y, noiseEffect.transform.localPosition.z - 1f);
		blackScreen.showFlag = true;
		yield return new WaitForSeconds(switchTime);
		if (isOn)
		{
			flareLayer.enabled = false;
			Sounds.game.PlaySound("vision_activate");
			Sounds.game.PlaySoundLoop("vision_scan", 1f);
			// Removing baked lightmaps, probes and the skybox gives the flat vision look. The
			// cached values undo this.
			LightmapSettings.lightmaps = null;
			LightmapSettings.lightProbes = null;
			RenderSettings.skybox = null;
			try
			{
				GameObject.FindGameObjectWithTag("Ground").renderer.material.SetFloat("_Light", 0.15f);
			}
			catch
			{
				if (SniperArena.APP_DEBUGMODE)
				{
					UnityEngine.Debug.LogWarning("Ground not found. Or shader error");
				}
			}
			RenderSettings.ambientLight = specialColor;
			if (clouds != null)
			{
				clouds.material.SetFloat("_AMultiplier", 0.2f);
				cloudsAlpha.material.SetFloat("_AMultiplier", 0.5f);
				mountains.material.SetFloat("_AMultiplier", 0.2f);
			}
			gunLights.SetActive(false);
			noiseEffect.On();
			blackScreen.hideFlag = true;
			yield return new WaitForSeconds(switchTime);
			if (base.GetComponent<GameScopeControl>().InScope())
			{
				freeScope.SetActive(false);
			}
			// Update starts counting time only from here, so the fades cost no budget.
			state = States.on;
			// Each pass waits proctime, animates the noise lines, waits half the noise step, and
			// then rolls once per enemy.
			while (IsAllowWorking())
			{
				yield return new WaitForSeconds(proctime);
				noiseEffect.AnimateLines();
				yield return new WaitForSeconds(noiseEffect.speedtime / 2f);
				foreach (GameEnemy enemy in spawnPoints.GetEnemies())
				{
					// Team 0 enemies are always scanned. Only enemies on the player's own non-zero
					// team are skipped.
					if (enemy.team != 0 && enemy.team == SAUser.my_team)
					{
						continue;
					}
					// Integer Range gives 0 to 99. With hideChance 30, a roll of 45 marks the
					// enemy detected and a roll of 20 hides it.
					float chance = UnityEngine.Random.Range(0, 100);
					SkinnedMeshRenderer[] meshParts = enemy.GetComponentsInChildren<SkinnedMeshRenderer>();
					foreach (SkinnedMeshRenderer mesh in meshParts)
					{
						if (mesh.tag == "EnemyMeshHead" && chance > enemy.hideChance)
						{
							mesh.material = specialMaterials.detectedHeadMaterial;
						}
						if (mesh.tag == "EnemyMeshBody" && chance > enemy.hideChance)
						{
							mesh.material = specialMaterials.detectedBodyMaterial;
						}
						// A mesh already showing a detected material keeps it on later low rolls,
						// so a detection lasts until power-down.
						if (!(chance <= enemy.hideChance) || mesh.sharedMaterial == specialMaterials.detectedHeadMaterial || mesh.sharedMaterial == specialMaterials.detectedBodyMaterial)
						{
							continue;
						}
						mesh.material = specialMaterials.hidedMaterial;
					}
					MeshRenderer[] meshWeaponParts = enemy.GetComponentsInChildren<MeshRenderer>();
					foreach (MeshRenderer mesh in meshWeaponParts)
					{
						if (mesh.tag != "EnemyMeshWeapon")
						{
							continue;
						}
						if (chance > enemy.hideChance)
						{
							// Weapons use the detected head material, so the check below compares
							// against that material.
							mesh.material = specialMaterials.detectedHeadMaterial;
						}
						if (chance <= enemy.hideChance && mesh.sharedMaterial != specialMaterials.detectedHeadMaterial)
						{
							mesh.material = specialMaterials.hidedMaterial;
						}
					}
				}
			}
			Off();
			yield break;
		}
		// Each restore group has its own try, so a failure in one still lets the later restores
		// and the final state change run.
		try
		{
			Sounds.game.PlaySound("vision_deactivate");
			noiseEffect.Off();
			LightmapSettings.lightmaps = lightmaps;
			LightmapSettings.lightProbes = lightprobes;
			RenderSettings.skybox = skybox;
		}
		catch (Exception)
		{
			LogCallback.Instance.Trace("SwitchPower 1", string.Empty);
		}
		try
		{
			GameObject.FindGameObjectWithTag("Ground").renderer.material.SetFloat("_Light", 1f);
		}
		catch
		{
			if (SniperArena.APP_DEBUGMODE)
			{
				UnityEngine.Debug.LogWarning("Ground not found. Or shader error");
			}
		}
		try
		{
			RenderSettings.ambientLight = normalColor;
			if (clouds != null)
			{
				clouds.material.SetFloat("_AMultiplier", 1f);
				cloudsAlpha.material.SetFloat("_AMultiplier", 1f);
				mountains.material.SetFloat("_AMultiplier", 1f);
			}
			gunLights.SetActive(true);
			flareLayer.enabled = true;
			// Enemies are restored to the prefab defaults captured in Awake, whatever they showed
			// before vision.
			foreach (GameEnemy enemy2 in spawnPoints.GetEnemies())
			{
				if (enemy2.team != 0 && enemy2.team == SAUser.my_team)
				{
					continue;
				}
				SkinnedMeshRenderer[] meshParts = enemy2.GetComponentsInChildren<SkinnedMeshRenderer>();
				foreach (SkinnedMeshRenderer mesh in meshParts)
				{
					if (mesh.tag == "EnemyMeshHead")
					{
						mesh.material = specialMaterials.defHeadMaterial;
					}
					if (mesh.tag == "EnemyMeshBody")
					{
						mesh.material = specialMaterials.defBodyMaterial;
					}
				}
				MeshRenderer[] meshWeaponParts = enemy2.GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer mesh in meshWeaponParts)
				{
					if (mesh.tag == "EnemyMeshWeapon")
					{
						mesh.material = specialMaterials.defWeaponMaterial;
					}
				}
			}
			blackScreen.hideFlag = true;
		}
		catch (Exception)
		{
			LogCallback.Instance.Trace("SwitchPower 2", string.Empty);
		}
		// The state returns to off only after the fade finishes, so presses during the fade are
		// ignored.
		yield return new WaitForSeconds(switchTime);
		state = States.off;
	}
}
