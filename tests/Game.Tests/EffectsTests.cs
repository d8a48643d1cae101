using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The effects that compute, as the carriage house has them: drips, lightning, rain on the screen, a snow globe, a
// flickering lantern, a tinted beam, see-through leaves, the ant's LOD box, a wet floor, the spider's jump blur, the
// line meshes of a web.
public class EffectsTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();

    public void Dispose()
    {
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    static GameObject[] Drops(GameObject drip)
    {
        return drip.transform.Cast<Transform>().Select(t => t.gameObject).Where(go => go.name.StartsWith("WaterDrop")).ToArray();
    }

    // A drop runs from the path's top node down to its end, the first stretch faster; there it splashes and goes back
    // to the pool, and the splash after it.
    [Fact]
    public void ADropRunsDownItsPathSplashesAtItsEndAndGoesBackToThePool()
    {
        PCUITests.StartInLevel(m_DataPath);
        GameObject drip = GameObject.Find("Drip");
        Assert.True(GameRun.RunUntil(() => Drops(drip).Any(d => d.transform.position.y > 880f), 300));
        GameObject drop = Drops(drip).First(d => d.transform.position.y > 880f);
        Assert.InRange(drop.transform.position.x, 1197f, 1203f);
        EngineHost.RunFrames(60);
        Assert.InRange(drop.transform.position.y, 640f, 740f);
        Assert.InRange(drop.transform.position.x, 1197f, 1203f);
        Assert.True(GameRun.RunUntil(() => drop.transform.position.x > 1210f, 120));
        Assert.InRange(drop.transform.position.y, 420f, 500f);

        Assert.True(GameRun.RunUntil(() => !drop.activeSelf, 300));
        Assert.Same(ObjectPoolManager.Singleton.transform, drop.transform.parent);
        GameObject splash = drip.transform.Cast<Transform>().Select(t => t.gameObject).First(go => go.name.StartsWith("Splash"));
        Assert.Equal(new Vector2(1240f, 400f), (Vector2)splash.transform.position);
        Assert.True(GameRun.RunUntil(() => !splash.activeSelf, 60));
    }

    // Outside the wide area around the camera no drop is let fall and the drops on the way stop.
    [Fact]
    public void FarFromTheCameraTheDripStops()
    {
        PCUITests.StartInLevel(m_DataPath);
        GameObject drip = GameObject.Find("Drip");
        Assert.True(GameRun.RunUntil(() => Drops(drip).Length > 0, 300));
        GameEngine.Singleton.CurrentLevelData.CameraWideLODAreaWidth = 100f;
        EngineHost.RunFrames(1);
        Vector3[] stopped = Drops(drip).Select(d => d.transform.position).ToArray();
        EngineHost.RunFrames(300);
        Assert.Equal(stopped, Drops(drip).Select(d => d.transform.position).ToArray());
    }

    // On a rainy day lightning flashes now and then: the light and the window's frame brighten, one pane more each
    // flash, and the thunder starts once; after the strike the light and the panes are as before, the thunder goes on.
    [Fact]
    public void LightningFlashesTheLightAndTheWindowAndThundersOnceAStrike()
    {
        PCUITests.StartInLevel(m_DataPath, true);
        GameObject storm = GameObject.Find("Storm");
        LightningEffect lightning = storm.GetComponent<LightningEffect>();
        Color light = storm.GetComponent<SetAmbientLightScript>().ambientLight;
        Assert.True(GameRun.RunUntil(() => RenderSettings.ambientLight == light, 120));
        AudioSource thunder = storm.GetComponent<AudioSource>();
        thunder.Stop();

        Assert.True(GameRun.RunUntil(() => RenderSettings.ambientLight.r > light.r + 0.1f, 600));
        Assert.True(thunder.isPlaying);
        float struck = Time.realtimeSinceStartup - thunder.time;
        Assert.True(lightning.sprites[0].sprite.color.r > lightning.sprites[0].noLightningTint.r);
        Assert.Single(lightning.randoSprites, pane => pane.sprite.color != pane.noLightningTint);

        Assert.True(GameRun.RunUntil(() => RenderSettings.ambientLight == light, 120));
        Assert.Equal(lightning.sprites[0].noLightningTint, lightning.sprites[0].sprite.color);
        Assert.All(lightning.randoSprites, pane => Assert.Equal(pane.noLightningTint, pane.sprite.color));
        Assert.True(thunder.isPlaying);
        Assert.Equal(struck, Time.realtimeSinceStartup - thunder.time, 2);
    }

    // On a rainy day drops of rain come on the screen, at most six at a time, each in a band along an edge of the UI
    // camera's view; each fades in and out over its life, falls faster and faster, and goes at its end.
    [Fact]
    public void RainDropsComeNearTheScreensEdgesFadeFallAndGo()
    {
        PCUITests.StartInLevel(m_DataPath, true);
        RainScreenEffect rain = GameObject.Find("RainOnScreen").GetComponent<RainScreenEffect>();
        Transform[] before = rain.transform.Cast<Transform>().ToArray();
        Assert.True(GameRun.RunUntil(() => rain.transform.Cast<Transform>().Except(before).Any(), 600));
        Transform drop = rain.transform.Cast<Transform>().Except(before).Single();
        Vector3 start = drop.localPosition;
        Assert.True(start.x < 1280f * 0.2f || start.x > 1280f * 0.8f);
        Assert.True(start.y < 720f * 0.1f || start.y > 720f * 0.9f);
        tk2dSprite sprite = drop.GetComponent<tk2dSprite>();
        Assert.True(sprite.color.a < 0.2f);

        EngineHost.RunFrames(60);
        Assert.True(sprite.color.a > 0.2f);
        Assert.True(drop.localPosition.y < start.y);
        Assert.True(GameRun.RunUntil(() => drop == null, 300));
        Assert.InRange(rain.transform.childCount, 1, rain.maxOnScreen);
    }

    // The flakes in the snow globe now and then rise for a while, their gravity turned, then sink again.
    [Fact]
    public void TheSnowGlobesFlakesRiseForAWhileThenSinkAgain()
    {
        PCUITests.StartInLevel(m_DataPath);
        Rigidbody2D flake = GameObject.Find("SnowGlobe").GetComponentInChildren<Rigidbody2D>();
        SnowGlobeParticle particle = flake.GetComponent<SnowGlobeParticle>();
        Assert.True(GameRun.RunUntil(() => flake.gravityScale != particle.reverseGScale, 600));
        Assert.True(GameRun.RunUntil(() => flake.gravityScale == particle.reverseGScale, 600));
        float rose = Time.time;
        Assert.True(GameRun.RunUntil(() => flake.gravityScale == 0.05f, 600));
        Assert.Equal(particle.reverseGDuration, Time.time - rose, 1);
        Assert.True(GameRun.RunUntil(() => flake.gravityScale == particle.reverseGScale, 600));
        Assert.InRange(Time.time - rose, particle.reverseGDuration + particle.reverseGTimeMIN, particle.reverseGDuration + particle.reverseGTimeMAX + 0.1f);
    }

    // The lantern's flare swings around its brightness by its amplitude.
    [Fact]
    public void TheLanternsFlareFlickersAroundItsBrightness()
    {
        PCUITests.StartInLevel(m_DataPath);
        OscillateFlareIntensity flicker = GameObject.Find("Lantern").GetComponent<OscillateFlareIntensity>();
        LensFlare flare = flicker.GetComponent<LensFlare>();
        float low = float.MaxValue, high = float.MinValue;
        for (int i = 0; i < 120; i++)
        {
            EngineHost.RunFrames(1);
            low = Mathf.Min(low, flare.brightness);
            high = Mathf.Max(high, flare.brightness);
        }
        Assert.Equal(1f - flicker.m_Amplitude, low, 2);
        Assert.Equal(1f + flicker.m_Amplitude, high, 2);
    }

    // The beam shows its own copy of its mesh with a colour a corner; the tint is done once and the script goes.
    [Fact]
    public void TheBeamShowsACopyOfItsMeshTintedACornerEach()
    {
        PCUITests.StartInLevel(m_DataPath);
        GameObject beam = GameObject.Find("TintedBeam");
        Mesh shown = beam.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(4, shown.vertexCount);
        Assert.Equal(new[] { Color.white, Color.white, new Color(0.6f, 0.4f, 0.2f), new Color(0.6f, 0.4f, 0.2f) }, shown.colors);
        Assert.Null(beam.GetComponent<SetMeshVertexTintColor>());
    }

    // Where the spider shows under the leaves in the screen's corner, their nearest points fade most, farther ones
    // less, the far corner not at all; once the spider has gone they are whole again.
    [Fact]
    public void TheLeavesFadeWhereTheSpiderShowsUnderThemAndMendWhenItGoes()
    {
        Spider spider = PCUITests.StartInLevel(m_DataPath);
        GameObject leaves = GameObject.Find("ForegroundLeaves");
        Mesh mesh = leaves.GetComponent<MeshFilter>().sharedMesh;
        tk2dCamera ui = GameObject.FindWithTag("tk2dCamera").GetComponent<tk2dCamera>();
        Vector2 shows = ui.WorldToCameraSpace(spider.transform.position);
        Vector3[] points = mesh.vertices.Select(v => leaves.transform.TransformPoint(v)).ToArray();
        int nearest = Enumerable.Range(0, points.Length).OrderBy(i => ((Vector2)points[i] - shows).sqrMagnitude).First();
        int farthest = Enumerable.Range(0, points.Length).OrderBy(i => ((Vector2)points[i] - shows).sqrMagnitude).Last();
        Assert.True(mesh.colors32[nearest].a < 128);
        Assert.Equal(255, mesh.colors32[farthest].a);
        Assert.Equal(mesh.colors32.Min(c => c.a), mesh.colors32[nearest].a);

        Program.Run("touch 940 83");
        EngineHost.RunFrames(120);
        Program.Run("release");
        Assert.True(GameRun.RunUntil(() => mesh.colors32.All(c => c.a == 255), 300));
    }

    // The ant is stopped while its LOD box is outside the area around the camera, and goes on once the camera comes.
    [Fact]
    public void TheAntStopsOutsideTheAreaAroundTheCameraAndGoesOnWhenTheCameraComes()
    {
        PCUITests.StartInLevel(m_DataPath);
        Insect ant = GameObject.Find("INSECT_ANT").GetComponent<Insect>();
        ant.transform.position = new Vector3(1500f, ant.transform.position.y, 0f);
        EngineHost.RunFrames(2);
        Assert.False(ant.LOD_Box.bShouldBeActive);
        Vector3 stopped = ant.transform.position;
        EngineHost.RunFrames(120);
        Assert.Equal(stopped, ant.transform.position);

        Program.Run("touch 940 83");
        Assert.True(GameRun.RunUntil(() => ant.LOD_Box.bShouldBeActive, 300));
        Program.Run("release");
        Assert.True(GameRun.RunUntil(() => ant.transform.position != stopped, 300));
    }

    // The wet floor's spray emits by the floor's area: four times the prefab's rate on a floor four times as long.
    [Fact]
    public void TheWetFloorsSprayEmitsByTheFloorsArea()
    {
        PCUITests.StartInLevel(m_DataPath);
        ParticleSystem spray = GameObject.Find("WetFloor").GetComponentInChildren<ParticleSystem>();
        Assert.Equal(20f, spray.emissionRate);
        Assert.Equal(Vector3.one, spray.transform.localScale);
    }

    // A web's threads are line meshes: a pair of vertices a point, either side of it across the line (half a width
    // away), a quad between two points; the meshes follow their points as the spider lands on the web and it gives.
    [Fact]
    public void AWebsThreadsAreLineMeshesThatFollowTheirPoints()
    {
        SilkTests.SpinTheWeb();
        LineMesh spiral = GameObject.Find("Spiral").GetComponent<LineMesh>();
        Vector3[] before = AssertFollowsItsPoints(spiral, 1.5f);
        AssertFollowsItsPoints(GameObject.Find("RadialThread_0").GetComponent<LineMesh>(), 1f);

        SilkTests.Play(SilkTests.DropOntoTheWeb, new[] { "wait 10" });
        Assert.NotEqual(before, AssertFollowsItsPoints(spiral, 1.5f));
    }

    static Vector3[] AssertFollowsItsPoints(LineMesh line, float width)
    {
        Mesh mesh = line.GetComponent<MeshFilter>().sharedMesh;
        int points = mesh.vertexCount / 2;
        Assert.True(points >= 2);
        Assert.Equal((points - 1) * 6, mesh.triangles.Length);
        for (int i = 0; i < points; i++)
        {
            Vector3 a = mesh.vertices[i * 2];
            Vector3 b = mesh.vertices[i * 2 + 1];
            Assert.True(((a + b) * 0.5f - line.GetPosition(i)).magnitude < 0.01f);
            Assert.Equal(width, (a - b).magnitude, 2);
        }
        return mesh.vertices;
    }

    // Nothing in the game makes a skinned line mesh; one made here weighs each vertex between the first bone and its
    // nearest other bone, the nearer the heavier, and is drawn by a skinned renderer instead of its mesh renderer.
    [Fact]
    public void ASkinnedLineMeshWeighsEachVertexBetweenTheFirstBoneAndItsNearestOther()
    {
        PCUITests.StartInLevel(m_DataPath);
        SkinnedLineMesh line = new GameObject("SkinnedLine").AddComponent<SkinnedLineMesh>();
        line.AddPoint(Vector3.zero, Color.white, 2f);
        line.AddPoint(new Vector3(100f, 0f, 0f), Color.white, 2f);
        line.AddPoint(new Vector3(200f, 0f, 0f), Color.white, 2f);
        EngineHost.RunFrames(1);
        Transform[] bones = new[] { 0f, 100f, 200f }.Select(x => new GameObject("Bone").transform).ToArray();
        for (int i = 0; i < bones.Length; i++)
        {
            bones[i].parent = line.transform;
            bones[i].localPosition = new Vector3(i * 100f, 0f, 0f);
        }
        line.SetBonesAndWeightsByDistance(bones);

        Mesh mesh = line.GetComponent<SkinnedMeshRenderer>().sharedMesh;
        BoneWeight last = mesh.boneWeights[4];
        Assert.Equal(2, last.boneIndex0);
        Assert.Equal(0, last.boneIndex1);
        Assert.True(last.weight0 > last.weight1);
        Assert.Equal(1f, last.weight0 + last.weight1, 4);
        Assert.Equal(0, mesh.boneWeights[0].boneIndex0);
        Assert.Equal(bones, line.GetComponent<SkinnedMeshRenderer>().bones);
        EngineHost.RunFrames(1);
        Assert.Null(line.GetComponent<MeshRenderer>());
    }

    // The blur behind the jumping spider fades in as it jumps and out once it has landed.
    [Fact]
    public void TheJumpBlurFadesInAsTheSpiderJumpsAndOutOnceItLands()
    {
        Spider spider = PCUITests.StartInLevel(m_DataPath);
        Renderer blur = spider.jump_blur.GetComponent<Renderer>();
        Assert.False(blur.enabled);
        Program.Run("touch 640 83");
        EngineHost.RunFrames(2);
        Program.Run("move 800 400");
        EngineHost.RunFrames(2);
        Program.Run("release");
        EngineHost.RunFrames(3);
        Assert.True(blur.enabled);
        Assert.InRange(blur.material.color.a, 0.01f, 0.99f);
        EngineHost.RunFrames(10);
        Assert.Equal(1f, blur.material.color.a);

        Assert.True(GameRun.RunUntil(() => spider.GetCurrentBehavior() is SpiderBehavior_Walking, 600));
        EngineHost.RunFrames(10);
        Assert.False(blur.enabled);
    }
}
