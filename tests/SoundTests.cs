/*
 * Checks the sound controller's effects, music and mute settings against scene audio sources,
 * inspecting both their state and the captured play log. The weather source is the scene's "Rain"
 * source, which mute and unmute control along with the effects.
 */
using UnityEngine;
using Xunit;

public class SoundTests : SceneTest
{
    SfxController Sfx { get { return SfxController.Instance; } }
    AudioSource Weather { get { return Scene.Sources["Rain"]; } }

    [Fact]
    public void PlaySoundFollowsItsBranches()
    {
        Start();
        AudioSource accelerator = Sfx.AudioSrcAccelerator;
        SfxController.PlaySound(Sfx.DeathSound);
        SfxController.PlaySound(Sfx.PlayerMoveSounds);
        Sfx.PlayButtonClick();
        // Move sounds are picked from an array, so either move1 or move2 is accepted.
        Assert.Matches("one-shot death\\s.*one-shot move[12]\\s.*one-shot click", Said().Replace("\n", " "));

        SfxController.PlaySound(Sfx.AccelSound, accelerator, true, true);
        Assert.True(accelerator.isPlaying && accelerator.loop);
        // With false as the third argument, the clip already playing on the accelerator is kept.
        // The call with default arguments below swaps the clip and clears looping.
        SfxController.PlaySound(Sfx.DeaccSound, accelerator, false);
        Assert.Same(Sfx.AccelSound, accelerator.clip);
        SfxController.PlaySound(Sfx.DeaccSound, accelerator);
        Assert.Same(Sfx.DeaccSound, accelerator.clip);
        Assert.False(accelerator.loop);

        // An empty clip array must play nothing and must not throw.
        SfxController.PlaySound(new AudioClip[0]);
        Sfx.SoundOn = false;
        Said();
        SfxController.PlaySound(Sfx.DeathSound);
        SfxController.PlaySound(Sfx.PlayerMoveSounds);
        Sfx.PlayButtonClick();
        // With SoundOn false, no one-shot is played on any of the paths above.
        Assert.DoesNotContain("one-shot", Said());
    }

    [Fact]
    public void StopSoundStopsAndClearsTheLoop()
    {
        Start();
        SfxController.PlaySound(Sfx.AccelSound, Sfx.AudioSrcAccelerator, true, true);
        SfxController.StopSound(Sfx.AudioSrcAccelerator);
        Assert.False(Sfx.AudioSrcAccelerator.isPlaying || Sfx.AudioSrcAccelerator.loop);
    }

    [Fact]
    public void SoundOffMutesWeatherStopsSoundsAndUnmuteGivesItBack()
    {
        Start();
        SfxController.PlaySound(Sfx.AccelSound, Sfx.AudioSrcAccelerator, true, true);
        Sfx.MuteSound();
        // Muting sound silences the weather source and also stops the looping accelerator.
        Assert.True(Weather.mute);
        Assert.False(Sfx.AudioSrcAccelerator.isPlaying);
        Sfx.UnmuteSound();
        Assert.True(Sfx.SoundOn && !Weather.mute);
        Sfx.SoundOn = false;
        Sfx.MuteSound();
        Sfx.UnmuteSound();
        // Unmuting does not switch sound back on once SoundOn has been set to false.
        Assert.False(Sfx.SoundOn);
    }

    [Fact]
    public void MusicOffMutesAndUnmuteFollowsMusicOn()
    {
        Start();
        Sfx.MuteMusic();
        Assert.True(Sfx.MusicPlayer.mute);
        Sfx.UnmuteMusic();
        Assert.False(Sfx.MusicPlayer.mute);
        Sfx.MusicOn = false;
        Sfx.UnmuteMusic();
        // UnmuteMusic leaves the player muted while MusicOn is false, and changing track then does
        // not start playback.
        Assert.True(Sfx.MusicPlayer.mute);
        Sfx.ChangeMusicTrack(true);
        Assert.False(Sfx.MusicPlayer.isPlaying);
    }

    [Fact]
    public void ChangeMusicTrackChoosesTheTrack()
    {
        Start();
        Level level = GameController.Instance.Spawn.CurrentLevel;
        Sfx.ChangeMusicTrack(true);
        Assert.Same(level.MusicClip, Sfx.MusicPlayer.clip);
        // A level track plays with the global visualizer hidden.
        Assert.False(Sfx.gloabalMusicVisualizer.gameObject.activeSelf);

        Sfx.ChangeMusicTrack(false, false);
        // Passing false as the second argument keeps the level track instead of switching to the
        // menu track.
        Assert.Same(level.MusicClip, Sfx.MusicPlayer.clip);
        Sfx.ChangeMusicTrack(false);
        Assert.Same(level.MenuMusicClip, Sfx.MusicPlayer.clip);
        Said();
        Sfx.ChangeMusicTrack(false);
        // Asking again for the track that is already playing does not restart it.
        Assert.DoesNotContain("play", Said());

        level.MenuMusicClip = null;
        Sfx.ChangeMusicTrack(false);
        // When the level has no menu track, the controller's own menu clip is used.
        Assert.Same(Sfx.MenuMusicClip, Sfx.MusicPlayer.clip);
        Sfx.ForceMusicClip = new AudioClip("forced");
        Sfx.ChangeMusicTrack(true);
        Assert.Same(Sfx.ForceMusicClip, Sfx.MusicPlayer.clip);
        // A forced clip overrides the level track and turns the global visualizer on.
        Assert.True(Sfx.gloabalMusicVisualizer.gameObject.activeSelf);
    }

    [Fact]
    public void StopMusicClearsTheClip()
    {
        Start();
        Sfx.ChangeMusicTrack(true);
        Sfx.StopMusic();
        Assert.False(Sfx.MusicPlayer.isPlaying);
        Assert.Null(Sfx.MusicPlayer.clip);
    }

    [Fact]
    public void CurrentVisualizerFollowsTheMusicEachFrame()
    {
        Start();
        MusicVisualizer visualizer = GameController.Instance.Spawn.CurrentLevel.MusicVisualizer;
        visualizer.gameObject.SetActive(false); // the engine sends it no Update: only SfxController does
        Sfx.ChangeMusicTrack(true);
        visualizer.transform.localScale = new Vector3(3f, 3f, 3f);
        Engine.Frame();
        // A frame resets the scale to one, which shows that SfxController drives the level
        // visualizer each frame.
        Assert.Equal(Vector3.one, visualizer.transform.localScale);
        visualizer.enabled = false;
        visualizer.transform.localScale = new Vector3(3f, 3f, 3f);
        Engine.Frame();
        // A disabled visualizer is skipped, so the scale stays at 3.
        Assert.Equal(3f, visualizer.transform.localScale.x);
    }

    [Fact]
    public void AwakeReadsTheSettings()
    {
        // A stored 0 turns the setting off when the controller wakes.
        PlayerPrefs.SetInt("settings_sound", 0);
        PlayerPrefs.SetInt("settings_music", 0);
        Start();
        Assert.False(Sfx.SoundOn || Sfx.MusicOn);
        Assert.True(Weather.mute && Sfx.MusicPlayer.mute);
    }

    [Fact]
    public void PauseAndUnpauseAllAudio()
    {
        Start();
        Sfx.Pause();
        Assert.True(AudioListener.pause);
        Sfx.Unpause();
        Assert.False(AudioListener.pause);
    }
}
