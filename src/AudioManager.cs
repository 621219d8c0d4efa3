/*
 * Plays music, ambient loops and one-shot sounds for the game through a single instance. Clips are
 * looked up by key in a serialized list of Audio entries and routed by type to the music source or
 * to one-shot playback at the camera. The music and sound flags gate most play calls, and turning
 * music off also stops the title ambient and pauses the music source. Changes between menu and
 * gameplay tracks go through a one-second fade out and fade in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;

[Serializable]
public class Audio {
    public string key;
    public AudioType type;
    public bool loop;

    public AudioClip clip;
    public List<AudioClip> randomClips;
    
    [Range(0f, 10f)]
    public float volume;
}

[Serializable]
public class AudioKey {
	public int value;
}

public class AudioManager : SingletonBehaviour<AudioManager> {
    public const float MAX_VOLUME = 2f;
    public const float SOUND_DIST_MAX = 12.0f;
    /// <summary>
    /// Precomputed 1/12, so the distance gain multiplies instead of divides.
    /// </summary>
    public const float INV_SOUND_DIS_MAX = 1f / SOUND_DIST_MAX;

    [SerializeField] private List<Audio> m_storage;
    
    [SerializeField] private AudioSource m_musicSource;
    [SerializeField] private AudioSource m_titleAmbient;
    [SerializeField] private AudioSource m_heartBeatAmbient;

    [SerializeField] private AudioClip m_gameplayMusic;
    [SerializeField] private AudioClip m_egyptMusic;
    [SerializeField] private AudioClip m_menuMusic;
    
    [SerializeField] private bool m_playMusic = true;
    [SerializeField] private bool m_playSound = true;

    public bool isPlayingSound() {
        return m_playSound;
    }
    
    public bool isPlayingMusic() {
        return m_playMusic;
    }

    public void setPlaySound(bool isOn) {
        m_playSound = isOn;
    }
    
    /// <summary>
    /// Besides storing the flag, switching music on restarts the title ambient and the music
    /// source, and switching it off stops the ambient and pauses the music.
    /// </summary>
    public void setPlayMusic(bool isOn) {
        m_playMusic = isOn;

        if(!m_playMusic)
        {
            stopTitleAmbient();
            pauseMusic();
        }
        else
        {
            playTitleAmbient();
            playMusic();
        }
    }
    
    public void playMusic() {
        if(m_playMusic) m_musicSource.Play();
    }
    
    public void stopMusic() {
        m_musicSource.Stop();
    }

    public void pauseMusic() {
        m_musicSource.Pause();
    }

    public void unpauseMusic() {
        if(m_playMusic) m_musicSource.UnPause();
    }

    /// <summary>
    /// Levels up to index 11 use m_gameplayMusic and later ones use m_egyptMusic, e.g. index 12
    /// fades to m_egyptMusic.
    /// </summary>
    public void playGameplayMusic(int levelIndex) {
        if(!m_playMusic) return;

        if(levelIndex <= 11)
        {
            StartCoroutine(crossFadeMusic(m_gameplayMusic));
        }
        else
        {
            StartCoroutine(crossFadeMusic(m_egyptMusic));
        }
    }

    public void playMenuMusic() {
        if(!m_playMusic) return;

        StartCoroutine(crossFadeMusic(m_menuMusic));
    }

    public void playTitleAmbient() {
        if(m_playMusic) m_titleAmbient.Play();
    }

    public void stopTitleAmbient() {
        m_titleAmbient.Stop();
    }

    public void playHeartbeatAmbient() {
        if(m_playSound) m_heartBeatAmbient.Play();
    }

    public void stopHeartbeatAmbient() {
        m_heartBeatAmbient.Stop();
    }

    /// <summary>
    /// A new clip fades the source to 0 over one second, swaps the clip, plays it and fades back to
    /// 1. The same clip, or music turned off, only assigns the clip and starts the source if it is
    /// silent.
    /// </summary>
    public IEnumerator crossFadeMusic(AudioClip p_clip)
    {
        var l_oldClip = m_musicSource.clip;

        if(l_oldClip != p_clip && m_playMusic)
        {
            float l_duration = 1f;
            m_musicSource.DOFade(0, l_duration);
            yield return new WaitForSeconds(l_duration);
            m_musicSource.clip = p_clip;
            m_musicSource.Play();
            m_musicSource.DOFade(1, l_duration);
        }
        else
        {
            m_musicSource.clip = p_clip;

            if(!m_musicSource.isPlaying)
            {
                m_musicSource.Play();
            }
        }

        yield break;
    }

    /// <summary>
    /// Ignored while the source is silent or music is off, so a volume set at that time is lost.
    /// </summary>
    public void setMusicVolume(float volume) {
        if(m_musicSource.isPlaying && m_playMusic)
        {
            m_musicSource.volume = volume;
        }
    }

    /// <summary>
    /// An unknown key only logs a warning; when several entries share a key, the first is used.
    /// </summary>
    public void play(string key, int slot = 0) {
        var audio = m_storage.Find(x => x.key == key);

        if(audio != null) {
            play(audio);
        } else {
            Debug.LogWarningFormat("Couldn't play {0} because it does not exist!", key);
        }
    }

    public void play(string key, AudioType slot) {
        play(key, (int)slot);
    }

    /// <summary>
    /// The entry's own volume is folded into the scale here, while the Audio overload below applies
    /// only the scale it is given.
    /// </summary>
    public void playDistanceSound(string p_key, Vector2 p_ear, Vector2 p_point, int slot = 0, float p_volumeScale = 1f) {
        var audio = m_storage.Find(x => x.key == p_key);

        if(audio != null) {
            playDistanceSound(audio, p_ear, p_point, p_volumeScale * audio.volume);
        } else {
            Debug.LogWarningFormat("Couldn't play {0} because it does not exist!", p_key);
        }
    }

    /// <summary>
    /// Sounds fall off linearly to silence at 12 units: at distance 3 the gain is (12 - 3) / 12 =
    /// 0.75, and at 12 or more nothing plays. The clip still plays at the camera position, so
    /// distance sets loudness only.
    /// </summary>
    public void playDistanceSound(Audio p_audio, Vector2 p_ear, Vector2 p_point, float p_volumeScale = 1f) 
    {
        if(!m_playSound) return;

        var dist = Vector2.Distance(p_ear, p_point);

        if(dist < SOUND_DIST_MAX)
        {
            var gain = (SOUND_DIST_MAX - dist) * INV_SOUND_DIS_MAX;

            if(p_audio.randomClips != null && p_audio.randomClips.Count > 0)
            {
                AudioSource.PlayClipAtPoint(p_audio.randomClips[UnityEngine.Random.Range(0,p_audio.randomClips.Count)], Camera.main.transform.position, gain * p_volumeScale);
            }
            else
            {
                AudioSource.PlayClipAtPoint(p_audio.clip, Camera.main.transform.position, gain * p_volumeScale);
            }
        }
    }
    
    /// <summary>
    /// Any other AudioType value plays nothing.
    /// </summary>
    public void play(Audio audio) {
        switch(audio.type) {
            case AudioType.Music:
                playMusic(audio);
                break;
            case AudioType.Sound:
                playSound(audio);
                break;
        }
    }

    /// <summary>
    /// Replaces the music source's clip, volume and loop setting and starts it without a fade.
    /// </summary>
    private void playMusic(Audio p_audio) {
        if(m_playMusic) {
            m_musicSource.clip = p_audio.clip;
            m_musicSource.volume = p_audio.volume;
            m_musicSource.loop = p_audio.loop;
            m_musicSource.Play();
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so every index of randomClips can be
    /// picked.
    /// </summary>
    private void playSound(Audio p_audio) {
        if(m_playSound) {
            if(p_audio.randomClips != null && p_audio.randomClips.Count > 0)
            {
                AudioSource.PlayClipAtPoint(p_audio.randomClips[UnityEngine.Random.Range(0,p_audio.randomClips.Count)], Camera.main.transform.position, p_audio.volume);
            }
            else
            {
                AudioSource.PlayClipAtPoint(p_audio.clip, Camera.main.transform.position, p_audio.volume);
            }
        }
    }
}
