using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Analytics, and the memory and performance profiles: the device's details sent at start, a level's event, the
// memory and performance classes of the device and what they cut, the in-game texture memory test.
public class ProfilesTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();
    readonly int m_Memory = SystemInfo.systemMemorySize;
    readonly string m_Model = SystemInfo.deviceModel;
    readonly int m_GraphicsMemory = SystemInfo.graphicsMemorySize;
    readonly List<string> m_Log = new List<string>();

    public ProfilesTests()
    {
        EngineHost.LogWritten += Log;
    }

    public void Dispose()
    {
        EngineHost.LogWritten -= Log;
        SystemInfo.systemMemorySize = m_Memory;
        SystemInfo.deviceModel = m_Model;
        SystemInfo.graphicsMemorySize = m_GraphicsMemory;
        InGameTextureMemoryProfiler.s_bActive = false;
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    void Log(LogType type, string text)
    {
        m_Log.Add(text);
    }

    string[] Events(string prefix)
    {
        return m_Log.Where(l => l.StartsWith(GameAnalyticsSDK.GameAnalytics.LogPrefix + prefix))
            .Select(l => l.Substring(GameAnalyticsSDK.GameAnalytics.LogPrefix.Length)).ToArray();
    }

    // At start the game sends the device's details, its memory sizes rounded down (system memory to 128 MB, graphics
    // memory to 16 MB); the carriage house sends its event as it starts.
    [Fact]
    public void TheDevicesDetailsAreSentAtStartAndTheLevelSendsItsEvent()
    {
        SystemInfo.systemMemorySize = 3000;
        SystemInfo.graphicsMemorySize = 1000;
        SystemInfo.deviceModel = "Tablet";
        PCUITests.StartInLevel(m_DataPath);
        string[] device = Events("DeviceInfo:");
        Assert.Equal(12, device.Length);
        Assert.Contains("DeviceInfo:systemMemorySize:2944", device);
        Assert.Contains("DeviceInfo:graphicsMemorySize:992", device);
        Assert.Contains("DeviceInfo:deviceModel:Tablet", device);
        Assert.Contains("DeviceInfo:platform:PCMacLinux", device);
        Assert.Equal(new[] { "LevelEntered:CarriageHouse" }, Events("LevelEntered:"));
    }

    // A device of 512 MB is low on memory: the textures for 1x are used, sprite atlases are ejected sooner, and it is
    // a low-performance device: the carriage house has no drip and its leaves do not fade over the spider.
    [Fact]
    public void ALowMemoryDeviceTakesTheSmallTexturesAndLosesTheDripAndTheSeeThroughLeaves()
    {
        SystemInfo.systemMemorySize = 512;
        PCUITests.StartInLevel(m_DataPath);
        Assert.True(MemoryStrategyManager.Singleton.IsLowMemoryDevice());
        Assert.Equal("1x", tk2dSystem.CurrentPlatform);
        Assert.Equal(25000f, MemoryStrategyManager.Singleton.GetSpriteCollectionEjectThresholdKB());
        Assert.True(PerformanceManager.Singleton.IsLowPerformanceDevice());
        Assert.Null(GameObject.Find("Drip"));
        Assert.All(GameObject.Find("ForegroundLeaves").GetComponent<MeshFilter>().sharedMesh.colors32, c => Assert.Equal(255, c.a));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // Above 512 MB the memory is high; a model or graphics chip on the slow list (named in any case, matched whole)
    // makes a low-performance device all the same.
    [Theory]
    [InlineData(513, "PC", false, false)]
    [InlineData(4096, "Galaxy S2", false, true)]
    [InlineData(4096, "GALAXY S2 PLUS", false, false)]
    public void TheMemoryAndPerformanceClassesOfADevice(int megabytes, string model, bool low_memory, bool low_performance)
    {
        SystemInfo.systemMemorySize = megabytes;
        SystemInfo.deviceModel = model;
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Assert.Equal(low_memory, MemoryStrategyManager.Singleton.IsLowMemoryDevice());
        Assert.Equal(low_memory ? "1x" : "2x", tk2dSystem.CurrentPlatform);
        Assert.Equal(low_performance, PerformanceManager.Singleton.IsLowPerformanceDevice());
    }

    // The world map's memory test loads the levels of its list that can be loaded, each under the four conditions
    // in turn, shows each of its rooms, writes a section a room and one for the level's unwanted sprite collections,
    // and comes back to its own scene after each; then it is done. While it runs the device counts as low on memory.
    [Fact]
    public void TheMemoryTestVisitsEachRoomOfItsLevelsUnderEachConditionAndWritesItsReport()
    {
        ConditionsTests.MakeTrainedSave(m_DataPath);
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
        Program.Click("PlayButton");
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP" && !GameEngine.s_bLevelLoading));
        Assert.True(Program.Click("Button_XX_MEMTEST"));
        Assert.True(GameRun.RunUntil(() => m_Log.Contains("DONESKI"), 3000));

        Assert.True(InGameTextureMemoryProfiler.s_bActive);
        Assert.True(MemoryStrategyManager.Singleton.IsLowMemoryDevice());
        Assert.Equal(LevelMemTest.Name, Application.loadedLevelName);
        string[] report = File.ReadAllLines(Directory.GetFiles(m_DataPath, "MemTest_*.txt").Single());
        string[] rooms = report.Where(l => l.StartsWith(",,")).ToArray();
        Assert.Equal(16, rooms.Length);
        string[] conditions = { "CLEAR DAY", "CLEAR NIGHT", "RAINY DAY", "RAINY NIGHT" };
        Assert.Equal(conditions, rooms.Where(r => r.EndsWith("/GARAGE")).Select(r => r.Split('/')[1].Trim()));
        Assert.Equal(new[] { "ATTIC", "DEN", "GARAGE", "LOFT" }, rooms.Take(4).Select(r => r.Split('/').Last()).OrderBy(r => r));
        Assert.Equal(4, report.Count(l => l == "  # OF UNWANTED SPRITE COLLECTION REFS:  0"));
        Assert.Equal(0, EngineHost.ExceptionCount);
    }
}
