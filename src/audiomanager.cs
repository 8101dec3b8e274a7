/*
 * Plays game audio through one looping background source and one one-shot UI source, both created
 * on persistent GameObjects by Initialize. It also adds sources to other GameObjects on demand and
 * tracks them in a list. ShieldVoice mutes or restores every tracked source, and the volume
 * setters store the values it restores. Named clips are loaded asynchronously by Utility.LoadAudio
 * and passed to the clip-based play methods in the callback. Initialize must run before
 * ShieldVoice or the volume setters, which use both sources without a null check.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    AudioSource m_source_bg = null;
    AudioSource m_source_ui = null;
    /// <summary>
    /// Name of the last requested background clip. PlayBgmByName compares against it to skip
    /// reloading, and ReleaseBgm builds the resource path from it.
    /// </summary>
    string m_bgm_name = string.Empty;
    /// <summary>
    /// Last clip handed to PlayBgm(AudioClip). PlayBgm() replays it, for example when
    /// SetPlayBgm(true) turns the BGM switch back on.
    /// </summary>
    AudioClip m_clip_bgm = null;

    /// <summary>
    /// Effect switch. When it is false, UI sounds and the two-argument, direct and immediate object
    /// sounds return without playing.
    /// </summary>
    bool m_play_audio_effect = true;
    /// <summary>
    /// BGM switch. Besides background music, it also gates the looping four-argument PlaySound
    /// overload.
    /// </summary>
    bool m_play_bgm = true;
    float m_source_bg_volume = 1.0f;
    float m_source_ui_volume = 1.0f;


    /// <summary>
    /// Holds the sources made by CreateAudioSource on other objects. An entry whose object was
    /// destroyed compares equal to null in Unity, and such entries are pruned only during
    /// ShieldVoice.
    /// </summary>
    List<AudioSource> m_audioSource_list = new List<AudioSource>();

    /// <summary>
    /// Set by ShieldVoice; sources started while it is on start muted.
    /// </summary>
    bool m_isShieldVoice = false;

    public void Initialize()
    {
        if (m_source_bg == null)
        {
            GameObject go = new GameObject("AudioSourceBackground");
            GameObject.DontDestroyOnLoad(go);
            m_source_bg = go.AddComponent<AudioSource>();
            m_source_bg.loop = true;
        }
        if (m_source_ui == null)
        {
            GameObject go = new GameObject("AudioSourceUI");
            GameObject.DontDestroyOnLoad(go);
            m_source_ui = go.AddComponent<AudioSource>();
            m_source_ui.loop = false;
        }
        // Clearing drops tracking of sources made earlier, so a later ShieldVoice no longer
        // reaches them.
        m_audioSource_list.Clear();
    }

    public void ShieldVoice(bool stat)
    {
        m_isShieldVoice = stat;
        if (stat)
        {
            m_source_bg.volume = 0.0f;
            m_source_ui.volume = 0.0f;
            // Walks backwards so RemoveAt does not shift entries not yet visited. For [A, null, B]
            // it mutes B, removes index 1, then mutes A.
            for(int i = m_audioSource_list.Count - 1; i >= 0; --i)
            {
                if(m_audioSource_list[i]!=null)
                    m_audioSource_list[i].volume = 0.0f;
                else
                    m_audioSource_list.RemoveAt(i);
            }
        }
        else
        {
            m_source_bg.volume = m_source_bg_volume;
            m_source_ui.volume = m_source_ui_volume;
            for (int i = m_audioSource_list.Count - 1; i >= 0; --i)
            {
                if (m_audioSource_list[i] != null)
                    m_audioSource_list[i].volume = m_source_ui_volume;
                else
                    m_audioSource_list.RemoveAt(i);
            }
        }
    }

    public void SetSourceBgVolume(float volume)
    {
        m_source_bg_volume = volume;
        m_source_bg.volume = volume;
    }

    public void SetScourceUIVolume(float volume)
    {
        m_source_ui_volume = volume;
        m_source_ui.volume = volume;
    }

    public float GetSourceUIVolume()
    {
        return m_source_ui_volume;
    }

    AudioSource CreateAudioSource(GameObject go)
    {
        // An AudioSource already on the object is reused, so two sounds on one object share a
        // source and the second clip replaces the first.
        AudioSource source = go.GetComponent<AudioSource>();
        if (source == null)
        {
            source = go.AddComponent<AudioSource>();
        }
        source.playOnAwake = false;
        // A source starts silent while muted, so a sound begun after ShieldVoice(true) stays
        // muted. The Contains check keeps the list free of duplicates.
        source.volume = m_isShieldVoice ? 0.0f : m_source_ui_volume;
        if (!m_audioSource_list.Contains(source))
        {
            m_audioSource_list.Add(source);
        }
        return source;
    }

    public void SetPlayBgm(bool play)
    {
        m_play_bgm = play;
        if (play)
        {
            // Play restarts the stored clip from its beginning.
            PlayBgm();
        }
        else if (m_source_bg != null)
        {
            m_source_bg.Stop();
        }
    }

    public void SetPlaySoundEffect(bool play)
    {
        m_play_audio_effect = play;
    }

    #region public BGM interface

    public void PlayBgm(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }
        m_clip_bgm = clip;
        PlayBgm();
    }

    public void PlayBgm()
    {
        if (m_source_bg != null && m_play_bgm && m_clip_bgm != null)
        {
            m_source_bg.clip = m_clip_bgm;
            // Volume is reapplied on every play, so the muted state or a changed stored volume
            // takes effect.
            m_source_bg.volume = m_isShieldVoice ? 0.0f : m_source_bg_volume;
            m_source_bg.Play();
        }
    }

    public void PlayBgmByName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        // When the name matches the last request, the stored clip is replayed without loading
        // again.
        if (m_bgm_name == name)
        {
            PlayBgm();
        }
        else
        {
            // The name is stored before the load finishes and cleared if loading fails, so a
            // later call with the same name retries the load.
            m_bgm_name = name;
            Utility.LoadAudio(name, delegate(Object obj)
            {
                if (obj == null)
                {
                    Logger.Error("-------- AudioManager PlayBgm load music error, name = {0}", name);
                    // Another name may have been requested while this load ran. The check keeps a
                    // failed older load from clearing the newer name.
                    if (m_bgm_name == name)
                    {
                        m_bgm_name = string.Empty;
                    }
                    return;
                }
                PlayBgm(obj as AudioClip);
            });
        }
    }

    public void StopBgm()
    {
        if (m_source_bg != null)
        {
            m_source_bg.Stop();
            m_source_bg.clip = null;
        }
        m_clip_bgm = null;
        // Because the name is cleared here, a ReleaseBgm call after StopBgm finds nothing to
        // release.
        m_bgm_name = string.Empty;
    }

    public void ReleaseBgm()
    {
        if (!string.IsNullOrEmpty(m_bgm_name))
        {
            // The path is the sound folder plus the name, e.g. "audios/" + "town" gives
            // "audios/town". The background source itself keeps playing.
            Singleton<ResourceCenter>.instance.Release(Setup.soundPath + m_bgm_name);
            m_bgm_name = string.Empty;
        }
    }
    #endregion

    #region public UI interface

    public void PlayUISound(AudioClip clip)
    {
        if (m_source_ui == null || clip == null || !m_play_audio_effect)
        {
            return;
        }
        // There is only one UI source, so a new UI sound cuts off whichever one is playing.
        m_source_ui.clip = clip;
        m_source_ui.Play();
    }

    public void PlayUISoundByName(string name)
    {
        Utility.LoadAudio(name, delegate(Object obj)
        {
            if (obj == null)
            {
                Logger.Error("-------- AudioManager PlayUISoundByName load music error, name = {0}", name);
                return;
            }
            PlayUISound(obj as AudioClip);
        });
    }

    public void PlayUINpcSound(GameObject go, string name)
    {
        Utility.LoadAudio(name, delegate(Object obj)
        {
            if (obj == null)
            {
                Logger.Error("-------- AudioManager PlayUISoundByName load music error, name = {0}", name);
                return;
            }
            // Goes through PlaySoundDirect, so the object only has to be active, not on screen. If
            // the object was destroyed during the load, that method's null check returns early.
            PlaySoundDirect(go, obj as AudioClip);
        });
    }

    public void ReleaseUISound(AudioClip clip)
    {
        if (m_source_ui == null || clip == null || !m_play_audio_effect)
        {
            return;
        }
        // Stops only when the given clip is still the one on the UI source, so a newer UI sound is
        // left playing.
        if (m_source_ui.clip == clip)
        {
            m_source_ui.Stop();
            m_source_ui.clip = null;
        }
    }
    #endregion


    #region public common interface
    public void PlaySound(GameObject go, AudioClip clip, bool loop, float volume)
    {
        // Gated by the BGM switch, not the effect switch. The per-call volume is used except while
        // muted, when the volume is zero.
        if (go == null || clip == null || !m_play_bgm)
        {
            return;
        }
        AudioSource source = CreateAudioSource(go);
        source.loop = loop;
        source.clip = clip;
        source.volume = m_isShieldVoice ? 0.0f : volume;
        source.Play();
    }

    public void PlaySound(GameObject go, AudioClip clip)
    {
        if (go == null || clip == null || !m_play_audio_effect)
        {
            return;
        }
        // Only the object's own active flag is checked, and Utility.CheckInScreen must also pass.
        // If either fails, the sound is dropped, not queued, and it plays at the UI volume set by
        // CreateAudioSource.
        if (go.activeSelf && Utility.CheckInScreen(go))
        {
            AudioSource source = CreateAudioSource(go);
            source.clip = clip;
            source.Play();
        }
    }

    public void PlaySoundDirect(GameObject go, AudioClip clip)
    {
        if (go == null || clip == null || !m_play_audio_effect)
        {
            return;
        }
        // Same as the two-argument PlaySound but without the on-screen check.
        if (go.activeSelf)
        {
            AudioSource source = CreateAudioSource(go);
            source.clip = clip;
            source.Play();
        }
    }

    public void PlaySoundImmediate(GameObject go, AudioClip clip)
    {
        if (go == null || clip == null || !m_play_audio_effect)
        {
            return;
        }
        // Same checks and steps as PlaySoundDirect.
        if (go.activeSelf)
        {
            AudioSource source = CreateAudioSource(go);
            source.clip = clip;
            source.Play();
        }
    }

    #endregion
}
