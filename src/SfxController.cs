/*
 * Plays sound effects and music through AudioSources set in the inspector and keeps the sound and
 * music on/off state, which Awake loads from PlayerPrefs. The static PlaySound and StopSound go
 * through the singleton the constructor stores, picking a random clip from arrays and defaulting
 * to SoundPlayer. ChangeMusicTrack chooses the menu or level track from the current level of
 * GameController's spawner and picks which MusicVisualizer Update drives each frame.
 */
using System;
using UnityEngine;

using VoxelBusters.NativePlugins.Internal;
using VoxelBusters.NativePlugins;



/// <summary>
/// Sound Controller
/// </summary>
public class SfxController : MonoBehaviour
{


    public static SfxController _instance;

    public AudioSource SoundPlayer;
    public AudioSource AudioSrcAccelerator;
    public AudioClip ButtonClickClip;



    [Space(10)]
    public AudioClip DeathSound;
    public AudioClip StartSound;
    public AudioClip[] PlayerMoveSounds;
    public AudioClip AccelSound;
    public AudioClip DeaccSound;
    public AudioClip FinishSound;


    [Space(10)]
    public MusicVisualizer gloabalMusicVisualizer;
    MusicVisualizer currentMusicVisualizer;


    public AudioSource MusicPlayer;
    public AudioClip[] MusicClips;
    public string[] MusicClipsNames;
    public AudioClip MenuMusicClip;
    public AudioClip ForceMusicClip;

    public SfxController()
    {
        _instance = this;
    }

    public static SfxController Instance
    {
        get { return _instance; }
    }

    //AUDIO STATE-----
    private bool _soundOn = true;
    private bool _musicOn = true;

    public bool SoundOn
    {
        get
        {
            return _soundOn;
        }
        set
        {
            _soundOn = value;

            // Awake also runs this setter, so GameController.Instance and its envController are
            // read at that point. Turning sound off mutes the current weather effect and stops
            // both shared players.
            if(GameController.Instance.envController.CurrentWeatherEffect)
                GameController.Instance.envController.CurrentWeatherEffect.Mute(!_soundOn);

            if (!_soundOn)
            {
                StopSound();
                StopSound(AudioSrcAccelerator);
            }
        }
    }
    public bool MusicOn
    {
        get
        {
            return _musicOn;
        }
        set
        {
            _musicOn = value;

            // Music is muted, not stopped, so the track keeps playing silently and resumes at its
            // current position.
            MusicPlayer.mute = !_musicOn;
        }
    }
    //----------------

    void Update()
    {
        // The active visualizer is advanced by hand from this Update, and only while it is
        // enabled.
        if (currentMusicVisualizer && currentMusicVisualizer.enabled)
        {
            currentMusicVisualizer.Update();
        }
    }

    //---------------------------------------SFX

    public static void PlaySound(AudioClip[] clips, AudioSource audioSrc = null, bool interrupt = true, bool loop = false)
    {

        if (!Instance.SoundOn) return;
        if (clips == null) return;
        if (clips.Length == 0) return;

        // Unity's integer Random.Range excludes its maximum, so three clips give an index of 0, 1
        // or 2.
        AudioClip clipToPlay = clips[UnityEngine.Random.Range(0, clips.Length)];
        PlaySound(clipToPlay, audioSrc, interrupt, loop);
    }

    public static void PlaySound(AudioClip clip, AudioSource audioSrc = null, bool interrupt = true, bool loop = false)
    {
        if (!Instance.SoundOn) return;
        if (clip == null) return;

        bool usePlayOneShot = false;

        // Without an explicit source, SoundPlayer is used, and non-looping clips go through
        // PlayOneShot. The isPlaying check still applies: with interrupt false, a busy player
        // skips the new clip.
        if (!audioSrc)
        {
            audioSrc = _instance.SoundPlayer;
            if(!loop)     
                usePlayOneShot = true;
        }

        if (audioSrc.isPlaying)
        {
            if (interrupt)
            {
                audioSrc.Stop();
            }
            else
                return;
        }

        
        if(usePlayOneShot)
            audioSrc.PlayOneShot(clip);
        else
        {            
            // An explicit source or a looping clip replaces the source's clip and loop flag, so
            // only one such sound plays per source.
            audioSrc.clip = clip;
            audioSrc.loop = loop;
            audioSrc.Play();


        }


    }

    public static void StopSound(AudioSource audioSrc = null)
    {
        if (!audioSrc)
            audioSrc = _instance.SoundPlayer;




        audioSrc.Stop();
        // Resetting loop keeps a later play on this source from inheriting an earlier looping
        // setting.
        audioSrc.loop = false;
    }






    //---------------------------------------Music

    /// <summary>
    /// Делает смену музыки
    /// </summary>
    /// <param name="ingame"></param>
    /// <param name="interrupt">Если False, то чейндж прервем если текущий трек играет</param>
    public void ChangeMusicTrack(bool ingame, bool interrupt = true)
    {
        if (!interrupt && MusicPlayer.isPlaying) return;


        AudioClip audioClip = null;
        bool changeClip = true;


        if (ingame)
        {
            gloabalMusicVisualizer.gameObject.SetActive(true);

            currentMusicVisualizer = gloabalMusicVisualizer;

            // A forced clip overrides the level's music and keeps the global visualizer active.
            if (ForceMusicClip)
                MusicPlayer.clip = ForceMusicClip;
            else
            {
                Level currentLevel = GameController.Instance.Spawn.CurrentLevel;
                if (currentLevel)
                {
                    audioClip = currentLevel.MusicClip;

                    // The level's own visualizer takes over only when the level has a clip and an
                    // enabled visualizer; otherwise the global one stays current.
                    if (audioClip && currentLevel.MusicVisualizer && currentLevel.MusicVisualizer.enabled)
                    {
                        currentLevel.MusicVisualizer.Init();
                        gloabalMusicVisualizer.gameObject.SetActive(false);

                        currentMusicVisualizer = currentLevel.MusicVisualizer;
                    }

                }

                MusicPlayer.clip = audioClip;
            }

        }
        else
        {
            AudioClip clipToPlay = MenuMusicClip;
            if (GameController.Instance.Spawn.CurrentLevel && GameController.Instance.Spawn.CurrentLevel.MenuMusicClip)
            {
                clipToPlay = GameController.Instance.Spawn.CurrentLevel.MenuMusicClip;
            }


            // In the menu, the track restarts only when the clip changes, so returning to the menu
            // keeps the same menu track playing; in-game, changeClip stays true and the track
            // always restarts.
            if(clipToPlay != MusicPlayer.clip)
            {
                MusicPlayer.clip = clipToPlay;
            }
            else
            {
                changeClip = false;
            }
        }



        if (changeClip)
        {
            // The clip is assigned even when music is off, but Play runs only while MusicOn is
            // true.
            if (MusicOn)
            {
                MusicPlayer.Play();
            }
        }
        

    }


    public void StopMusic()
    {
        MusicPlayer.Stop();
        MusicPlayer.clip = null;
    }


    public void MuteMusic()
    {
        MusicPlayer.mute = true;
    }

    public void UnmuteMusic()
    {
        // Restores the muting that MusicOn calls for instead of always unmuting.
        MusicPlayer.mute = !MusicOn;
    }


    /// <summary>
    /// Holds the SoundOn value saved by MuteSound. Calling MuteSound twice in a row saves false the
    /// second time, so one UnmuteSound then leaves sound off.
    /// </summary>
    bool premuteSoundValue = false;

    public void MuteSound()
    {

        premuteSoundValue = SoundOn;

        SoundOn = false;
    }

    public void UnmuteSound()
    {


        SoundOn = premuteSoundValue;
    }





    private void Awake()
    {
        // Missing keys default to 1, which converts to true; any nonzero stored value turns the
        // sound or music on.
        SoundOn = System.Convert.ToBoolean(PlayerPrefs.GetInt("settings_sound", 1));
        MusicOn = System.Convert.ToBoolean(PlayerPrefs.GetInt("settings_music", 1));
    }



    public void Pause()
    {
        // AudioListener.pause pauses every audio source in the scene at once, not just the ones
        // this controller owns.
        AudioListener.pause = true;
    }


    public void Unpause()
    {
        AudioListener.pause = false;
    }




    public void PlayButtonClick()
    {
        // Bypasses the static PlaySound and uses PlayOneShot directly, so a click never stops or
        // waits for the current sound.
        if (SoundOn)
            SoundPlayer.PlayOneShot(ButtonClickClip);
    }

}
