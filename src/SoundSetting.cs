/*
 * Inspector-configured component holding the three GameObjects whose AudioSources become
 * SoundManager's music, fx and ambience pools. It also holds the mixer with its exposed parameter
 * names, the muted and unmuted mixer levels, the crossfade time and the key-to-clip lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

public class SoundSetting : MonoBehaviour
{
    public GameObject bgSource;

    public GameObject effectSource;

    public GameObject ambientSource;

    public AudioMixer masterMixer;

    public float maxMixerVolume = 0;

    /// <summary>
    /// UpdateCrossfade divides frame time by this value; at 0 the step becomes infinite and a swap
    /// completes in one frame.
    /// </summary>
    [Range(0, 1)]
    public float crossfadeDuration = 1.0f;

    public string mixerMasterVolumeKey = "MasterVolume";

    public string mixerBgVolumeKey = "BGVolume";

    public string mixerFxVolumeKey = "EffectVolume";

    public float minMixerVolume = -80;

    public List<KeyedAudioClip> fxClipList = new List<KeyedAudioClip>();

    public List<KeyedAudioClip> sceneBgClipList = new List<KeyedAudioClip>();

    public List<KeyedAudioClip> sceneAmbientClipList = new List<KeyedAudioClip>();

    /// <summary>
    /// GetComponents collects every AudioSource on each object, so adding components grows that
    /// pool. If the manager already has pools, this copy destroys itself. Otherwise it persists
    /// across scene loads through DontDestroyOnLoad.
    /// </summary>
    public void Init()
    {
        if (SoundManager.Instance.IsInit)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.transform.gameObject);
        var bgSourceList = this.bgSource.GetComponents<AudioSource>();
        var fxSourceList = this.effectSource.GetComponents<AudioSource>();
        var ambientSourceList = this.ambientSource.GetComponents<AudioSource>();

        SoundManager.Instance.InitWithAudioSources(this, bgSourceList, fxSourceList, ambientSourceList);
    }
}

[Serializable]
public class KeyedAudioClip
{
    public string key;
    public AudioClip clip;
}
