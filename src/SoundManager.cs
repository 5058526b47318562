/*
 * Keeps three pools of AudioSources: one for scene music, one for one-shot effects and one for
 * ambience. The SoundSetting created in Awake hands the pools over through InitWithAudioSources.
 * Each music or ambience play call moves to the next source in its pool. Each frame, Update fades
 * that new source up and every other source in the pool down, which gives a crossfade. Effects
 * rotate through their pool as PlayOneShot calls. Mute flags drive three AudioMixer parameters and
 * are mirrored to ClientSetting, while volume values drive AudioListener.volume, the fx source
 * volumes and the music crossfade target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SoundManager : Singleton<SoundManager>
{
    /// <summary>
    /// Sources chosen by the last PlayBg and PlayAmbient calls; the crossfade raises these and
    /// lowers the rest of their pools, and does nothing while they are null.
    /// </summary>
    private AudioSource bgCurrentSource;
    private AudioSource ambientCurrentSource;
    /// <summary>
    /// Assigned in Awake and again by InitWithAudioSources; every clip lookup, scene lookup, mixer
    /// write and crossfade duration is read from it.
    /// </summary>
    private SoundSetting setting;
    private bool isMuted = false;
    private bool isFxMuted = false;
    private bool isBgMuted = false;

    /// <summary>
    /// Set only by InitWithAudioSources, so the pools are taken once and any later call returns at
    /// once.
    /// </summary>
    private bool isInit = false;

    private AudioClip savedClip;

    /// <summary>
    /// Every source of the three pools in the order music, fx, ambience, filled once during
    /// initialisation.
    /// </summary>
    List<AudioSource> allSourceList = new List<AudioSource>();

    List<AudioSource> bgSourceList = new List<AudioSource>();
    /// <summary>
    /// Starting at -1 makes the first NextBgSource pick index 0; fxIndex and ambientIndex work the
    /// same way.
    /// </summary>
    int bgIndex = -1;

    List<AudioSource> fxSourceList = new List<AudioSource>();
    int fxIndex = -1;

    List<AudioSource> ambientSourceList = new List<AudioSource>();
    int ambientIndex = -1;

    float masterVolume = 1.0f;
    float bgVolume = 1.0f;
    float fxVolume = 1.0f;

    /// <summary>
    /// Target volume for the ambient crossfade, replaced by the volumeScale of each PlayAmbient
    /// call.
    /// </summary>
    float ambientVolumeScale = 1.0f;

    protected SoundManager()
    {
    }

    public AudioClip SavedClip
    {
        get { return this.savedClip; }
    }

    public bool IsInit
    {
        get { return this.isInit; }
    }

    public bool IsMuted
    {
        get { return this.isMuted; }
        set
        {
            // The mute and volume setters act only on a real change, so assigning the current
            // value neither saves settings nor touches the mixer or sources.
            if (this.isMuted != value)
            {
                this.isMuted = value;
                this.UpdateMute();
            }
        }
    }

    public bool IsFxMuted
    {
        get { return this.isFxMuted; }
        set
        {
            if (this.isFxMuted != value)
            {
                this.isFxMuted = value;
                this.UpdateMute();
            }
        }
    }

    public bool IsBgMuted
    {
        get { return this.isBgMuted; }
        set
        {
            if (this.isBgMuted != value)
            {
                this.isBgMuted = value;
                this.UpdateMute();
            }
        }
    }

    public float MasterVolume
    {
        get { return this.masterVolume; }
        set
        {
            if (this.masterVolume != value)
            {
                this.masterVolume = value;
                this.UpdateVolume();
            }
        }
    }

    public float BgVolume
    {
        get { return this.bgVolume; }
        set
        {
            if (this.bgVolume != value)
            {
                this.bgVolume = value;
                this.UpdateVolume();
            }
        }
    }

    public float FxVolume
    {
        get { return this.fxVolume; }
        set
        {
            if (this.fxVolume != value)
            {
                this.fxVolume = value;
                this.UpdateVolume();
            }
        }
    }

    /// <summary>
    /// Its Init passes the SoundSetting's AudioSources back through InitWithAudioSources, so the
    /// pools exist before Start plays the first scene music.
    /// </summary>
    void Awake()
    {
        GameObject settingPrefab = Resources.Load<GameObject>("SoundSetting");

        setting = Util.CreatePrefab<SoundSetting>(settingPrefab, this.transform);
        setting.Init();
    }

    /// <summary>
    /// Mute flags are applied to the mixer before the first scene track starts.
    /// </summary>
    void Start()
    {
        LoadSetting();
        PlaySceneBg();
    }

    public void Init()
    {

    }

    /// <summary>
    /// A null array leaves that pool as its existing empty list. Music sources get priority 0 and
    /// start at volume 0, so the first one chosen fades in through UpdateCrossfade. Fx and ambience
    /// sources start at volume 1.
    /// </summary>
    public void InitWithAudioSources(SoundSetting setting,
                                     AudioSource[] bgSourceList,
                                     AudioSource[] fxSourceList,
                                     AudioSource[] ambientSourceList)
    {
        if (this.IsInit)
            return;

        this.setting = setting;
        if (bgSourceList != null)
        {
            this.bgSourceList = bgSourceList.ToList();
        }

        if (fxSourceList != null)
        {
            this.fxSourceList = fxSourceList.ToList();
        }

        if (ambientSourceList != null)
        {
            this.ambientSourceList = ambientSourceList.ToList();
        }

        this.allSourceList.AddRange(this.bgSourceList);
        this.allSourceList.AddRange(this.fxSourceList);
        this.allSourceList.AddRange(this.ambientSourceList);

        this.isInit = true;

        foreach (AudioSource source in this.bgSourceList)
        {
            source.priority = 0;
        }

        foreach (AudioSource source in this.bgSourceList)
        {
            source.volume = 0;
        }

        foreach (AudioSource source in this.fxSourceList)
        {
            source.volume = 1;
        }

        foreach (AudioSource source in this.ambientSourceList)
        {
            source.volume = 1;
        }


    }

    /// <summary>
    /// Saves first, then writes each of the three mixer parameters as maxMixerVolume when unmuted
    /// or minMixerVolume when muted; the master, music and fx flags are applied independently.
    /// </summary>
    void UpdateMute()
    {
        this.SaveSetting();

        float masterValue = this.setting.maxMixerVolume;
        if (this.IsMuted)
        {
            masterValue = this.setting.minMixerVolume;
        }
        this.setting.masterMixer.SetFloat(this.setting.mixerMasterVolumeKey, masterValue);

        float bgValue = this.setting.maxMixerVolume;
        if (this.IsBgMuted)
        {
            bgValue = this.setting.minMixerVolume;
        }
        this.setting.masterMixer.SetFloat(this.setting.mixerBgVolumeKey, bgValue);

        float fxValue = this.setting.maxMixerVolume;
        if (this.IsFxMuted)
        {
            fxValue = this.setting.minMixerVolume;
        }
        this.setting.masterMixer.SetFloat(this.setting.mixerFxVolumeKey, fxValue);
    }

    /// <summary>
    /// Assigns the fields directly rather than through the properties, so UpdateVolume runs exactly
    /// once even when nothing changed.
    /// </summary>
    public void SetVolume(float masterVolume, float bgVolume, float fxVolume)
    {
        this.masterVolume = masterVolume;
        this.bgVolume = bgVolume;
        this.fxVolume = fxVolume;

        this.UpdateVolume();
    }

    /// <summary>
    /// Music volume is not set here; it acts as the crossfade target in UpdateBgCrossFade each
    /// frame. While IsMuted or IsFxMuted is on, new values are only stored and reach the listener
    /// and fx sources on a later call made while both are off.
    /// </summary>
    void UpdateVolume()
    {
        if (IsMuted)
            return;

        if (IsFxMuted)
            return;

        AudioListener.volume = this.MasterVolume;

        foreach (AudioSource fxSource in this.fxSourceList)
        {
            fxSource.volume = this.FxVolume;
        }
    }

    AudioSource NextBgSource()
    {
        if (this.bgSourceList == null || this.bgSourceList.Count == 0)
            return null;

        // With two sources the picks go 0, 1, 0, 1, so each new track lands on the source the
        // previous one is fading away from; with one source the same source is restarted and
        // nothing crossfades.
        this.bgIndex = (this.bgIndex + 1) % this.bgSourceList.Count;
        return this.bgSourceList[this.bgIndex];
    }

    /// <summary>
    /// Unity calls this after a scene load, so each scene gets its own music and ambience.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        this.PlaySceneBg();
    }

    /// <summary>
    /// Save scene background music for later used
    /// </summary>
    public void SaveSceneBg()
    {
        // Cleared first so that, with no current music source, SavedClip reads null rather than an
        // older clip.
        this.savedClip = null;
        if (this.bgCurrentSource == null)
            return;

        this.savedClip = this.bgCurrentSource.clip;
    }

    /// <summary>
    /// base on the scene name on setting, play bg music or ambient
    /// </summary>
    /// <param name="sceneName">scene name - play bg on current scene if null</param>
    public void PlaySceneBg(string sceneName = null)
    {
        if (setting == null)
        {
            ConsoleLog.LogWarning("Missing Sound Setting");
            return;
        }

        string levelName = Application.loadedLevelName;
        if (sceneName != null)
            levelName = sceneName;

        // Scene keys are compared ignoring case, and the first matching entry wins.
        bool isFoundBg = false;
        foreach (KeyedAudioClip keyedAudioClip in this.setting.sceneBgClipList)
        {
            if (string.Equals(keyedAudioClip.key, levelName, StringComparison.InvariantCultureIgnoreCase))
            {
                this.PlayBg(keyedAudioClip.clip);

                isFoundBg = true;
                break;
            }
        }

        // With no match the pool still advances and plays a null clip, leaving the new current
        // source silent while the crossfade fades out the previous track.
        if (!isFoundBg)
        {
            this.PlayBg(null);
        }

        bool isFoundAmbient = false;
        foreach (KeyedAudioClip keyedAudioClip in this.setting.sceneAmbientClipList)
        {
            if (string.Equals(keyedAudioClip.key, levelName, StringComparison.InvariantCultureIgnoreCase))
            {
                this.PlayAmbient(keyedAudioClip.clip);

                isFoundAmbient = true;
                break;
            }
        }

        if (!isFoundAmbient)
        {
            this.PlayAmbient(null);
        }
    }

    public void PlayBg(AudioClip clip, bool loop = true)
    {
        AudioSource source = this.NextBgSource();

        // Recorded before the null check, so an empty pool leaves the current source null and the
        // crossfade skips it.
        this.bgCurrentSource = source;

        if (source == null)
        {
            ConsoleLog.LogWarning("SoundManager:Missing bg audio source");
            return;
        }

        source.clip = clip;
        source.loop = loop;

        source.Play();

        if (clip != null)
        {
            ConsoleLog.Log("Playing Bg:" + clip.name);
        }
    }

    AudioSource NextFxSource()
    {
        if (this.fxSourceList == null || this.fxSourceList.Count == 0)
            return null;

        AudioSource source = null;
        while (source == null)
        {
            // Null entries are passed over by moving on to the next index.
            this.fxIndex = (this.fxIndex + 1) % this.fxSourceList.Count;
            source = this.fxSourceList[this.fxIndex];
        }

        return source;
    }

    AudioClip GetClipFromKey(string key)
    {
        AudioClip clip = null;

        if (this.setting == null)
        {
            ConsoleLog.LogError("Missing Sound Setting");
            return null;
        }

        // No break, so when several entries share a key the last one wins; an unknown key returns
        // null and the callers then play nothing.
        foreach (KeyedAudioClip keyedClip in this.setting.fxClipList)
        {
            if (string.Equals(keyedClip.key, key, StringComparison.InvariantCultureIgnoreCase))
            {
                clip = keyedClip.clip;
            }
        }

        return clip;
    }

    public void PlayFx(string key, float volumeScale = 1f, float pitch = 1f)
    {
        var clip = this.GetClipFromKey(key);
        if (clip != null)
        {
            this.PlayFx(clip, volumeScale, pitch);
        }
    }

    public void PlayFx(AudioClip clip, float volumeScale = 1f, float pitch = 1f)
    {
        AudioSource source = this.NextFxSource();

        if (source == null)
        {
            ConsoleLog.Log("SoundManager:Missing fx audio source");
            return;
        }

        // Pitch belongs to the source, so it also affects one-shots still sounding on it;
        // PlayOneShot scales the clip by volumeScale on top of the source volume set from
        // FxVolume.
        source.pitch = pitch;

        source.PlayOneShot(clip, volumeScale);
    }

    AudioSource NextAmbientSource()
    {
        if (this.ambientSourceList == null || this.ambientSourceList.Count == 0)
            return null;

        this.ambientIndex = (this.ambientIndex + 1) % this.ambientSourceList.Count;
        return this.ambientSourceList[this.ambientIndex];
    }

    public void PlayAmbientFromKey(string key, bool loop, float volumeScale = 1.0f)
    {
        // Ambient clips requested by key come from fxClipList, the same list PlayFx uses.
        var clip = this.GetClipFromKey(key);
        if (clip != null)
        {
            this.PlayAmbient(clip, loop, volumeScale);
        }
    }

    public void PlayAmbient(AudioClip clip, bool loop = true, float volumeScale=1.0f)
    {
        // Stored before the source check, so it becomes the ambient crossfade target even when no
        // source is available.
        this.ambientVolumeScale = volumeScale;

        AudioSource source = this.NextAmbientSource();

        this.ambientCurrentSource = source;

        if (source == null)
        {
            ConsoleLog.LogWarning("SoundManager:Missing ambient audio source");
            return;
        }

        source.clip = clip;
        source.loop = loop;

        source.Play();
    }

    void Update()
    {
        this.UpdateBgCrossFade();
        this.UpdateAmbientCrossFade();
    }

    void UpdateBgCrossFade()
    {
        this.UpdateCrossfade(this.bgSourceList, this.bgCurrentSource, this.BgVolume);
    }

    void UpdateAmbientCrossFade()
    {
        this.UpdateCrossfade(this.ambientSourceList, this.ambientCurrentSource, this.ambientVolumeScale);
    }

    /// <summary>
    /// Each frame, every other non-null source in the pool drops by Time.unscaledDeltaTime /
    /// crossfadeDuration and loses its clip once it reaches zero, while the current source rises
    /// toward maxVolume. With crossfadeDuration 1 and 0.02 s frames the step is 0.02, so a full
    /// swap takes about 50 frames. Unscaled time keeps fades running when Time.timeScale is 0.
    /// </summary>
    void UpdateCrossfade(List<AudioSource> sources, AudioSource currentSource, float maxVolume)
    {
        if (currentSource == null || sources == null)
            return;

        float crossfadeDuration = 2f;
        if (this.setting != null)
        {
            crossfadeDuration = this.setting.crossfadeDuration;
        }

        float volumeDelta = Time.unscaledDeltaTime / crossfadeDuration;

        foreach (AudioSource source in sources)
        {
            if (source == currentSource || source == null)
                continue;

            if(source.volume <= 0)
            {
                source.clip = null;
                continue;
            }

            source.volume = Mathf.Clamp(source.volume - volumeDelta, 0, 1);
        }

        // maxVolume is also the clamp ceiling, so lowering BgVolume from 1 to 0.5 snaps the
        // current source to 0.5 on the next frame instead of fading.
        if (currentSource.volume != maxVolume)
        {
            currentSource.volume = Mathf.Clamp(currentSource.volume + volumeDelta, 0, maxVolume);
        }
    }

    #region save and load

    /// <summary>
    /// Writes the fields directly, bypassing the property setters, then applies both with one
    /// UpdateMute call; IsMuted is not read from ClientSetting.
    /// </summary>
    void LoadSetting()
    {
        this.isBgMuted = ClientSetting.Instance.IsMusicMuted;
        this.isFxMuted = ClientSetting.Instance.IsFxMuted;

        this.UpdateMute();
    }

    void SaveSetting()
    {
        ClientSetting.Instance.IsMusicMuted = this.isBgMuted;
        ClientSetting.Instance.IsFxMuted = this.isFxMuted;
    }
    #endregion save and load
}
