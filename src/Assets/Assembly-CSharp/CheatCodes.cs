/*
 * Collects typed characters each frame into a command buffer and runs a debug action when Enter or
 * Return arrives, then appends the command to a history list and clears the buffer. Backspace
 * trims the buffer, and every other character is appended to it. Most commands read or change
 * game-wide static state: money, stamina, the server link, chat, weapons and data tables. Up and
 * Down arrow keys move an index through the history and copy the selected entry back into the
 * buffer so it can be edited or submitted again. The component persists across scene loads, so the
 * buffer and history survive scene changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheatCodes : MonoBehaviour
{
    /// <summary>
    /// Text typed so far; it is emptied after each submit and overwritten when the arrow keys pick
    /// a history entry.
    /// </summary>
    public string cheatcode;
    /// <summary>
    /// Every submitted command in submit order, including ones that matched nothing and empty
    /// submits.
    /// </summary>
    public List<string> history = new List<string>();
    /// <summary>
    /// Current position in history for arrow-key browsing; each submit resets it to the newest
    /// entry.
    /// </summary>
    private int index;

    void Awake()
    {
        // Only in play mode is the object marked to survive scene loads.
        if (Application.isPlaying)
            GameObject.DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // Input.inputString holds all characters typed since the last frame, so several keystrokes
        // in one frame are handled in the order they were typed.
        char[] stampinput = Input.inputString.ToCharArray();
        foreach (char c in stampinput)
        {
            if (c == "\b"[0])
            {
                // Backspace on an empty buffer does nothing, which keeps Substring from receiving
                // a negative length.
                if (cheatcode.Length != 0)
                    cheatcode = cheatcode.Substring(0, cheatcode.Length - 1);
            }
            else if (c == "\n"[0] || c == "\r"[0])
            {
                Debug.Log("User entered cheat code: " + cheatcode);

                // Looked up once per submit; only the stamina commands use it, and they fall back
                // to the static Stamina.Value when no MenuStamina exists in the scene.
                MenuStamina ms = GameObject.FindObjectOfType(typeof(MenuStamina)) as MenuStamina;

                // Exact matches are tried first; the default branch handles commands that carry a
                // prefix character or a '#' argument.
                switch (cheatcode)
                {
                    case "costs":
                        {
                            Debug.Log(
                                "STAMINA_RESTORE_COST: " + ServerData.STAMINA_RESTORE_COST.ToString() +
                                "\nRESPAWN_COST_TYPE1: " + ServerData.RESPAWN_COST_TYPE1.ToString() +
                                "\nRESPAWN_COST_TYPE2:" + ServerData.RESPAWN_COST_TYPE2.ToString()
                            );
                            break;
                        }
                    case "ammolevel":
                        {
                            Debug.Log(
                                "Ammo level: " + AmmoLevel.AMMOLEVEL.ToString() +
                                "\nWeapon level: " + AmmoLevel.WEAPONLEVEL.ToString() +
                                "\nHelmet level:" + AmmoLevel.HELMETLEVEL.ToString()
                            );
                            break;
                        }
                    case "quit":
                        {
                            SocketServerLink.GetServer().ForceReloadApp();
                            break;
                        }
                    case "clean":
                        {
                            Caching.CleanCache();
                            break;
                        }
                    case "givemedollars":
                        {
                            Money.Dollars += 1000000;
                            Debug.Log("Added 1 000 000 dollars");
                            break;
                        }
                    case "emptymoney":
                        {
                            Money.Cry = 0;
                            Money.Dollars = 0;
                            Debug.Log("All money reset");
                            break;
                        }
                    case "givemecrystals":
                        {
                            Money.Cry += 1000000;
                            Debug.Log("Added 1 000 000 crystals");
                            break;
                        }
                    case "givememoney":
                        {
                            Money.Cry += 1000000;
                            Money.Dollars += 1000000;
                            Debug.Log("Added 1 000 000 crystals");
                            break;
                        }
                    case "logprogress":
                        {
                            // Reports the final entry of the experience table and of the title
                            // table by indexing Length - 1.
                            Debug.Log("Last level exp: " + Experience.levels[Experience.levels.Length - 1] + "\nLast title rankpoints: " + Title.titles[Title.titles.Length - 1].rankpoints);
                            break;
                        }
                    case "givemestamina":
                        {
                            if (ms != null)
                            {
                                // With a menu present the change goes through
                                // MenuStamina.AddStamina; otherwise the static value is
                                // incremented directly.
                                ms.AddStamina(1);
                            }
                            else
                            {
                                Stamina.Value++;
                            }
                            Debug.Log("Added 1 stamina");
                            break;
                        }
                    case "killme":
                        {
                            SocketServerLink.Instance.KillMe();
                            Debug.Log("Kill myself cheat");
                            break;
                        }
                    case "emptystamina":
                        {
                            if (ms != null)
                            {
                                // Subtracting the full maxValue takes any value between 0 and
                                // maxValue to zero or below; for example, 3 with maxValue 5
                                // becomes AddStamina(-5).
                                ms.AddStamina(-Stamina.maxValue);
                            }
                            else
                            {
                                Stamina.Value -= Stamina.maxValue;
                            }
                            Debug.Log("Stamina empty");
                            break;
                        }
                    case "lock":
                        {
                            GameLooking gl = GameObject.FindObjectOfType(typeof(GameLooking)) as GameLooking;
                            if (gl != null)
                            {
                                // Flips lockCursor between true and false on each use.
                                if (gl.lockCursor)
                                    gl.lockCursor = false;
                                else
                                    gl.lockCursor = true;

                                Debug.Log("Lock cursor switch");
                            }
                            else
                            {
                                Debug.Log("Game Looking not found");
                            }
                            break;
                        }
                    case "gamechat":
                        {
                            Debug.Log(GameChat.words[0].translation);
                            break;
                        }
                    default:
                        {
                            // Uses Contains rather than StartsWith, so the branches below are
                            // tested in order and the first match wins; for example, "#hello
                            // series" goes to this branch rather than chat.
                            if (cheatcode.Contains("series"))
                            {
                                try
                                {
                                    // "series#3" splits into ["series", "3"], and element 1 is
                                    // parsed as the index into Series.series; a missing part, a
                                    // non-number or an out-of-range index throws, and the catch
                                    // logs the syntax hint.
                                    string[] seria = cheatcode.Split(new char[1] { '#' });
                                    Debug.Log("Serial: " + Series.series[System.Convert.ToInt32(seria[1])].type.ToString("g"));
                                    Debug.Log("Rankpoints: " + Series.series[System.Convert.ToInt32(seria[1])].rankpoints.ToString());
                                    Debug.Log("Experience: " + Series.series[System.Convert.ToInt32(seria[1])].experience.ToString());
                                    Debug.Log("Dollars: " + Series.series[System.Convert.ToInt32(seria[1])].dollars.ToString());
                                    Debug.Log("Crystals: " + Series.series[System.Convert.ToInt32(seria[1])].crystals.ToString());
                                }
                                catch
                                {
                                    Debug.LogWarning("Cheatcode syntax error. Try \"series#{index}\" without {}");
                                }
                            }
                            else if (cheatcode.Contains("weaponcamo"))
                            {
                                // "weaponcamo#5" sets the active weapon's camo_type to 5 and its
                                // remaining uses to 99; there is no catch here, so a missing or
                                // non-numeric argument throws out of Update.
                                string[] cmd = cheatcode.Split(new char[1] { '#' });
                                Weapons.GetActiveWeapon().camo_type = System.Convert.ToInt32(cmd[1]);
                                Weapons.GetActiveWeapon().camo_leftuses = 99;
                                Debug.Log("Active weapon camo: " + Weapons.GetActiveWeapon().camo_type.ToString("g"));
                            }
                            else if (cheatcode.Contains("wcb_"))
                            {
                                // Calls the OnTuningBuyed handler directly with TuningResponse.OK,
                                // the active weapon's type, and the number after '#' as the third
                                // argument.
                                string[] cmd = cheatcode.Split(new char[1] { '#' });
                                if (SocketServerLink.Instance.OnTuningBuyed != null)
                                    SocketServerLink.Instance.OnTuningBuyed((int)TuningResponse.OK,
                                        Weapons.GetActiveWeapon().type, System.Convert.ToInt32(cmd[1]));
                            }
                            else if (cheatcode.StartsWith("~"))
                            {
                                // Single-character prefixes control chat: '~' enters the resource
                                // room, '!' enters the clan room, '@' leaves, and '#' sends a
                                // message.
                                SocketServerLink.Instance.ChatEnter((int)GameChat.RoomTypes.RESOURCE);
                            }
                            else if (cheatcode.StartsWith("!"))
                            {
                                SocketServerLink.Instance.ChatEnter((int)GameChat.RoomTypes.CLAN);
                            }
                            else if (cheatcode.StartsWith("@"))
                            {
                                SocketServerLink.Instance.ChatLeave();
                            }
                            else if (cheatcode.StartsWith("#"))
                            {
                                // Substring(1) drops the leading '#', so "#hi" sends "hi".
                                SocketServerLink.Instance.ChatSendMsg(cheatcode.Substring(1));
                            }
                            else
                            {
                                Debug.Log("Nothing happend");
                            }
                            break;
                        }
                }
                history.Add(cheatcode);
                // Pointing index at the newest entry makes the next Up or Down start from the
                // latest command.
                index = history.Count - 1;
                cheatcode = string.Empty;
            }
            else
            {
                cheatcode += c;
            }
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            try
            {
                // Up moves toward newer entries and stops at the newest; with an empty history,
                // history[0] throws and the catch logs the message only in debug mode.
                if (index + 1 < history.Count)
                    index++;
                cheatcode = history[index];
            }
            catch
            {
                if (SniperArena.APP_DEBUGMODE)
                    Debug.Log("Cheat index null");
            }
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            // Down moves toward older entries and stops at 0.
            if (index - 1 >= 0)
                index--;
            // Guards the empty-history case: index 0 is not less than a count of 0, so the buffer
            // is left unchanged.
            if (index < history.Count)
                cheatcode = history[index];
        }
    }
}
