using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's sounds: the sound groups and source pools, the music, the ambience, the sound triggers.
public class AudioTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // The clips the sources on the object and below it play now.
    static string[] Playing(GameObject go)
    {
        return go.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
    }

    static Spider Jump(Spider spider)
    {
        Program.Run("touch 640 83");
        EngineHost.RunFrames(2);
        Program.Run("move 800 400");
        EngineHost.RunFrames(2);
        Program.Run("release");
        return spider;
    }

    // A swipe jumps the spider with its jump sound on a source of its pool; it lands with a landing sound on the
    // source the jump sound has left free.
    [Fact]
    public void TheSpidersJumpAndLandingSoundOnTheSourcesOfItsPool()
    {
        Spider spider = Jump(PCUITests.StartInLevel(m_DataPath));
        EngineHost.RunFrames(3);
        GameObject pool = spider.GetComponentInChildren<AudioSourcePool>().gameObject;
        Assert.Equal(new[] { "JumpStrong" }, Playing(pool));

        Assert.True(GameRun.RunUntil(() => spider.GetCurrentBehavior() is SpiderBehavior_Walking));
        Assert.Single(Playing(pool), clip => clip.StartsWith("Landing"));
        Assert.Single(pool.GetComponents<AudioSource>());
    }

    // A group picks another clip than its last when it has one; a looping group already playing on the source is left
    // running; the pool adds a source only while all of its sources are busy.
    [Fact]
    public void AGroupAvoidsItsLastClipALoopPlayingGoesOnAndThePoolGrowsOnlyWhenBusy()
    {
        Spider spider = PCUITests.StartInLevel(m_DataPath);
        AudioSourcePool pool = spider.GetComponentInChildren<AudioSourcePool>();
        AudioSource first = pool.GetAudioSource();
        Assert.Same(first, pool.GetAudioSource());
        string last = null;
        for (int i = 0; i < 6; i++)
        {
            spider.SFX_Landing.Play(first);
            Assert.NotEqual(last, first.clip.name);
            last = first.clip.name;
        }

        AudioSource second = pool.GetAudioSource();
        Assert.NotSame(first, second);
        spider.SFX_Landing.m_LoopAudio = true;
        spider.SFX_Landing.Play(second);
        AudioClip looping = second.clip;
        EngineHost.RunFrames(30);
        spider.SFX_Landing.Play(second);
        Assert.Same(looping, second.clip);
        Assert.True(second.loop && second.isPlaying);

        EngineHost.RunFrames(30);
        Assert.Same(first, pool.GetAudioSource());
        Assert.Equal(2, pool.GetComponents<AudioSource>().Length);
    }

    // The level asks the music master for its playlist: its tracks play in turn, the first again after the last; a
    // restart of the level asks for the playlist already playing, which goes on.
    [Fact]
    public void TheLevelsPlaylistPlaysItsTracksInTurnAndARestartLetsItPlayOn()
    {
        PCUITests.StartInLevel(m_DataPath);
        AudioSource music = GameObject.FindWithTag("MusicMaster").GetComponent<AudioSource>();
        Assert.Equal("CarriageHouseTheme", music.clip.name);
        Assert.True(GameRun.RunUntil(() => music.clip.name == "CarriageHouseTheme2", 600));
        Assert.True(GameRun.RunUntil(() => music.clip.name == "CarriageHouseTheme", 600));
        EngineHost.RunFrames(60);
        float time = music.time;

        GameEngine.Singleton.CurrentLevelData.CurrentGameMode.RestartCurrentLevel();
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        Assert.Equal("CarriageHouseTheme", music.clip.name);
        Assert.True(music.time > time);
    }

    // The level's ambience follows the weather and the time of day: rain at night, birds by a clear day.
    [Fact]
    public void TheAmbienceFollowsTheWeatherAndTheTimeOfDay()
    {
        Assert.Equal("RainAtNight", Ambience(false, true));
        EngineHost.Quit();
        Assert.Equal("Birds", Ambience(true, false));
    }

    string Ambience(bool noon, bool rain)
    {
        GameRun.Start(m_DataPath);
        Input.SetLocationEnabled(true);
        Input.SetLocation(ConditionsTests.Place(noon).x, ConditionsTests.Place(noon).y);
        ConditionsTests.WeatherRolled(rain, DateTime.Now);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        AudioSource ambience = GameObject.FindWithTag("AmbientAudio").GetComponent<AudioSource>();
        Assert.True(ambience.isPlaying && ambience.loop);
        return ambience.clip.name;
    }

    // A name the ambience has no track for stops it; a playlist the music has not leaves the music playing.
    [Fact]
    public void AnUnknownAmbienceStopsItAndAnUnknownPlaylistLeavesTheMusic()
    {
        PCUITests.StartInLevel(m_DataPath);
        GameObject room = new GameObject("SeasideRoom");
        room.SetActive(false);
        SetLevelAmbientAudio ambience = room.AddComponent<SetLevelAmbientAudio>();
        ambience.CLEAR_DAY = ambience.CLEAR_NIGHT = ambience.RAINY_DAY = ambience.RAINY_NIGHT = "Seaside";
        room.AddComponent<SetMusicPlaylist>().playlist_name = "Seaside";
        room.SetActive(true);
        EngineHost.RunFrames(1);
        Assert.False(GameObject.FindWithTag("AmbientAudio").GetComponent<AudioSource>().isPlaying);
        Assert.Equal("CarriageHouseTheme", GameObject.FindWithTag("MusicMaster").GetComponent<AudioSource>().clip.name);
    }

    // The spider walking over the creaky board creaks it on entering, at a volume and pitch of the board's ranges, and
    // creaks it back on leaving.
    [Fact]
    public void WalkingOverTheBoardCreaksItAtARandomVolumeAndPitchAndLeavingItCreaksItBack()
    {
        PCUITests.StartInLevel(m_DataPath);
        AudioSource board = GameObject.Find("CreakyBoard").GetComponent<AudioSource>();
        Program.Run("touch 940 83");
        Assert.True(GameRun.RunUntil(() => board.isPlaying, 300));
        Assert.StartsWith("Creak", board.clip.name);
        EngineHost.RunFrames(1);
        Assert.InRange(board.volume, 0.8f, 1f);
        Assert.InRange(board.pitch, 0.9f, 1.1f);
        Assert.True(GameRun.RunUntil(() => board.clip.name == "CreakBack", 300));
    }

    // A one-shot board creaks only the first time the spider walks over it.
    [Fact]
    public void AOneShotBoardCreaksOnlyTheFirstTime()
    {
        Spider spider = PCUITests.StartInLevel(m_DataPath);
        Sound_Trigger board = GameObject.Find("CreakyBoard").GetComponent<Sound_Trigger>();
        board.Is_One_Shot_On_Enter = true;
        board.m_On_Exit.m_clipList = new AudioClip[0];
        AudioSource source = board.GetComponent<AudioSource>();
        Program.Run("touch 940 83");
        Assert.True(GameRun.RunUntil(() => source.isPlaying, 300));
        Program.Run("touch 100 83");
        Assert.True(GameRun.RunUntil(() => spider.transform.position.x < 600f, 600));
        source.Stop();
        Program.Run("touch 940 83");
        Assert.True(GameRun.RunUntil(() => spider.transform.position.x > 1000f, 600));
        Assert.False(source.isPlaying);
    }
}
