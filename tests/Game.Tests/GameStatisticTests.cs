/*
 * Checks game statistics: each kind combines the values it is given by its own rule, and a saved
 * int counter is read back after the engine resets.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GameStatisticTests : IDisposable
{
    /// <summary>
    /// Each test gets its own fresh save folder, which Dispose deletes.
    /// </summary>
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    [Fact]
    public void EachKindCombinesItsValuesByItsOwnRule()
    {
        var flag = new Flag("F");
        flag.SetData(true);
        flag.SetData(false);
        var counter = new IntCounter("I");
        counter.SetData(5);
        counter.SetData(-2);
        var floats = new FloatCounter("R");
        floats.SetData(1.5f);
        floats.SetData(2f);
        var max = new IntMax("M");
        max.SetData(7);
        max.SetData(3);

        // The flag keeps its last value, the counters add up (5 + -2 = 3, 1.5 + 2 = 3.5), and the
        // max keeps 7 over 3.
        Assert.False(flag.BoolData);
        Assert.Equal(3, counter.IntData);
        Assert.Equal(3.5f, floats.FloatData);
        Assert.Equal(7, max.IntData);
        // Reading or setting a kind through a type it does not hold throws.
        Assert.Throws<NotSupportedException>(() => flag.IntData);
        Assert.Throws<NotSupportedException>(() => counter.SetData(true));
    }

    [Fact]
    public void SavedStatIsLoadedBackAfterARestart()
    {
        var eaten = new IntCounter("INSECTS_EATEN");
        eaten.SetData(4);
        eaten.Save();
        // The flush comes before the reset so the saved value outlasts it, as it would a restart.
        PreviewLabs.PlayerPrefs.Flush();
        EngineHost.Reset();

        var loaded = new IntCounter("INSECTS_EATEN");
        loaded.Load();

        Assert.Equal(4, loaded.IntData);
    }
}
