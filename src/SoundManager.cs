using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's sounds, one instance kept across scenes: narration and step audio on musicSource,
/// short effects by name on fxSource, and the background music on its own source.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource musicSource;
    public AudioSource fxSource;
    public AudioSource backgroundSource;
    public AudioClip musicBackgroundEn;
    /// <summary>The effects PlayFxSound can play, found by clip name.</summary>
    public List<AudioClip> fxClips = new List<AudioClip>();

    public string BM_CAI_DAT_QUYEN = "bm_cai_dat_quyen";
    public string ISPEAK_GUIDE_PERMISSION = "ispeak_guide_permission";
    public string ISPEAK_GUIDE_GAME = "ispeak_guide_game";

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void PlayClip(AudioClip clip)
    {
        musicSource.clip = clip;
        musicSource.Play();
    }

    /// <summary>Plays the named effect; an unknown name leaves fxSource without a clip.</summary>
    public void PlayFxSound(string name)
    {
        fxSource.clip = fxClips.Find(x => x != null && x.name == name);
        if (fxSource.clip != null)
        {
            fxSource.Play();
        }
    }

    public void StopfxSource()
    {
        fxSource.Stop();
    }

    public void PauseFxAndMusic()
    {
        fxSource.Pause();
        musicSource.Pause();
    }

    public void PlayFxAndMusic()
    {
        fxSource.UnPause();
        musicSource.UnPause();
    }

    /// <summary>Pauses the background music, or plays it on again.</summary>
    public void PauseIsPlayMusicBackGround(bool isPause)
    {
        if (isPause)
        {
            backgroundSource.Pause();
        }
        else
        {
            backgroundSource.UnPause();
        }
    }

    /// <summary>Switches the background music to the English track.</summary>
    public void ChangeMusicEn()
    {
        if (backgroundSource.clip == musicBackgroundEn && backgroundSource.isPlaying)
        {
            return;
        }
        backgroundSource.clip = musicBackgroundEn;
        backgroundSource.loop = true;
        backgroundSource.Play();
    }
}
