// Stands in for NGUI's NGUITools: UI sound playback, the active check and the parent search helper.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    static GameObject mSoundObject;

    /// <summary>UI sound volume, 0 to 1, kept in PlayerPrefs ("Sound"; 1 until set).</summary>
    public static float soundVolume
    {
        get { return PlayerPrefs.GetFloat("Sound", 1f); }
        set
        {
            if (soundVolume != value)
            {
                PlayerPrefs.SetFloat("Sound", value);
            }
        }
    }

    public static AudioSource PlaySound(AudioClip clip)
    {
        return PlaySound(clip, 1f, 1f);
    }

    public static AudioSource PlaySound(AudioClip clip, float volume)
    {
        return PlaySound(clip, volume, 1f);
    }

    /// <summary>
    /// Plays the clip at volume times soundVolume on the shared UI sound object and returns the
    /// source playing it (a free one, so sounds can overlap); null when there is no clip or the
    /// volume comes to 0.01 or less.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        volume *= soundVolume;
        if (clip == null || volume <= 0.01f)
        {
            return null;
        }

        if (mSoundObject == null)
        {
            mSoundObject = new GameObject("_NGUISound");
            Object.DontDestroyOnLoad(mSoundObject);
        }

        AudioSource source = null;
        foreach (AudioSource s in mSoundObject.GetComponents<AudioSource>())
        {
            if (!s.isPlaying)
            {
                source = s;
                break;
            }
        }
        if (source == null)
        {
            source = mSoundObject.AddComponent<AudioSource>();
        }

        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = false;
        source.Play();
        return source;
    }

    /// <summary>Active and in an active hierarchy.</summary>
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>The component on the object, else on the nearest parent having one; null if none does.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        T comp = go.GetComponent<T>();
        Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }
}
