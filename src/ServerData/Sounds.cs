/*
 * Keeps the global sound and music volume, restored from PlayerPrefs, and several bundles whose
 * clip lists are searched by name. Clips play either as one-shots at the world origin or on new
 * GameObjects named "Audio: " plus the clip name. Those GameObjects get a SoundsObj or MusicObj
 * marker, which lets the refresh methods re-apply the volume and lets StopSound find them by name.
 * Each bundle's sounds list must be assigned before any lookup by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Sounds
{
    /// <summary>
    /// Global multiplier for sound effects; it starts at 1 and is overwritten only when the "sound"
    /// PlayerPrefs key exists. volumeMusic works the same way with the "music" key.
    /// </summary>
    public static float volumeSound = 1f;
    public static float volumeMusic = 1f;

    /// <summary>
    /// The constructor stores only the number; the sounds list stays null until something assigns
    /// it.
    /// </summary>
    public static BundleOptions menu = new BundleOptions(1000002);
    public static BundleOptions gameMenu = new BundleOptions(1000306);
    public static BundleOptions game = new BundleOptions(1000105);
    public static BundleOptions weapon = new BundleOptions(1000203);
    /// <summary>
    /// The shared position for every PlayClipAtPoint call, which is the default vector, the world
    /// origin.
    /// </summary>
    static Vector3 vector3 = new Vector3();


    public static void SetupFromPrefsVolume()
    {
        if (PlayerPrefs.HasKey("sound"))
        {
            volumeSound = PlayerPrefs.GetFloat("sound");
        }
        if (PlayerPrefs.HasKey("music"))
        {
            volumeMusic = PlayerPrefs.GetFloat("music");
        }
    }

    /// <summary>
    /// Changes only objects that carry a SoundsObj marker; one-shots started through
    /// PlayClipAtPoint are not reached.
    /// </summary>
    public static void RefreshSoundsVolume()
    {
        SoundsObj[] soundsObjects = (SoundsObj[])UnityEngine.Object.FindObjectsOfType(typeof(SoundsObj));
        foreach(SoundsObj el in soundsObjects)
        {
            el.GetComponent<AudioSource>().volume = volumeSound;
        }
    }

    public static void RefreshMusicVolume()
    {
        MusicObj[] musicObjects = (MusicObj[])UnityEngine.Object.FindObjectsOfType(typeof(MusicObj));
        foreach (MusicObj el in musicObjects)
        {
            el.GetComponent<AudioSource>().volume = volumeMusic;
        }
    }

    public class BundleOptions
    {
        public int version;
        public List<AudioClip> sounds;

        public BundleOptions(int _version)
        {
            version = _version;
        }

        /// <summary>
        /// Searches for the first clip whose name matches exactly. If the sounds list is null, Find
        /// throws, and the catch returns null, which callers treat as "do nothing".
        /// </summary>
        public AudioClip GetSound(string clipName)
        {
            try
            {
                AudioClip sound = sounds.Find(x => x.name == clipName);
                if (sound == null)
                {
                    if(SniperArena.APP_DEBUGMODE) Debug.LogWarning("sound " + clipName + " not found");

                    // When the list exists but has no matching clip, a newly constructed AudioClip
                    // is returned instead of null, so the callers' null checks pass.
                    sound = new AudioClip();
                }
                return sound;
            }
            catch
            {
                if(SniperArena.APP_DEBUGMODE) Debug.LogError("Clip name " + clipName + "not found in sounds");
                return null;
            }
        }

        public void PlaySound(string clipName)
        {
            PlaySound(clipName, 1);
        }

        public void PlaySound(string clipName, float volume)
        {
            AudioClip sound = GetSound(clipName);
            if (sound != null)
            {
                // The requested volume is scaled by the global setting, for example 0.5 * 0.8
                // plays at 0.4.
                AudioSource.PlayClipAtPoint(sound, vector3, volume * volumeSound);
            }
        }

        public void PlaySound(AudioClip sound)
        {
            if (sound == null)
            {
                if(SniperArena.APP_DEBUGMODE) Debug.LogWarning("sound not found");
                return;
            }
            AudioSource.PlayClipAtPoint(sound, vector3, volumeSound);
        }

        /// <summary>
        /// The GameObject is tagged with MusicObj, so RefreshMusicVolume can find it later and
        /// reset its volume to volumeMusic; that reset drops the per-call volume factor.
        /// </summary>
        public void PlayMusic(string clipName, float volume)
        {
            AudioClip sound = GetSound(clipName);
            if (sound != null)
            {
                GameObject g = new GameObject("Audio: " + clipName);
                AudioSource aud = g.AddComponent<AudioSource>();
                aud.clip = sound;
                aud.loop = true;
                aud.volume = volume * volumeMusic;
                aud.Play();
                g.AddComponent<MusicObj>();
            }
        }

        public void PlaySoundLoop(string clipName, float volume)
        {
            AudioClip sound = GetSound(clipName);
            if (sound != null)
            {
                GameObject g = new GameObject("Audio: " + clipName);
                AudioSource aud = g.AddComponent<AudioSource>();
                aud.clip = sound;
                aud.loop = true;
                aud.volume = volume * volumeSound;
                aud.Play();
                g.AddComponent<SoundsObj>();
            }
        }

        public void StopSound(string clipName)
        {
            AudioClip sound = GetSound(clipName);
            if (sound != null)
            {
                // Finds an object only by the "Audio: " name prefix used by the play methods. Find
                // returns a single match, so when one clip is looping on several objects, each
                // call stops just one of them.
                GameObject g = GameObject.Find("Audio: " + clipName);
                if (g != null)
                {
                    AudioSource aud = g.GetComponent<AudioSource>();
                    aud.Stop();
                    GameObject.Destroy(g);
                }
            }
        }

        public void StopSound(GameObject go)
        {
            if (go != null)
            {
                AudioSource aud = go.GetComponent<AudioSource>();
                aud.Stop();
                GameObject.Destroy(go);
            }
        }

        public void PlaySoundDelayed(string clipName, float waitTime)
        {
            AudioClip sound = GetSound(clipName);
            if (sound != null)
            {
                GameObject g = new GameObject("Audio: " + clipName);
                AudioSource aud = g.AddComponent<AudioSource>();
                aud.clip = sound;
                aud.volume = volumeSound;
                aud.PlayDelayed(waitTime);
                g.AddComponent<SoundsObj>();
            }
        }

        /// <summary>
        /// Always returns the new GameObject, which the caller can later pass to
        /// StopSound(GameObject). If the lookup gives null, the object has no AudioSource.
        /// </summary>
        public GameObject PlaySoundDelayedGO(string clipName, float waitTime)
        {
            AudioClip sound = GetSound(clipName);
            GameObject g = new GameObject("Audio: " + clipName);
            if (sound != null)
            {
                AudioSource aud = g.AddComponent<AudioSource>();
                aud.clip = sound;
                aud.volume = volumeSound;
                aud.PlayDelayed(waitTime);
                g.AddComponent<SoundsObj>();
            }
            return g;
        }

        public void PlaySoundRandom(string[] clipsName)
        {
            // The int overload of Random.Range excludes its upper bound, so a 3-element array
            // yields 0, 1 or 2. An empty array gives no valid index.
            int clipId = UnityEngine.Random.Range(0, clipsName.Length);
            PlaySound(clipsName[clipId]);
        }

        public void PlaySoundRandom(string[] clipsName, float volume)
        {
            int clipId = UnityEngine.Random.Range(0, clipsName.Length);
            PlaySound(clipsName[clipId], volume);
        }

        /// <summary>
        /// Returns the chosen index so the caller knows which clip was scheduled. Playback goes
        /// through PlaySoundDelayed, which uses volumeSound.
        /// </summary>
        public int PlaySoundRandom(string[] clipsName, float volume, float waitTime)
        {
            int clipId = UnityEngine.Random.Range(0, clipsName.Length);
            PlaySoundDelayed(clipsName[clipId], waitTime);
            return clipId;
        }

        public void PlaySoundRandom(AudioClip[] clips)
        {
            int clipId = UnityEngine.Random.Range(0, clips.Length);
            PlaySound(clips[clipId]);
        }

        /// <summary>
        /// Takes the clip directly, with no lookup, and reads its name, so sound must not be null.
        /// A waitTime of 0 starts playback at once.
        /// </summary>
        public void PlaySoundPitch(AudioClip sound, float pitch, float waitTime = 0)
        {
            GameObject g = new GameObject("Audio: " + sound.name);
            AudioSource aud = g.AddComponent<AudioSource>();
            aud.clip = sound;
            aud.pitch = pitch;
            aud.volume = volumeSound;
            aud.PlayDelayed(waitTime);
            g.AddComponent<SoundsObj>();
        }
    }

    public enum SoundTypes
    {
        music, sound
    }
}
