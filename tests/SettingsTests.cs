/*
 * Tests the music and sound managers, the volume settings with their save file, the version label
 * and the start screen's settings button, all against a simulated player loop. Each test builds
 * game objects and passes private values in by name through RaceScene.Set, which returns the
 * component so calls can chain. It then advances a frame with PlayerLoop.Frame so startup code
 * runs, and asserts on components, mixer values or the saved file.
 */
using System.IO;
using HardCrash;
using HardCrash.Settings;
using HardCrash.Settings.UI;
using HardCrash.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset clears loop state before each one.
    /// </summary>
    public SettingsTests() => PlayerLoop.Reset();

    static GameObject Music(Text text, AudioMixerGroup group, params AudioClip[] clips)
    {
        var music = new GameObject("music");
        // Keeping the object inactive defers Awake until the named values are assigned.
        music.SetActive(false);
        RaceScene.Set(RaceScene.Set(RaceScene.Set(music.AddComponent<MusicManager>(), "musicText", text), "soundClips", clips), "mixerGroup", group);
        music.SetActive(true);
        // One 0.02 s frame lets the manager's start-up code pick and play a clip.
        PlayerLoop.Frame(0.02f);
        return music;
    }

    [Fact]
    public void MusicPlaysARandomClipThroughItsGroupAndShowsItsName()
    {
        var group = new AudioMixerGroup();
        var clips = new[] { new AudioClip { name = "Highway" }, new AudioClip { name = "Dust" } };
        var text = new GameObject("text").AddComponent<Text>();

        var source = Music(text, group, clips).GetComponent<AudioSource>();

        // The clip is chosen at random, so only membership is checked.
        Assert.Contains(source.clip, clips);
        Assert.Equal("Music: " + source.clip.name, text.text);
        Assert.True(source.isPlaying && source.loop);
        Assert.Same(group, source.outputAudioMixerGroup);
    }

    [Fact]
    public void MusicWithoutTextLogsAnErrorAndStillPlays()
    {
        AudioSource source = null;
        // Play.Log returns the log output produced while the action runs; both text and group are
        // null here.
        string log = Play.Log(() => source = Music(null, null, new AudioClip { name = "Dust" }).GetComponent<AudioSource>());

        Assert.Contains("Error: MusicManager need a UI Text object", log);
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void SoundsPlayThroughTheSoundGroup()
    {
        var group = new AudioMixerGroup();
        var sound = RaceScene.Set(new GameObject("sound").AddComponent<SoundManagerHC>(), "mixerGroup", group);
        var clip = new AudioClip { name = "Horn", length = 1 };

        var once = sound.PlaySound(clip, Vector3.one);
        var loop = sound.PlayLoop(clip, Vector3.one);

        Assert.Same(group, once.outputAudioMixerGroup);
        Assert.Same(group, loop.outputAudioMixerGroup);
        Assert.True(loop.loop && loop.isPlaying && once.isPlaying && !once.loop);
        Assert.Equal(Vector3.one, once.transform.position);
    }

    [Fact]
    public void VolumeSettingsShowSetSaveAndLoad()
    {
        var mixer = new AudioMixer();
        Resources.Add("AudioMixers/Master", mixer);
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        string path = Path.Combine(Application.persistentDataPath, "MusicSettings.hc");
        // A sound value of 1.5 lies outside the slider range the test expects.
        File.WriteAllText(path, "{\"musicValue\":0.5,\"soundValue\":1.5}");
        var save = new GameObject("save").AddComponent<SaveController>();
        var ui = new GameObject("ui");
        ui.SetActive(false);
        var sound = new GameObject("sound").AddComponent<Slider>();
        var music = new GameObject("music").AddComponent<Slider>();
        var settings = RaceScene.Set(RaceScene.Set(ui.AddComponent<MusicSettingsUi>(), "soundSlider", sound), "musicSlider", music);
        ui.SetActive(true);
        PlayerLoop.Frame(0.02f);

        // The stored 1.5 shows as 1 on the sound slider.
        Assert.Equal((0.5f, 1f), (music.value, sound.value));
        settings.SetMusicValue(0.25f);
        settings.SetSoundValue(-1);
        Assert.True(mixer.GetFloat("MusicVolume", out float musicDb) & mixer.GetFloat("SoundVolume", out float soundDb));
        // These numbers fit a linear map from 0..1 to -80..0 dB: 0.25 gives -60, and -1 is stored
        // as 0, giving -80.
        Assert.Equal((-60f, -80f), (musicDb, soundDb));

        var second = new GameObject("save2").AddComponent<SaveController>();
        PlayerLoop.Frame(0.02f);
        // A second SaveController is gone after one frame, so only the first one remains.
        Assert.False(second);
        Application.Quit();
        // Quitting writes the current values, with the sound value saved as 0 after the -1 input.
        Assert.Equal("{\"musicValue\":0.25,\"soundValue\":0}", File.ReadAllText(path).Trim());

        File.WriteAllText(path, "{ not json");
        save.Load();
        // Unreadable JSON makes Load fall back to 0.75 for both volumes, which maps to -20 dB.
        Assert.Equal((0.75f, 0.75f), (MusicSettings.Instance.MusicValue, MusicSettings.Instance.SoundValue));
        mixer.GetFloat("MusicVolume", out musicDb);
        Assert.Equal(-20f, musicDb);
    }

    [Fact]
    public void VersionTextShowsTheApplicationVersion()
    {
        Application.version = "2.3";
        var text = new GameObject("version").AddComponent<Text>();
        text.gameObject.AddComponent<GameVersionText>();

        PlayerLoop.Frame(0.02f);

        // The version string gets a "V" prefix.
        Assert.Equal("V2.3", text.text);
    }

    [Fact]
    public void SettingsClickRemovesTheBackgroundGameAndLoadsTheSettingsScene()
    {
        var background = new GameObject("background race");
        // DontDestroyOnLoad means a scene load alone does not remove it, so the assertion shows
        // the click destroys it.
        Object.DontDestroyOnLoad(background);
        var start = new GameObject("start").AddComponent<StartScreenHC>();
        start.BackgroundGame = background;
        RaceScene.Set(start, "hardCrashSettings", "Settings");

        start.OnSettingsClick();

        // A destroyed Unity object compares as false.
        Assert.False(background);
        Assert.Equal("Settings", SceneManager.GetActiveScene().name);
    }
}
