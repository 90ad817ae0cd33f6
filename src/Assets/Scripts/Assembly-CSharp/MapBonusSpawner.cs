/*
 * Spawns bonus pickups on the map when the server announces them, links each to shooting hits, and
 * reports collected bonuses back to the server. Start gathers the MapBonusSpawnPoint components
 * among this object's children and makes each one a direct child of this object. OnBonusSpawn
 * reads the bonus type and spawn id from the message, and CreateBonus clones the matching prefab
 * onto the spawn point with that id. Each created bonus is tracked in m_GeneratedBonuses and
 * subscribed to the static GameShoot.OnTargetHit until its destroy callback removes both. A bonus
 * hit plays a sound for its type and sends its spawn id with the device id to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;

public class MapBonusSpawner : MonoBehaviour
{
  [SerializeField]
  private MapBonus[] m_BonusPrefabs;
  /// <summary>
  /// Filled in Start, so CreateBonus can only look up spawn points once Start has run.
  /// </summary>
  private MapBonusSpawnPoint[] m_SpawnPoints;
  private List<MapBonus> m_GeneratedBonuses;

  private void Awake()
  {
    m_GeneratedBonuses = new List<MapBonus>();
  }

  private void Start()
  {
    m_SpawnPoints = GetComponentsInChildren<MapBonusSpawnPoint>();

    if (m_SpawnPoints.Length == 0)
      Debug.LogWarning("No SpawnPoints Found");
    else
      DetachBonusSpawnPoints();
  }

  private void DetachBonusSpawnPoints()
  {
    // Spawn points nested deeper in the hierarchy end up as direct children of this object.
    foreach (MapBonusSpawnPoint bonus in m_SpawnPoints) bonus.transform.parent = transform;
  }

  public void Reset()
  {
    m_GeneratedBonuses.ForEach(child => Destroy(child));
    m_GeneratedBonuses.Clear();

    // Besides the tracked list, every object tagged "MapBonus" in the scene is found and
    // destroyed.
    List<GameObject> bonusesOnMap = GameObject.FindGameObjectsWithTag("MapBonus").ToList();

    bonusesOnMap.ForEach(child => Destroy(child));
    bonusesOnMap.Clear();
  }

  public void RemoveBonus(MapBonus bonus)
  {
    // The bonus leaves the tracked list before its object is destroyed.
    m_GeneratedBonuses.Remove(bonus);
    bonus.PlayDestroyEffect();
    Destroy(bonus.gameObject);
  }

  public void OnBonusSpawn(ISFSObject response)
  {
    MapBonus.MapBonusType type = (MapBonus.MapBonusType)response.GetInt("bonustype");
    int spawnid = response.GetInt("spawnid");
    int reward = response.GetInt("reward");
    MapBonus bonus = CreateBonus(type, spawnid, reward);

    if (bonus != null)
    {
      m_GeneratedBonuses.Add(bonus);
      // OnTargetHit is static, so this subscription is removed in the destroy callback below.
      GameShoot.OnTargetHit += bonus.Hit;
      bonus.OnBonusHit += GiveBonusReward;
      bonus.OnBonusDestroy += () =>
        {
          GameShoot.OnTargetHit -= bonus.Hit;
          m_GeneratedBonuses.Remove(bonus);
        };
    }
  }

  private MapBonus CreateBonus(MapBonus.MapBonusType type, int spawnid, int reward)
  {
    MapBonusSpawnPoint spawnPoint = null;

    for (int i = 0; i < m_SpawnPoints.Length; i++)
    {
      MapBonusSpawnPoint point = m_SpawnPoints[i];

      if (point.m_ID == spawnid)
      {
        spawnPoint = point;
        break;
      }
    }

    if (spawnPoint != null)
    {
      // Dollars02 is turned into Dollars01 before the prefab search, so both use the Dollars01
      // prefab and the bonus is stored as Dollars01.
      if (type == MapBonus.MapBonusType.Dollars02)
        type = MapBonus.MapBonusType.Dollars01;

      // If several prefabs share the type, the first one in the array is used.
      MapBonus foundPrefab = m_BonusPrefabs
        .Where(prefab => prefab.BonusType == type)
        .FirstOrDefault();

      if (foundPrefab != null)
      {
        MapBonus bonus = (MapBonus)Instantiate(foundPrefab);
        bonus.spawnid = spawnid;
        bonus.BonusType = type;
        spawnPoint.SetChild(bonus.gameObject);

        return bonus;
      }
      else
        Debug.LogWarning("Bonus prefab not found. Type: " + type);
    }

    // Returns null when no spawn point has this id or no prefab has this type, and OnBonusSpawn
    // then tracks nothing.
    return null;
  }

  private void GiveBonusReward(GameObject go)
  {
    if (go != null)
    {
      MapBonus bonus = go.GetComponent<MapBonus>();

      if (bonus != null)
      {
        MapBonus.MapBonusType type = bonus.BonusType;

        switch (type)
        {
          case MapBonus.MapBonusType.Dollars01:
            Sounds.game.PlaySound("bonus_money");
            break;
          case MapBonus.MapBonusType.Dollars02:
            Sounds.game.PlaySound("bonus_money");
            break;
          case MapBonus.MapBonusType.Crystals:
            Sounds.game.PlaySound("bonus_crystal");
            break;
          case MapBonus.MapBonusType.Stamina:
            Sounds.game.PlaySound("bonus_energy");
            break;
          case MapBonus.MapBonusType.Health:
          case MapBonus.MapBonusType.Adrenaline:
            Sounds.gameMenu.PlaySound("booster_adrenaline");
            break;
          case MapBonus.MapBonusType.Bullet:
            Sounds.gameMenu.PlaySound("booster_explosive_bullet");
            break;
          case MapBonus.MapBonusType.Assistant:
            Sounds.gameMenu.PlaySound("booster_assistant");
            break;
          case MapBonus.MapBonusType.Battery:
            Sounds.game.PlaySound("bonus_energy");
            break;

        }

        // The server is sent the bonus's spawn id and this device's id.
        SocketServerLink.Instance.BonusCheckHit(bonus.spawnid, SAUser.DEVICE_ID);
      }
    }
  }
}
