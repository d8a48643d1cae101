using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Scratch
{
    readonly ITestOutputHelper m_Out;
    public Scratch(ITestOutputHelper o) { m_Out = o; }

    [Fact]
    public void Run()
    {
        string dir = GameRun.NewDataFolder();
        foreach (string f in Directory.GetFiles("/work/wt/topdown/player/examples/leaderboard-bob")) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        GameRun.Start(dir);
        foreach (string line in File.ReadAllLines(System.Environment.GetEnvironmentVariable("SCRATCH_FILE")))
        {
            Program.Run(line.Trim());
        }
        foreach (Spider s in Object.FindObjectsOfType<Spider>())
            m_Out.WriteLine("spider " + s.PlayerNumber + " at " + s.Position2 + " screen " + Camera.main.WorldToScreenPoint(s.transform.position) + " " + s.GetCurrentBehavior().GetType().Name + " silk " + s.RemainingSilkThreads + " anchored " + s.IsAnchored);
        foreach (string n in new[] { "Ant", "FireAnt", "Runner", "Marshfly", "Pacer" })
        {
            GameObject go = GameObject.Find(n);
            if (go != null) m_Out.WriteLine(n + " " + go.transform.position + " screen " + Camera.main.WorldToScreenPoint(go.transform.position));
        }
    }
}
