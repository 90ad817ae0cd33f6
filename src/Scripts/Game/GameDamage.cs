/*
 * Handles the player's damage, death and respawn. TakeDamage sets health from a 0–100 value and
 * picks a blood splatter strength. Die turns the eye and gun cameras into falling physics bodies,
 * disables input and hides the listed GUI. The FreezeEyes coroutine then stops the fall after one
 * second and shows battle statistics. Respawn restores the local transforms captured in Start, so
 * Start must run first. The isDying flag keeps Die from repeating until Respawn or Heal clears it.
 */
using UnityEngine;
using GalreNor.Unity.Utils;
using System.Collections;

[RequireComponent(typeof(GameScopeControl))]
[RequireComponent(typeof(GameShoot))]
[RequireComponent(typeof(GameLooking))]
public class GameDamage : MonoBehaviour {
    public GameHealthEnergy heenComp;
    public GameObject playerEyes;
    public GameObject gunCamera;
    public GameObject[] guiToHide;
    public GameStatisticBattle battleStatistic;
    public GameSpecialDevice specialDevice;
    public BloodSplatter bloodSplatter;
    public float armor;

    /// <summary>
    /// Local transforms captured once in Start and copied back field by field in Respawn.
    /// </summary>
    private TransformData startEyeTransform;
    private TransformData startGunCameraTransform;
    private TransformData startMyTransform;
    private GameScopeControl scopeControl;
    private Blur eyeBlur;
    private GameLooking looking;
    private GameShoot gameShoot;

    /// <summary>
    /// Set by Die and cleared only by Respawn or Heal; while true, further Die calls do nothing.
    /// </summary>
    private bool isDying;

    void Start() {
        looking = GetComponent<GameLooking>();
        gameShoot = GetComponent<GameShoot>();
        // The eyes and gun camera both become falling rigidbodies in Die, so collision between the
        // two is turned off here to keep them from knocking into each other.
        Physics.IgnoreCollision(gunCamera.collider, playerEyes.collider);
        eyeBlur = playerEyes.GetComponent<Blur>();
        scopeControl = GetComponent<GameScopeControl>();
        startEyeTransform = TransformUtils.Clone(playerEyes.transform);
        startGunCameraTransform = TransformUtils.Clone(gunCamera.transform);
        startMyTransform = TransformUtils.Clone(transform);
        isDying = false;
    }

    public void TakeDamage(double h) {
        TakeDamageNoSplatter(h);
        // Thresholds are checked on the health just written, e.g. h = 50 gives health 0.5, which
        // fails 0.7 but passes 0.35, so a medium splatter shows.
        if (heenComp.health >= 0.7f) {
            bloodSplatter.ImpactLow = true;
        } else if (heenComp.health >= 0.35f) {
            bloodSplatter.ImpactMedium = true;
        } else {
            bloodSplatter.ImpactHigh = true;
        }
    }

    public void TakeDamageNoSplatter(double h) {
        if(h < 0)
            h = 0;
        // Health is replaced, not reduced: h is read on a 0–100 scale and stored as 0–1, so 80
        // becomes 0.8; negatives were clamped to 0 above.
        heenComp.health = (float)(h / 100);
        Sounds.game.PlaySound("bullet_headshot");
    }

    public void Die() {
        if(!isDying){
            Sounds.game.PlaySound("bullet_headshot_helmet");
            isDying = true;
            // Input stays off until FreezeEyes turns it back on at the end of the fall.
            tk2dUIManager.Instance.InputEnabled = false;
            if (scopeControl.InScope()) {
                scopeControl.OnScopeButtonDown();
            }
            foreach (GameObject go in guiToHide) {
                go.SetActive(false);
            }
            looking.allowLooking = false;
            eyeBlur.blurSize = 0;
            eyeBlur.enabled = true;
            playerEyes.rigidbody.isKinematic = false;
            playerEyes.rigidbody.useGravity = true;
            gunCamera.rigidbody.isKinematic = false;
            gunCamera.rigidbody.useGravity = true;
            // Impulses push the eyes back and up while both cameras get a torque about their local
            // left axis, which makes the view fall over.
            playerEyes.rigidbody.AddRelativeForce(Vector3.back * 7.5f, ForceMode.Impulse);
            playerEyes.rigidbody.AddRelativeForce(Vector3.up * 7.5f, ForceMode.Impulse);
            playerEyes.rigidbody.AddRelativeTorque(Vector3.left * 7.5f, ForceMode.Impulse);
            gunCamera.rigidbody.AddRelativeTorque(Vector3.left * 7.5f, ForceMode.Impulse);
            bloodSplatter.ImpactHigh = true;
            specialDevice.Off();
            StartCoroutine("FreezeEyes");
            battleStatistic.StartRespawnTimer();
        }
    }

    public void Respawn() {
        battleStatistic.StopRespawnTimer();
        looking.allowLooking = true;
        battleStatistic.HideStatistic();
        looking.ResetLook();
        playerEyes.transform.localPosition = startEyeTransform.localPosition;
        playerEyes.transform.localRotation = startEyeTransform.localRotation;
        playerEyes.transform.localScale = startEyeTransform.localScale;
        gunCamera.transform.localPosition = startGunCameraTransform.localPosition;
        gunCamera.transform.localRotation = startGunCameraTransform.localRotation;
        gunCamera.transform.localScale = startGunCameraTransform.localScale;
        transform.localPosition = startMyTransform.localPosition;
        transform.localRotation = startMyTransform.localRotation;
        transform.localScale = startMyTransform.localScale;
        eyeBlur.blurSize = 0;
        eyeBlur.enabled = false;
        gameShoot.ResetBulletsCount();
        heenComp.health = 1f;
        if (scopeControl.InScope()) {
            scopeControl.OffScope();
        }
        scopeControl.scope.OffReloadIndicator();
        scopeControl.scope.OffNextShootIndicator();
        scopeControl.scope.ResetHitMarker();
        foreach (GameObject go in guiToHide) {
            go.SetActive(true);
        }
        // Cleared last, so Die can run again only after the full reset above.
        isDying = false;
    }

    /// <summary>
    /// Restores full health and lets Die run again, but leaves transforms, GUI and physics as they
    /// are.
    /// </summary>
    public void Heal()
    {
        heenComp.health = 1f;
        isDying = false;
    }

    private IEnumerator FreezeEyes() {
        float seconds = 1;
        eyeBlur.blurSize = 10;
        yield return new WaitForSeconds(seconds);
        // After one second the bodies are made kinematic again and stay where they landed.
        playerEyes.rigidbody.isKinematic = true;
        playerEyes.rigidbody.useGravity = false;
        gunCamera.rigidbody.isKinematic = true;
        gunCamera.rigidbody.useGravity = false;
        if (battleStatistic.statisticMeshes.activeSelf) {
            battleStatistic.HideStatistic();
            // An already visible statistic is hidden and one frame passes before it is shown
            // again.
            yield return 0;
        }
        battleStatistic.ShowStatistic();
        tk2dUIManager.Instance.InputEnabled = true;
    }

    public void HitMarker() {
        scopeControl.scope.ShowHitMarker();
    }
}
