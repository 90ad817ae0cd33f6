/*
 * Builds the first-person sniper view at runtime. Awake pulls the active weapon's bundle models,
 * applies the camo texture and gathers the skeleton and parts. Start picks the hands controller,
 * sounds and rifle stats by the rifleSetup index, then parents the skeleton, parts and hands under
 * this object, after which Update moves the state from loading to ready. Shoot, Reload and ZoomIn
 * drive the hands and rifle Animators together, scaling their speed so each clip fits the given
 * duration, and RiflePrepear returns the state to ready when that time runs out.
 */
using UnityEngine;
using System.Collections;

using System;
using Object = UnityEngine.Object;

public class WeaponAnimationControl : MonoBehaviour
{
    public enum HandsEnum
    {
        Millitary
    }

    /// <summary>
    /// loading lasts until Update sees both models attached; shooting and reloading each end when
    /// RiflePrepear sets ready after its delay.
    /// </summary>
    public enum State
    {
        loading,
        ready,
        shooting,
        reloading
    }

    /// <summary>
    /// Groups one weapon's skeleton object with its part objects; rifleSetup is the key
    /// FindRiffleSkeleton compares against.
    /// </summary>
    [Serializable]
    public class RifflePrefabSetup
    {
        public int rifleSetup;
        public GameObject skeleton;
        public GameObject[] parts;
    }

    [Serializable]
    public class HandsSetupPrefab
    {
        public HandsEnum hands;
        public GameObject prefab;
    }

    /// <summary>
    /// Taken from a Storage component on the same object in Start; supplies the hands controllers,
    /// rifle list and case prefab.
    /// </summary>
    private Storage storage;

    /// <summary>
    /// Only one hand set exists, so FindHandsPrefab matches as long as handsSetupPrefab keeps the
    /// value Awake gives it.
    /// </summary>
    public HandsEnum hands = HandsEnum.Millitary;
    /// <summary>
    /// Index into Start's name and controller arrays, so it must lie in 0..16; it must also equal
    /// the active weapon's type, because LoadWeapon builds its only RifflePrefabSetup under that
    /// key and FindRiffleSkeleton otherwise returns null.
    /// </summary>
    public int rifleSetup;

    public State state = State.loading;
    public RifflePrefabSetup[] rifflePrefabSetupArray;
    public HandsSetupPrefab handsSetupPrefab;

    private GameObject riflePrefab;
    private GameObject handsPrefab;
    /// <summary>
    /// Controller chosen in Start and copied onto HandsAnimator by LoadHands; separate from the
    /// public HandsAnimator field.
    /// </summary>
    private RuntimeAnimatorController handsAnimator;

    [HideInInspector]
    public Animator HandsAnimator;
    [HideInInspector]
    public Animator RifleAnimator;

    public Rifle currentRifle;

    /// <summary>
    /// Both set during Start by LoadRifle and LoadHands; Update waits for both before marking the
    /// weapon ready.
    /// </summary>
    bool handsLoaded;
    bool rifleLoaded;

    Transform CaseSpawnpoint;

    /// <summary>
    /// Set by FindRiffleSkeleton and read by FindRifflePart, so the skeleton lookup must happen
    /// first.
    /// </summary>
    RifflePrefabSetup currentRps;

    /// <summary>
    /// Starts at the matched rifle's capacity and is refilled only when a reload's RiflePrepear
    /// finishes while still reloading.
    /// </summary>
    public int ammoCount;

    private Vector3 meshScale = new Vector3(1, 1, 1);

    [HideInInspector]
    public AudioClip[] shotSounds;
    [HideInInspector]
    public AudioClip reloadSound;
    [HideInInspector]
    public AudioClip reloadMagazineSound;

    /// <summary>
    /// Ratio of base to current attribute values, computed in LoadWeapon; base 2 over current 1
    /// gives 2, so a value above 1 means the current value is below the base.
    /// </summary>
    [HideInInspector]
    public double reloadSoundSpeed;
    [HideInInspector]
    public double reloadMagazineSoundSpeed;

    /// <summary>
    /// LoadWeapon runs before the hands setup is built; both are in place before Start, which reads
    /// them.
    /// </summary>
    void Awake()
    {
        LoadWeapon();

        handsSetupPrefab = new HandsSetupPrefab();
        handsSetupPrefab.hands = HandsEnum.Millitary;
        handsSetupPrefab.prefab = Hands.hands.model;
        handsSetupPrefab.prefab.SetActive(true);
    }

    /// <summary>
    /// Picks the first non-null camo texture whose name contains the tuning's name, leaving tex
    /// null if none does, then processes every model object of the active weapon.
    /// </summary>
    void SetupTexture()
    {
        Weapon weapon = Weapons.GetActiveWeapon();

        Texture tex = null;
        Tunings.BundleOptions bundle = Tunings.GetTuningBundle(
            Tunings.TuningGroups.WeaponCamo,
            weapon.type,
            weapon.camo_type
        );

        Tunings.Tuning tuning = Tunings.GetTuning(
            Tunings.TuningGroups.WeaponCamo,
            weapon.type,
            weapon.camo_type
        );

        foreach (Texture2D t in bundle.tex2D)
        {
            if (t == null)
                continue;
            if (t.name.Contains(tuning.name))
            {
                tex = t;
                break;
            }
        }

        foreach (GameObject go in weapon.bundleOptions.gameModel)
        {
            // Each model object is reset, kept across scene loads and hidden; LoadWeapon shows the
            // ones it wants again.
            SniperArena.ResetShader(go);
            
            DontDestroyOnLoad(go);
            go.SetActive(false);

            // Only objects tagged WeaponPart get the texture, on their own renderer and on every
            // child IterateChildren visits.
            if (go.tag == "WeaponPart")
            {
                if (go.renderer != null && go.renderer.material != null)
                {
                    go.renderer.material.SetTexture("_MainTex", tex);
                }

                GalreNor.Unity.Utils.GameObjectUtil.IterateChildren(go, delegate(GameObject oo) {
                    if (oo.renderer != null && oo.renderer.material != null)
                    {
                        oo.renderer.material.SetTexture("_MainTex", tex);
                    }
                }, true);
            }
        }
    }

    /// <summary>
    /// Rebuilds rifflePrefabSetupArray as a single entry keyed by the active weapon's type, so
    /// FindRiffleSkeleton can only match that type.
    /// </summary>
    public void LoadWeapon()
    {
        Weapon weapon = Weapons.GetActiveWeapon();

        SetupTexture();

        // Меняем модельки

        rifflePrefabSetupArray = new RifflePrefabSetup[1];
        
        Debug.Log(Weapons.GetActiveWeapon().type);
        rifflePrefabSetupArray[0] = new RifflePrefabSetup();
        rifflePrefabSetupArray[0].rifleSetup = Weapons.GetActiveWeapon().type;

        int count = 0;

        // SetupTexture hid every model object; this loop shows all except names containing Bipod
        // and counts them all. If several are tagged WeaponSkeleton, the last one wins.
        foreach (GameObject go in weapon.bundleOptions.gameModel)
        {
            if (!go.name.Contains("Bipod"))
            {
                go.SetActive(true);
            }

            if (go.tag == "WeaponSkeleton")
            {
                rifflePrefabSetupArray[0].skeleton = go;
            }
            count++;
        }

        // Sized to the total object count, but only WeaponPart objects are stored, packed from
        // index 0; the remaining slots stay null.
        rifflePrefabSetupArray[0].parts = new GameObject[count];

        count = 0;

        foreach (GameObject go in weapon.bundleOptions.gameModel)
        {
            if (go.tag == "WeaponPart")
            {
                rifflePrefabSetupArray[0].parts[count] = go;
                count++;
            }
        }

        reloadSoundSpeed = weapon.baseAttributes.fireSpeed / weapon.attributes.fireSpeed;
        reloadMagazineSoundSpeed = weapon.baseAttributes.reloadSpeed / weapon.attributes.reloadSpeed;

        // Reset is skipped when no WeaponsSetupForGame instance exists.
        if (WeaponsSetupForGame.Instance != null)
        {
            WeaponsSetupForGame.Instance.Reset();
        }
    }

    void Start()
    {
        // Order matters here: currentRifle must be found before LoadRifle builds Core and Bolt
        // names, and FindRiffleSkeleton must set currentRps before LoadRifle looks up parts.
        storage = GetComponent<Storage>();

        // Определяем оружие
        string[] rifleSetupNames = { "AS50", "AWM", "Barret", "Cheytac", "L42Enfield", "M21", "PGM", "PSG1", "SR25", "SVD", "Vyhlop", "ORSIS", "DSR50", "TRAC300", "Vyhlop2", "Barret2", "PGM2" };
        RuntimeAnimatorController[] handsControllerArray = {
                                                              storage.AS50HandsController,
                                                              storage.AWMHandsController,
                                                              storage.BarretHandsController,
                                                              storage.CheytacHandsController,
                                                              storage.L42EnfieldHandsController,
                                                              storage.M21HandsController,
                                                              storage.PGMHandsController,
                                                              storage.PSG1HandsController,
                                                              storage.SR25HandsController,
                                                              storage.SVDHandsController,
                                                              storage.VyhlopHandsController,
                                                              storage.OrsisHandsController,
                                                              storage.DSR50HandsController,
                                                              storage.TRAC300HandsController,
                                                              storage.Vyhlop2HandsController,
                                                              storage.Barret2HandsController,
                                                              storage.PGM2HandsController
                                                          };
        // The two arrays are parallel, so rifleSetup 1 selects "AWM" together with
        // AWMHandsController.
        string currentRifleName = rifleSetupNames[rifleSetup];
        handsAnimator = handsControllerArray[rifleSetup];

        // Vyhlop2, Barret2 and PGM2 use their base rifle's sounds, so realName maps them for
        // lookups only; currentRifleName keeps the variant for the rifle search.
        string realName = currentRifleName;
        
        if (currentRifleName == "Vyhlop2")
            realName = "Vyhlop";

        if (currentRifleName == "Barret2")
            realName = "Barret";

        if (currentRifleName == "PGM2")
            realName = "PGM";

        // Определяем звуки
        shotSounds = new AudioClip[3];

        shotSounds[0] = Sounds.weapon.GetSound(realName + "_shot");
        shotSounds[1] = Sounds.weapon.GetSound(realName + "_shot_2");
        shotSounds[2] = Sounds.weapon.GetSound(realName + "_shot_3");

        // Only these six names load a _reload clip; for the rest reloadSound keeps whatever value
        // it already had.
        if (realName == "AWM" || realName == "Cheytac" || realName == "L42Enfield" || realName == "PGM" || realName == "ORSIS" || realName == "DSR50")
            reloadSound = Sounds.weapon.GetSound(realName + "_reload");

        reloadMagazineSound = Sounds.weapon.GetSound(realName + "_reload_magazine");

        // Определяем патроны
        for (int i = 0; i < storage.RiflesArray.Count; i++)
        {
            // Exact-name linear search; setting i to Count ends the loop at the first match. With
            // no match, currentRifle and ammoCount keep their earlier values.
            Rifle rifle = (Rifle)storage.RiflesArray[i];

            if (rifle.name == currentRifleName)
            {
                currentRifle = rifle;
                ammoCount = rifle.ammoCount;

                i = storage.RiflesArray.Count;
            }
        }

        // Создаем модельки
        riflePrefab = FindRiffleSkeleton(rifleSetup);
        handsPrefab = FindHandsPrefab(hands);

        LoadRifle();
        LoadHands();
    }

    /// <summary>
    /// Returns null unless h equals the stored hands value; LoadHands needs a non-null result.
    /// </summary>
    GameObject FindHandsPrefab(HandsEnum h)
    {
        if (handsSetupPrefab.hands == h)
            return handsSetupPrefab.prefab;

        return null;
    }

    /// <summary>
    /// Returns the skeleton of the first setup whose key equals rS and records that setup in
    /// currentRps; with no match it returns null and leaves currentRps unchanged.
    /// </summary>
    GameObject FindRiffleSkeleton(int rS)
    {
        foreach (RifflePrefabSetup rps in rifflePrefabSetupArray)
        {
            if (rps.rifleSetup == rS)
            {
                currentRps = rps;
                return rps.skeleton;
            }

        }

        return null;
    }

    /// <summary>
    /// Returns the first part whose name, with "(Clone)" removed, contains p as a substring, so
    /// "Stock_01(Clone)" matches p "Stock_01".
    /// </summary>
    GameObject FindRifflePart(string p)
    {
        foreach (GameObject part in currentRps.parts)
        {
            if (part.name.Replace("(Clone)", string.Empty).Contains(p))
            {
                return part;
            }
        }

        return null;
    }

    /// <summary>
    /// Snaps the skeleton onto this object at unit scale, then attaches each part to its
    /// WeaponContainer.
    /// </summary>
    void LoadRifle()
    {
        riflePrefab.transform.position = transform.position;
        riflePrefab.transform.rotation = transform.rotation;
        riflePrefab.transform.parent = transform;
        riflePrefab.transform.localScale = meshScale;
        riflePrefab.name = "Player_Rifle";
        RifleAnimator = riflePrefab.GetComponent<Animator>();

        // Requires a WeaponCaseSpawnpoint under the skeleton; DropCase spawns cases at its
        // position.
        CaseSpawnpoint = riflePrefab.GetComponentInChildren<WeaponCaseSpawnpoint>().gameObject.transform;

        WeaponContainer[] weaponContainerArray = riflePrefab.GetComponentsInChildren<WeaponContainer>();

        GameObject[] gos = new GameObject[weaponContainerArray.Length];

        for (int i = 0; i < weaponContainerArray.Length; i++)
        {
            // Container names map to part names: with rifle AWM, "Core_Container" looks up
            // "AWM_Core", while "Stock_Container" looks up "Stock_01".
            string part_name = weaponContainerArray[i].name.Replace("_Container", string.Empty);

            if (part_name == "Core" || part_name == "Bolt") {
                gos[i] = FindRifflePart(currentRifle.name + "_" + part_name);
            } else {
                gos[i] = FindRifflePart(part_name + "_01");
            }

            // Assigning a parent keeps the world pose and changes the local values, so the part's
            // local position and rotation are saved and restored after reparenting, keeping its
            // original offset inside the container.
            Vector3 tempPosition = gos[i].transform.localPosition;
            Quaternion tempRotation = gos[i].transform.localRotation;

            gos[i].transform.parent = weaponContainerArray[i].transform;
            gos[i].transform.localScale = meshScale;
            gos[i].transform.localPosition = tempPosition;
			gos[i].transform.localRotation = tempRotation;
        }

        rifleLoaded = true;
    }

    /// <summary>
    /// Same placement as LoadRifle, then installs the controller picked in Start.
    /// </summary>
    void LoadHands()
    {
        handsPrefab.transform.position = transform.position;
        handsPrefab.transform.rotation = transform.rotation;
        handsPrefab.transform.parent = transform;
        handsPrefab.transform.localScale = meshScale;
        handsPrefab.name = "Player_Hands";
        HandsAnimator = handsPrefab.GetComponent<Animator>();
        HandsAnimator.runtimeAnimatorController = handsAnimator;
        handsLoaded = true;
    }

    /// <summary>
    /// speed is the time in seconds the action should take; RiflePrepear waits exactly that long
    /// before returning to ready.
    /// </summary>
    public void Shoot(float speed)
    {
        if (state == State.ready)
        {
            if (ammoCount > 0)
            {
                // While zoomed, the Idle reset and shoot triggers are skipped, but the speed
                // change, state change and case drop still happen.
                if (!HandsAnimator.GetBool("ZoomBool") && !RifleAnimator.GetBool("ZoomBool"))
                {
                    HandsAnimator.Play("Idle");
                    RifleAnimator.Play("Idle");
                    HandsAnimator.SetTrigger("ShootTrigger");
                    RifleAnimator.SetTrigger("ShootTrigger");
                }

                // The formula reduces to shootDelay / speed: shootDelay 1.5 with speed 0.75 runs
                // the Animators at 2, so the clip ends together with the wait.
                HandsAnimator.speed = (0.001f * currentRifle.shootDelay) / speed * 1000;
                RifleAnimator.speed = (0.001f * currentRifle.shootDelay) / speed * 1000;
                state = State.shooting;
                StartCoroutine("RiflePrepear", speed);

                if (currentRifle.type == Rifle.Type.auto)
                {
                    DropCase();
                }
            }
            else
            {
                Debug.Log("Out of ammo, reload needed!");
            }
        } 
        else if (state == State.reloading && ammoCount > 0)
        {
            // A reload can be cut short only while rounds remain: stopping the pending
            // RiflePrepear keeps it from refilling ammo or resetting the state, and firing starts
            // at once.
            StopCoroutine("RiflePrepear");

            HandsAnimator.speed = (0.001f * currentRifle.shootDelay) / speed * 1000;
            RifleAnimator.speed = (0.001f * currentRifle.shootDelay) / speed * 1000;

            HandsAnimator.SetTrigger("ShootTrigger");
            RifleAnimator.SetTrigger("ShootTrigger");
            
            state = State.shooting;
            StartCoroutine("RiflePrepear", speed);

            if (currentRifle.type == Rifle.Type.auto)
            {
                DropCase();
            }

            Debug.Log("Instant switch!");
        }
    }

    /// <summary>
    /// Gated only on zoom, not on state; RiflePrepear refills ammoCount after speed seconds if the
    /// state is still reloading then.
    /// </summary>
    public void Reload(float speed)
    {
        if (!HandsAnimator.GetBool("ZoomBool") && !RifleAnimator.GetBool("ZoomBool")) 
        {
            HandsAnimator.SetTrigger("ReloadTrigger");
            RifleAnimator.SetTrigger("ReloadTrigger");
            
            HandsAnimator.speed = (0.001f * currentRifle.reloadDelay) / speed * 1000;
            RifleAnimator.speed = (0.001f * currentRifle.reloadDelay) / speed * 1000;

            state = State.reloading;
            
            StartCoroutine("RiflePrepear", speed);
        }
    }

    /// <summary>
    /// Only from ready; the state stays unchanged, and OnZoomEndCoroutine clears the zoom flag and
    /// speed after speed seconds.
    /// </summary>
    public void ZoomIn(float speed)
    {
        if (state == State.ready)
        {
            HandsAnimator.SetBool("ZoomBool", true);
            RifleAnimator.SetBool("ZoomBool", true);

            HandsAnimator.speed = (0.001f * currentRifle.zoomDelay) / speed * 1000;
            RifleAnimator.speed = (0.001f * currentRifle.zoomDelay) / speed * 1000;

            StartCoroutine("OnZoomEndCoroutine", speed);
        }
    }

    IEnumerator OnZoomEndCoroutine(float speed)
    {
        yield return new WaitForSeconds(speed);

        HandsAnimator.speed = 1f;
        RifleAnimator.speed = 1f;

        HandsAnimator.SetBool("ZoomBool", false);
        RifleAnimator.SetBool("ZoomBool", false);
    }

    /// <summary>
    /// Runs the loading-to-ready switch once, setting PlayerLoaded on both Animators in the same
    /// frame.
    /// </summary>
    void Update()
    {
        if (state == State.loading)
            if (handsLoaded && rifleLoaded)
            {
                HandsAnimator.SetBool("PlayerLoaded", true);
                RifleAnimator.SetBool("PlayerLoaded", true);
                state = State.ready;
            }
    }

    /// <summary>
    /// Shared end step for shooting and reloading: after delay it refills ammo only if still
    /// reloading, restores normal animation speed and sets ready. It is started by name so Shoot
    /// can stop it.
    /// </summary>
    public IEnumerator RiflePrepear(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (state == State.reloading)
        {
            ammoCount = currentRifle.ammoCount;
        }

        if (HandsAnimator != null)
        {
            HandsAnimator.speed = 1;
        }

        if (RifleAnimator != null)
        {
            RifleAnimator.speed = 1;
        }
        state = State.ready;
    }

    /// <summary>
    /// Needs storage from Start and CaseSpawnpoint from LoadRifle.
    /// </summary>
    public void DropCase()
    {
        Instantiate(storage.CasePrefab, CaseSpawnpoint.position, CaseSpawnpoint.rotation);
    }

}
