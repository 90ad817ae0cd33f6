/*
 * Runs the loading screen between menu and match. It downloads each asset bundle in a fixed chain,
 * stores the results in shared static holders, then joins or creates a room on the socket server
 * and loads the match scene. Awake first clears cached weapon models, unused camo textures and
 * menu sounds, and it fixes which weapon the rest of the chain serves. Start subscribes the
 * handlers and begins the chain. Each download's completion handler stores its assets, marks them
 * DontDestroyOnLoad so they survive the scene switch, and starts the next download: camo, weapon,
 * default camo, hands, case, enemy, game sounds, weapon sounds, environment, level bundle, then
 * matchmaking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Matchmaking : MonoBehaviour
{
    /// <summary>
    /// Found by name in Start. If it stays null, Start returns early, so no download or matchmaking
    /// runs, and OnDestroy skips unsubscribing.
    /// </summary>
    private SocketServer ss;
    /// <summary>
    /// Number of the loading tip picked by ShowTipOfTheDay; tipKey is the localization key built
    /// from it.
    /// </summary>
    private int tipIndex;
    private string tipKey;

    public tk2dTextMesh tipText;
    public tk2dTextMesh loadingText;
    public tk2dTextMesh stepText;
    public tk2dUIProgressBar progressBar;

    public LoadingBundle weaponsLoading;

    public LoadingBundle handsLoading;
    public LoadingBundle caseLoading;
    public LoadingBundle enemyLoading;

    public LoadingBundle environmentLoading;
    public LoadingBundle gameSoundLoading;
    public LoadingBundle weaponSoundLoading;
    public LoadingBundle weaponCamoLoading;

    public LoadingLevelBundle levelLoading; 

    /// <summary>
    /// Active weapon captured in Awake. Every later step reads its type, camo, name and bundle
    /// options, so it must be set before ClearWeaponCamo or any download runs.
    /// </summary>
    Weapon weapon;

    private void Awake()
    {
        // Marks the user as not loaded when the loading screen starts.
        SAUser.user_loaded = false;
        // Drops references to menu weapon and helmet models so the match downloads fresh copies.
        foreach (Weapon w in Weapons.weapons)
        {
            if(w.bundleOptions.model != null)
            {
                w.bundleOptions.model = null;
            }
        }
        foreach (Helmet h in Helmets.helmets)
        {
            if(h.bundleOptions.model != null)
            {
                h.bundleOptions.model = null;
            }
        }

        Weapon weapon = Weapons.GetActiveWeapon();
        this.weapon = weapon;
        // For tunings of other weapon types, every camo texture is destroyed and its list emptied.
        // For the active weapon, ClearWeaponCamo keeps only the textures of the selected camo. The
        // true argument lets DestroyImmediate remove asset objects, not only scene instances.
        foreach (Tunings.TuningBundle b in Tunings.tuningsbundle)
        {
            if(b.itemType != weapon.type)
            {
                if(b.bundleOptions.tex2D.Count != 0)
                {
                    for (int i = 0,imax = b.bundleOptions.tex2D.Count; i < imax; i++)
                    {
                        if (b.bundleOptions.tex2D[i] != null)
                        {
                            DestroyImmediate(b.bundleOptions.tex2D[i], true);
                        }
                    }
                    b.bundleOptions.tex2D.Clear();
                }
            }
            else
            {
                ClearWeaponCamo(b.bundleOptions);
            }
        }

        // Menu sounds are destroyed and the list is cleared, because the chain later fills
        // Sounds.game and Sounds.weapon for the match.
        for (int i = 0, imax = Sounds.menu.sounds.Count; i < imax; i++)
        {
            if (Sounds.menu.sounds[i] != null)
            {
                DestroyImmediate(Sounds.menu.sounds[i],true);
            }
        }
        Sounds.menu.sounds.Clear();
    }

    /// <summary>
    /// Destroys every texture whose name lacks the active weapon's CamoName and sets its slot to
    /// null. The list keeps its length, so indexes stay stable and later readers must skip nulls.
    /// Example: with slots named "A_Desert" and "A_Forest" and CamoName "Forest", slot 0 is
    /// destroyed and nulled, and the list stays two long. It reads the weapon field, so it may only
    /// run after Awake has set it.
    /// </summary>
    private void ClearWeaponCamo(Tunings.BundleOptions bundle)
    {
        for (int j = 0, jmax = bundle.tex2D.Count; j < jmax; j++)
        {
            if (bundle.tex2D[j] == null)
            {
                bundle.tex2D[j] = null;
                continue;
            }
            if (!bundle.tex2D[j].name.Contains(weapon.CamoName))
            {
                if (bundle.tex2D[j] != null)
                {
                    DestroyImmediate(bundle.tex2D[j], true);
                }
                bundle.tex2D[j] = null;
            }
        }
    }

    /// <summary>
    /// Socket events drive matchmaking after the downloads finish, and each bundle event moves the
    /// download chain forward. All handlers must be attached before DownloadWeaponCamo starts the
    /// chain.
    /// </summary>
    private void Start() 
    {
        try
        {
            // GameObject.Find returns null when nothing has that name. GetComponent then throws,
            // and the catch logs the error and stops setup.
            ss = GameObject.Find("SocketServer").GetComponent<SocketServer>();
        }
        catch
        {
            Debug.LogError("Socket Server not found");
            return;
        }

        ss.OnGameFinded += OnGameFinded;
        ss.OnJoinedToGame += OnJoinedToGame;

        weaponsLoading.OnDownloadedGO += OnWeaponsDownloaded;

        handsLoading.OnDownloadedGO += OnHandsDownloaded;
        caseLoading.OnDownloadedGO += OnCaseDownloaded;
        enemyLoading.OnDownloadedGO += OnEnemyDownloaded;

        gameSoundLoading.OnDownloadedAC += OnDownloadedGameSound;
        weaponSoundLoading.OnDownloadedAC += OnDownloadedWeaponSound;

        weaponCamoLoading.OnDownloadedTex2D += OnWeaponCamoDownloaded;

        environmentLoading.OnDownloadedGO += OnEnvironmentDownloaded;

        levelLoading.onDownloadComplete += OnLevelDownloaded;

        DownloadWeaponCamo();

        ShowTipOfTheDay();
    }

    /// <summary>
    /// Counts consecutive keys LOADINGTIP_1, LOADINGTIP_2 and so on, up to 99, stopping at the
    /// first missing one. It then picks one at random. The integer Random.Range excludes its upper
    /// bound. Example: if tips 1 to 3 exist and 4 is missing, loadingTipMax ends at 4 and the pick
    /// is 1, 2 or 3.
    /// </summary>
    void ShowTipOfTheDay()
    {
        int loadingTipMax = 1;
        for(int i = 1; i < 100; i++)
        {
            if(Localization.GetWord("LOADINGTIP_" + i) == null)
            {
                break;
            }
            else
            {
                loadingTipMax++;
            }
        }
        tipIndex = UnityEngine.Random.Range(1,loadingTipMax);

        tipKey = "LOADINGTIP_" + tipIndex;
        tipText.text = Localization.GetTranslationForWord(Localization.GetWord(tipKey));
    }

    /// <summary>
    /// Final step of the chain. Battle modes 2 and 3 load the scene directly with no room search.
    /// Other modes create a new room when the active helmet's aero tuning has the special
    /// "NEW_GAME" or "JOKER", and otherwise search for an existing room.
    /// </summary>
    private void FindGame(SniperArena.GameNames map)
    {
        if (SniperArena.battle_mode == 2 || SniperArena.battle_mode == 3)
            StartCoroutine("LoadLevel");
        else
        {
            Helmet helmet = Helmets.GetActiveHelmet();
            // An aero_type of 0 skips the tuning lookup and goes straight to FindGameRoom.
            if (helmet.aero_type != 0)
            {
                Tunings.Tuning curr_helmetaero = Tunings.GetTuning(Tunings.TuningGroups.HelmetAero, helmet.type, helmet.aero_type);
                if (curr_helmetaero != null)
                {
                    string special = curr_helmetaero.special;
                    if (special == "NEW_GAME"
                        || special == "JOKER")
                    {
                        ss.CreateGameRoom(map, SniperArena.battle_mode);
                        return;
                    }
                }
            }

            ss.FindGameRoom(map, SniperArena.battle_mode);
        }
    }

    /// <summary>
    /// A failed room search falls back to creating a room for the same map and mode. A success does
    /// nothing here, because loading waits for OnJoinedToGame.
    /// </summary>
    private void OnGameFinded(bool isSuccess)
    {
        if (!isSuccess)
        {
            if (SniperArena.APP_DEBUGMODE)
                Debug.Log("Try to create game");

            ss.CreateGameRoom(SniperArena.gametoload, SniperArena.battle_mode);
        }
    }

    /// <summary>
    /// When the join succeeds, the scene loads, except in modes 2 and 3, which FindGame has already
    /// sent to LoadLevel. When the join fails, modes 2 and 3 return to the Menu scene and other
    /// modes search again. Repeated failures keep looping through FindGameRoom.
    /// </summary>
    private void OnJoinedToGame(bool isSuccess)
    {
        if (isSuccess)
        {
            if (SniperArena.APP_DEBUGMODE)
                Debug.Log("Start loading level");
            if (SniperArena.battle_mode != 2 && SniperArena.battle_mode != 3)
                StartCoroutine("LoadLevel");
        }
        else
        {
            if (SniperArena.battle_mode == 2 || SniperArena.battle_mode == 3)
                Application.LoadLevel("Menu");
            else
                ss.FindGameRoom(SniperArena.gametoload, SniperArena.battle_mode);
        }
    }

    /// <summary>
    /// Coroutine that maps the chosen map to its scene name and loads it asynchronously. While
    /// loading, it copies progress into the bar once per frame. An unmatched map only logs an error
    /// and leaves level empty.
    /// </summary>
    private IEnumerator LoadLevel()
    {
        string level = string.Empty;
        switch (SniperArena.gametoload)
        {
            case SniperArena.GameNames.Map01: level = "Game"; break;
            case SniperArena.GameNames.Map02: level = "Game2"; break;
            case SniperArena.GameNames.Map03: level = "Game3"; break;
            case SniperArena.GameNames.Map04: level = "Game4"; break;
            case SniperArena.GameNames.Map05: level = "Game5"; break;
            case SniperArena.GameNames.Map06: level = "Game6"; break;
			case SniperArena.GameNames.Map07: level = "Game7"; break;
            case SniperArena.GameNames.Map08: level = "Game8"; break;
            default: Debug.LogError("Map can't be recognized"); break;
        }

        AsyncOperation async = Application.LoadLevelAsync(level);
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAME"));
        // Yielding 0 waits one frame per pass. The bar is forced to 1 after isDone, since the last
        // progress value read may be below 1.
        do
        {
            progressBar.Value = async.progress;
            yield return 0;
        } while (!async.isDone);

        progressBar.Value = 1f;

        async = null;
    }

    /// <summary>
    /// First download. The handler is added to DownloadComplete before DownloadCamo is called, so
    /// completion reaches DownloadWeapons. The selected camo_type of the active weapon is
    /// requested.
    /// </summary>
    private void DownloadWeaponCamo()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("CAMO_LOADING"));
        loadingText.Commit();
        WeaponCamoDownloader.Instance.DownloadComplete += DownloadWeapons;
        WeaponCamoDownloader.Instance.DownloadCamo(weapon.type, weapon.camo_type);
    }

    /// <summary>
    /// Called after the weapon model arrives. It moves the DownloadComplete subscription from
    /// DownloadWeapons to DownloadHands, so finishing this camo 0 request advances the chain to
    /// hands instead of downloading the weapon again.
    /// </summary>
    private void DownloadDefaultCamo()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("CAMO_LOADING"));
        loadingText.Commit();
        WeaponCamoDownloader.Instance.DownloadComplete -= DownloadWeapons;
        WeaponCamoDownloader.Instance.DownloadComplete += DownloadHands;
        WeaponCamoDownloader.Instance.DownloadCamo(weapon.type, 0);
    }

    /// <summary>
    /// Removes its own subscription first, so the camo downloader's later completions don't start
    /// the weapon download a second time. It requests the weapon bundle by the weapon's name and
    /// bundle version, and OnWeaponsDownloaded continues the chain.
    /// </summary>
    private void DownloadWeapons()
    {
        WeaponCamoDownloader.Instance.DownloadComplete -= DownloadWeapons;
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEWEAPONS"));
        loadingText.Commit();

        LoadingBundle.FormData weaponNameData = new LoadingBundle.FormData
        {
            label = "weaponName",
            value = weapon.name
        };

        weaponsLoading.formData = new LoadingBundle.FormData[]
        {
            weaponNameData
        };
        weaponsLoading.version = weapon.bundleOptions.version;
		weaponsLoading.Download();
    }

    /// <summary>
    /// Looks up the camo tuning for the active weapon's type and camo_type. It takes the first
    /// non-null texture whose name contains that tuning's name and sets it as _MainTex on every
    /// renderer under models tagged "WeaponPart". If no texture matches, materials are left
    /// unchanged. It expects weapon.bundleOptions.gameModel to be filled, so OnWeaponsDownloaded
    /// assigns it just before calling this.
    /// </summary>
    private void SetupTexture()
    {
        Texture texture = null;
        Tunings.BundleOptions bundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo, weapon.type, weapon.camo_type);
        Tunings.Tuning t = Tunings.GetTuning(Tunings.TuningGroups.WeaponCamo, weapon.type, weapon.camo_type);
        foreach (Texture2D tex2d in bundle.tex2D)
        {
            if (tex2d == null)
                continue;
            if (tex2d.name.Contains(t.name))
            {
                texture = tex2d;
                break;
            }
        }

        foreach (GameObject obj in weapon.bundleOptions.gameModel)
        {
            DontDestroyOnLoad(obj);
            if(obj.tag == "WeaponPart")
            {
                Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
                foreach (Renderer rend in renderers)
                {
                    if (rend.material != null && texture != null)
                    {
                        rend.material.SetTexture("_MainTex", texture);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requests the "Military" hands bundle at the version ServerData gives. OnHandsDownloaded
    /// stores the model and calls DownloadCase.
    /// </summary>
    private void DownloadHands()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEHANDS"));
        loadingText.Commit();

        LoadingBundle.FormData handsNameData = new LoadingBundle.FormData
        {
            label = "handsName",
            value = "Military"
        };
        handsLoading.formData = new LoadingBundle.FormData[] 
        {
            handsNameData
        };
        handsLoading.version = ServerData.HANDS_BUNDLE_VERSION;
        handsLoading.Download();
    }

    /// <summary>
    /// Requests the case bundle. OnCaseDownloaded stores it on the active weapon and calls
    /// DownloadEnemy.
    /// </summary>
    private void DownloadCase()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMECASE"));
        loadingText.Commit();
        LoadingBundle.FormData caseNameData = new LoadingBundle.FormData
        {
            label = "caseName",
            value = "Case"
        };
        caseLoading.formData = new LoadingBundle.FormData[]
        {
            caseNameData
        };
        caseLoading.version = ServerData.CASE_BUNDLE_VERSION;
        caseLoading.Download();
    }

    /// <summary>
    /// Requests the enemy bundle. OnEnemyDownloaded sorts the poses and calls DownloadGameSound.
    /// </summary>
    private void DownloadEnemy()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEENEMY"));
        LoadingBundle.FormData enemyNameData = new LoadingBundle.FormData
        {
            label = "enemyName",
            value = "Enemy"
        };
        enemyLoading.formData = new LoadingBundle.FormData[]
        {
            enemyNameData
        };
        enemyLoading.version = ServerData.ENEMY_BUNDLE_VERSION;
        enemyLoading.Download();
    }

    /// <summary>
    /// Requests the game sounds bundle. Its handler replaces Sounds.game.sounds and calls
    /// DownloadWeaponSound.
    /// </summary>
    private void DownloadGameSound()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMESOUNDS"));
        loadingText.Commit();
        LoadingBundle.FormData soundNameData = new LoadingBundle.FormData
        {
            label = "soundName",
            value = "GameSounds"
        };

        gameSoundLoading.formData = new LoadingBundle.FormData[]
        {
            soundNameData
        };
        gameSoundLoading.version = ServerData.GAME_SOUNDS_BUNDLE_VERSION;
        gameSoundLoading.Download();
    }

    /// <summary>
    /// Requests the weapon sounds bundle. Its handler replaces Sounds.weapon.sounds and calls
    /// DownloadEnvironment.
    /// </summary>
    private void DownloadWeaponSound()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_WEAPONSOUNDS"));
        loadingText.Commit();
        LoadingBundle.FormData soundNameData = new LoadingBundle.FormData
        {
            label = "soundName",
            value = "WeaponSounds"
        };

        weaponSoundLoading.formData = new LoadingBundle.FormData[]
        {
            soundNameData
        };
        weaponSoundLoading.version = ServerData.WEAPON_SOUNDS_BUNDLE_VERSION;
		weaponSoundLoading.Download();
    }

    /// <summary>
    /// The enum's "g" format gives the member name, for example "Map03", which is sent as mapName.
    /// Maps 01, 02, 03 and 05 download an environment bundle first at the version ServerData
    /// reports for that name, and OnEnvironmentDownloaded then calls DownloadLevelBundle. Maps 04,
    /// 06, 07 and 08 go straight to DownloadLevelBundle.
    /// </summary>
    private void DownloadEnvironment()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEMAP"));
        LoadingBundle.FormData environmentNameData = new LoadingBundle.FormData
        {
            label = "mapName",
            value = SniperArena.gametoload.ToString("g")
        };

        environmentLoading.formData = new LoadingBundle.FormData[]
        {
            environmentNameData
        };
        switch (SniperArena.gametoload)
        {
            case SniperArena.GameNames.Map01:
                environmentLoading.version = ServerData.GetBundleVersion(SniperArena.GameNames.Map01.ToString("g"));
                environmentLoading.Download();
                break;
            case SniperArena.GameNames.Map02:
                environmentLoading.version = ServerData.GetBundleVersion(SniperArena.GameNames.Map02.ToString("g"));
                environmentLoading.Download();
                break;
            case SniperArena.GameNames.Map03:
                environmentLoading.version = ServerData.GetBundleVersion(SniperArena.GameNames.Map03.ToString("g"));
                environmentLoading.Download();
                break;
            case SniperArena.GameNames.Map04:
            case SniperArena.GameNames.Map06:
            case SniperArena.GameNames.Map07:
            case SniperArena.GameNames.Map08:
                DownloadLevelBundle();
                break;
            case SniperArena.GameNames.Map05:
                environmentLoading.version = ServerData.GetBundleVersion(SniperArena.GameNames.Map05.ToString("g"));
                environmentLoading.Download();
                break;
            default: Debug.LogError("Map can't be recognized"); break;
        }
    }

    /// <summary>
    /// Only the first downloaded object is used. It becomes the map prefab of the matching
    /// GameEnvironment entry, its children tagged "Ground" get their shader reset, and it is kept
    /// across the scene load but deactivated until the match scene uses it.
    /// </summary>
    private void OnEnvironmentDownloaded(List<GameObject> gameobjects)
    {
        switch (SniperArena.gametoload)
        {
            case SniperArena.GameNames.Map01:
                GameEnvironment.environmentGame.mapPrefab = gameobjects[0];
                break;
            case SniperArena.GameNames.Map02:
                GameEnvironment.environmentGame2.mapPrefab = gameobjects[0];
                break;
            case SniperArena.GameNames.Map03:
                GameEnvironment.environmentGame3.mapPrefab = gameobjects[0];
                break;
            case SniperArena.GameNames.Map04:
                break;
            case SniperArena.GameNames.Map05:
                GameEnvironment.environmentGame5.mapPrefab = gameobjects[0];
                break;
            default: Debug.LogError("Map can't be recognized"); break;
        }

        GalreNor.Unity.Utils.GameObjectUtil.IterateChildren(gameobjects[0], (go) =>
        {
            if (go.tag == "Ground")
                SniperArena.ResetShaderOnlyThis(go);
        }, true);

        DontDestroyOnLoad(gameobjects[0]);
        gameobjects[0].SetActive(false);

        DownloadLevelBundle();
    }

    /// <summary>
    /// Builds the level request from the map name. For example, "Map04" becomes "level_04" through
    /// Substring(3). If the scene can already be streamed, it invokes onDownloadComplete directly,
    /// which Start subscribed to OnLevelDownloaded, so matchmaking starts either way.
    /// </summary>
    private void DownloadLevelBundle()
    {
        loadingText.text = Localization.GetTranslationForWord(Localization.GetWord("LOADING_GAMEMAP"));
        levelLoading.zendActionName = "/index/getgameenvironment";
        string mapName = SniperArena.gametoload.ToString("g");
        LoadingLevelBundle.LevelFormData levelData = new LoadingLevelBundle.LevelFormData
        {
            label = "mapName",
            value = "level_" + mapName.Substring(3) //"level_01"
        };
        levelLoading.levelFormData = new LoadingLevelBundle.LevelFormData[]
        {
            levelData
        };

        switch (SniperArena.gametoload)
        {
            case SniperArena.GameNames.Map01:
                levelLoading.version = 11;
                if (!Application.CanStreamedLevelBeLoaded("Game"))
                {
                    levelLoading.DownloadLevel();
                }
                else
                {
                    levelLoading.onDownloadComplete();
                }
                break;
            case SniperArena.GameNames.Map02:
                levelLoading.version = 22;
                if (!Application.CanStreamedLevelBeLoaded("Game2"))
                {
                    levelLoading.DownloadLevel();
                }
                else
                {
                    levelLoading.onDownloadComplete();
                }
                break;
            case SniperArena.GameNames.Map03:
                levelLoading.version = 33;
                if (!Application.CanStreamedLevelBeLoaded("Game3"))
                {
                    levelLoading.DownloadLevel();
                }
                else
                {
                    levelLoading.onDownloadComplete();
                }
                break;
            case SniperArena.GameNames.Map04:
                levelLoading.version = 44;
                if (!Application.CanStreamedLevelBeLoaded("Game4"))
                {
                    levelLoading.DownloadLevel();
                }
                else
                {
                    levelLoading.onDownloadComplete();
                }
                break;
            case SniperArena.GameNames.Map05:
                levelLoading.version = 55;
                if (!Application.CanStreamedLevelBeLoaded("Game5"))
                {
                    levelLoading.DownloadLevel();
                }
                else
                {
                    levelLoading.onDownloadComplete();
                }
                break;
            case SniperArena.GameNames.Map06:
            case SniperArena.GameNames.Map07:
            case SniperArena.GameNames.Map08:
                // For these maps the scene name comes from Substring(4). For example, "Map07"
                // becomes "7", which gives "Game7", matching the names used in LoadLevel.
                if (!Application.CanStreamedLevelBeLoaded("Game" + mapName.Substring(4)))
                {
                    levelLoading.DownloadLevel();
                }
                else
                {
                    levelLoading.onDownloadComplete();
                }
                break;
            default: Debug.LogError("Map can't be recognized"); break;
        }
    }

    /// <summary>
    /// Bridge from the level bundle's completion to matchmaking for the current map.
    /// </summary>
    private void OnLevelDownloaded()
    {
        FindGame(SniperArena.gametoload);
    }

    private void OnDownloadedWeaponSound(List<AudioClip> audioClips)
    {
        Sounds.weapon.sounds = audioClips;
        DownloadEnvironment();
    }

    private void OnDownloadedGameSound(List<AudioClip> audioClips)
    {
        Sounds.game.sounds = audioClips;
        DownloadWeaponSound();
    }

    /// <summary>
    /// Each object is matched by a name fragment to the lying, sitting or standing enemy prefab,
    /// and matched objects get their shader reset. Every object, matched or not, is kept across the
    /// scene load.
    /// </summary>
    private void OnEnemyDownloaded(List<GameObject> gameobjects)
    {
        foreach(GameObject obj in gameobjects)
        {
            if (obj.name.Contains("Enemy_Lying"))
            {
                SniperArena.ResetShader(obj);
                EnemyCharacter.enemy.lyingPrefab = obj;
            }
            else if (obj.name.Contains("Enemy_Sit"))
            {
                SniperArena.ResetShader(obj);
                EnemyCharacter.enemy.sitPrefab = obj;
            }
            else if (obj.name.Contains("Enemy_Stand"))
            {
                SniperArena.ResetShader(obj);
                EnemyCharacter.enemy.standPrefab = obj;
            }
            DontDestroyOnLoad(obj);
        }
        DownloadGameSound();
    }

    /// <summary>
    /// Takes the first object as the active weapon's case model, resets its shader, keeps it across
    /// the load and hides it until the match scene uses it.
    /// </summary>
    private void OnCaseDownloaded(List<GameObject> gameobjects)
    {
        SniperArena.ResetShader(gameobjects[0]);
        weapon.bundleOptions.caseModel = gameobjects[0];
        DontDestroyOnLoad(gameobjects[0]);
        gameobjects[0].SetActive(false);
        DownloadEnemy();
    }

    /// <summary>
    /// Takes the first object as the shared hands model, prepared the same way as the case.
    /// </summary>
    private void OnHandsDownloaded(List<GameObject> gameobjects)
    {
        SniperArena.ResetShader(gameobjects[0]);
        Hands.hands.model = gameobjects[0];
        DontDestroyOnLoad(gameobjects[0]);
        gameobjects[0].SetActive(false);
        DownloadCase();
    }

    /// <summary>
    /// Stores all downloaded objects as the weapon's game models and applies the selected camo
    /// through SetupTexture. Each object then gets its shader reset, is kept across the load and is
    /// deactivated. For "WeaponPart" objects, the current _MainTex of the object and of its
    /// children is written to weapon.noCamoTexture one renderer after another, so the last renderer
    /// visited sets the final value. Finally DownloadDefaultCamo continues the chain.
    /// </summary>
    private void OnWeaponsDownloaded(List<GameObject> gameobjects)
    {
        weapon.bundleOptions.gameModel = gameobjects;
        SetupTexture();
        foreach (GameObject obj in weapon.bundleOptions.gameModel)
        {
            SniperArena.ResetShader(obj);
            DontDestroyOnLoad(obj);
            obj.SetActive(false);

            if(obj.tag == "WeaponPart")
            {
                Tunings.BundleOptions camobundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo,weapon.type);
                if (obj.renderer != null && obj.renderer.material != null)
                {
                    Texture tex = new Texture();
                    foreach (Texture2D tex2d in camobundle.tex2D)
                    {
                        if (tex2d == null)
                            continue;
                        if (tex2d.name.Contains(weapon.CamoName))
                        {
                            tex = tex2d;
                            break;
                        }
                    }
                    weapon.noCamoTexture = obj.renderer.material.GetTexture("_MainTex");
                }

                GalreNor.Unity.Utils.GameObjectUtil.IterateChildren(obj, (go) =>
                {
                    if (go.renderer != null && go.renderer.material != null)
                    {
                        Texture tex = new Texture();
                        foreach (Texture2D tex2d in camobundle.tex2D)
                        {
                            if (tex2d == null)
                                continue;
                            if (tex2d.name.Contains(weapon.CamoName))
                            {
                                tex = tex2d;
                                break;
                            }
                        }
                        weapon.noCamoTexture = go.renderer.material.GetTexture("_MainTex");
                    }
                }, true);
            }
        }

        DownloadDefaultCamo();
    }

    /// <summary>
    /// Replaces the camo texture list for the active weapon's type with the downloaded textures.
    /// ClearWeaponCamo then destroys and nulls the entries that don't belong to the selected camo,
    /// and DownloadWeapons is called.
    /// </summary>
    private void OnWeaponCamoDownloaded(List<Texture2D> objects)
    {
        Tunings.BundleOptions bundle = Tunings.GetTuningBundle(Tunings.TuningGroups.WeaponCamo,weapon.type);
        bundle.tex2D = objects;
        ClearWeaponCamo(bundle);
        DownloadWeapons();
    }

    /// <summary>
    /// Detaches the socket server handlers so its events no longer reach this destroyed component.
    /// The bundle loader subscriptions are not removed here.
    /// </summary>
    private void OnDestroy() 
    { 
        if(ss != null)
        {
            ss.OnGameFinded -= OnGameFinded;
            ss.OnJoinedToGame -= OnJoinedToGame;
        }
    }
}
