/*
 * Each frame casts a ray from the centre of the camera view, stores what it hits in target and
 * targetPoint, and, while the scope is in use, fills the scope's health, nickname, squad, flag,
 * rank and revenge display for the enemy under the crosshair. CheckForEnemyTarget keeps
 * lookAtEnemy current and raises OnEnemyLookAt with the new enemy, or with null when the enemy is
 * lost or the scope is left. The GameScopeControl on the same object is fetched in Start, and
 * mainCamera must be assigned before Update runs.
 */
using UnityEngine;

[RequireComponent(typeof(GameScopeControl))]
public class GameEnemyFinder : MonoBehaviour
{
    public delegate void OnEnemyLookAtDgt(GameEnemy enemy);

    public OnEnemyLookAtDgt OnEnemyLookAt;

    public Camera mainCamera;

    float time;

    [HideInInspector]
    public GameObject target;
    public Vector3 targetPoint;
    [HideInInspector]
    public GameEnemy lookAtEnemy;
    public float hideHealthAfterTime = 0.5f;
    public GameStatisticBattle battleStatistic;

    RaycastHit hit;
    Ray ray;

    GameScopeControl scopeControl;
    bool scopeCheckForEvent;
    public bool is_target_locked;

    void Start()
    {
        scopeControl = GetComponent<GameScopeControl>();
        // Starts the hide-delay clock so the health-hiding check has a reference time before any
        // enemy has been locked.
        time = Time.time;
    }

    void Update()
    {
        // Integer halves of the pixel size give the screen centre, for example (960, 540) on a
        // 1920x1080 camera.
        ray = mainCamera.ScreenPointToRay(new Vector3(mainCamera.pixelWidth / 2, mainCamera.pixelHeight / 2, mainCamera.nearClipPlane));

        if (Physics.Raycast(ray, out hit, mainCamera.farClipPlane))
        {
            target = hit.transform.gameObject;
            targetPoint = hit.point;
        }
        else
        {
            target = null;
        }
        // With no hit, targetPoint becomes the screen-centre point on the far clip plane, so it
        // always holds a usable aim point.
        if (target == null)
        {
            targetPoint = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth / 2, mainCamera.pixelHeight / 2, mainCamera.farClipPlane));
        }

        // Cleared every frame and set again only while scoped and on an enemy, so it never stays
        // true from an earlier frame.
        is_target_locked = false;
        if (scopeControl.InScope())
        {
            // Records that the scope was used, so leaving the scope later raises a single null
            // event rather than one every frame.
            scopeCheckForEvent = true;
            if (CheckForEnemyTarget())
            {
                is_target_locked = true;
                // Timestamp of the last frame an enemy was locked; the hide delay further down is
                // measured from it.
                time = Time.time;
                scopeControl.scope.SetEnemyHealthVisiblity(true);
                // Health is divided by 100 for the scope display, so an enemy health of 75 shows
                // as 0.75.
                scopeControl.scope.enemyHealth = (float)(lookAtEnemy.health / 100d);
                int lookAtEnemyIndex = PlayerBattleStats.GetPlayerIDByName(lookAtEnemy.nameEnemy);
                // When the enemy's name is not in the player list, the frame ends here: health is
                // already updated, but nickname, squad, flag and rank keep their previous text.
                if (lookAtEnemyIndex == -1) { return; }
                scopeControl.scope.nicknameMesh.text = PlayerBattleStats.players[lookAtEnemyIndex].nickname;
                if (PlayerBattleStats.players[lookAtEnemyIndex].squad_name != string.Empty)
                {
                    scopeControl.scope.squadnameMesh.text = "[" + PlayerBattleStats.players[lookAtEnemyIndex].squad_name + "]";
                }
                else
                {
                    scopeControl.scope.squadnameMesh.text = string.Empty;
                }
                scopeControl.scope.flag.SetSprite(ServerData.flagInfo[PlayerBattleStats.players[lookAtEnemyIndex].flag].name);
                scopeControl.scope.rankIcon.SetSprite(Title.GetImageName(PlayerBattleStats.players[lookAtEnemyIndex].rankpointsall));
                // The revenge marker appears only for the enemy whose name matches the stored
                // killer name, and never when that name is empty.
                if (PlayerBattleStats.killername == lookAtEnemy.nameEnemy && PlayerBattleStats.killername != string.Empty)
                {
                    scopeControl.scope.revenge.SetActive(true);
                }
                else
                {
                    scopeControl.scope.revenge.SetActive(false);
                }
            }
            else
            {
                // The health display stays visible for hideHealthAfterTime seconds after the
                // crosshair leaves an enemy; with 0.5 it hides half a second later.
                if (((Time.time - time) >= hideHealthAfterTime))
                {
                    scopeControl.scope.SetEnemyHealthVisiblity(false);
                }
            }
        }
        else
        {
            // Runs once on leaving the scope because the flag is cleared right after the event.
            if (scopeCheckForEvent)
            {
                if (OnEnemyLookAt != null)
                {
                    OnEnemyLookAt(null);
                }
                scopeCheckForEvent = false;
            }
            scopeControl.scope.SetEnemyHealthVisiblity(false);
        }
    }

    /// <summary>
    /// Returns true when the hit object has one of the four enemy part tags, taking the GameEnemy
    /// from the root of that object's hierarchy; otherwise it clears lookAtEnemy, raising null only
    /// if one was set.
    /// </summary>
    bool CheckForEnemyTarget()
    {
        if (target != null)
        {
            if (target.tag == "EnemyHead" || target.tag == "EnemyBody" || target.tag == "EnemyArms" || target.tag == "EnemyLegs")
            {
                // Roots are compared so that moving the crosshair between parts of the same enemy
                // does not raise the event again.
                if (lookAtEnemy == null || lookAtEnemy.transform.root != target.transform.root)
                {
                    lookAtEnemy = target.transform.root.GetComponent<GameEnemy>();
                    if (OnEnemyLookAt != null)
                    {
                        OnEnemyLookAt(lookAtEnemy);
                    }
                }
                return true;
            }
        }
        if (lookAtEnemy != null)
        {
            lookAtEnemy = null;
            if (OnEnemyLookAt != null)
            {
                OnEnemyLookAt(null);
            }
        }
        return false;
    }
}
