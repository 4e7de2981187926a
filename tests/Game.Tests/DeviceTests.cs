using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Device facts and the device rating; each test puts them back.</summary>
public class DeviceTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so these initialisers capture the values as they
    /// were before that test, for Dispose to restore.
    /// </summary>
    readonly RuntimePlatform m_platform = EngineHost.Platform;
    readonly DeviceType m_type = EngineHost.DeviceType;
    readonly string m_model = EngineHost.DeviceModel;
    readonly int m_memory = EngineHost.SystemMemorySize;
    readonly int m_frameRate = Application.targetFrameRate;
    readonly float m_fixedStep = Time.fixedDeltaTime;

    /// <summary>
    /// Clearing first means the counts Scene.Children gives later come only from objects this test
    /// creates.
    /// </summary>
    public DeviceTests() { Scene.Clear(); }

    public void Dispose()
    {
        EngineHost.Platform = m_platform;
        EngineHost.DeviceType = m_type;
        EngineHost.DeviceModel = m_model;
        EngineHost.SystemMemorySize = m_memory;
        // Set back to 0 rather than to a captured value; Measure is the only code here that
        // changes it.
        EngineHost.DeviceMaxFrameRate = 0;
        Application.targetFrameRate = m_frameRate;
        Time.fixedDeltaTime = m_fixedStep;
        EquivalentDevice.SetSavedDeviceFunctions(null, null);
        Scene.Clear();
    }

    [Fact]
    public void AnchorOffsetTVShiftsAWidgetOnATvOnly()
    {
        // Android with the Console device type is the TV case; the same widget on a Handheld
        // device keeps all four anchors at 0.
        EngineHost.Platform = RuntimePlatform.Android;
        EngineHost.DeviceType = DeviceType.Console;
        UIWidget tv = Widget(40, -30);
        // Offsets of 40 and -30 land on the left and right anchors and on the bottom and top
        // anchors, in the order Anchors reads them.
        Assert.Equal(new[] { 40, 40, -30, -30 }, Anchors(tv));

        EngineHost.DeviceType = DeviceType.Handheld;
        Assert.Equal(new[] { 0, 0, 0, 0 }, Anchors(Widget(40, -30)));
    }

    static UIWidget Widget(int x, int y)
    {
        // Built inactive so the fields are set before Awake, as a scene's serialised values are.
        GameObject go = new GameObject("Widget");
        go.SetActive(false);
        UIWidget widget = go.AddComponent<UIWidget>();
        AnchorOffsetTV offset = go.AddComponent<AnchorOffsetTV>();
        offset.Widget = widget;
        offset.OffsetX = x;
        offset.OffsetY = y;
        go.SetActive(true);
        return widget;
    }

    static int[] Anchors(UIRect r)
    {
        // The order is left, right, bottom, top, which the expected arrays in the TV test follow.
        return new[] { r.leftAnchor.absolute, r.rightAnchor.absolute, r.bottomAnchor.absolute, r.topAnchor.absolute };
    }

    [Fact]
    public void ReflectionEffectTakesItsParametersFromTheCamerasDefaultProjection()
    {
        GameObject go = new GameObject("Camera");
        Camera camera = go.AddComponent<Camera>();
        camera.fieldOfView = 60f;
        ScreenSpaceReflection effect = go.AddComponent<ScreenSpaceReflection>();
        // Both are set before the first Step, so the effect sees them on its first frame.
        effect.ReplacementShader = Shader.Find("Hidden/ViewSpaceNormals");
        effect.MaxSamples = 32;
        // A custom projection on the camera: the effect works from the default one and leaves the custom one in place.
        Matrix4x4 custom = Matrix4x4.Perspective(90f, 1f, 1f, 10f);
        camera.projectionMatrix = custom;
        // One engine step, after which the material's values are read.
        EngineHost.Step();

        Dictionary<string, object> values = MaterialValues(effect);
        // The default projection at 60 degrees uses half of that angle: 1 / tan 30° = 1.7320508.
        // On a 16:9 screen m00 = 1.7320508 / 1.7778 ≈ 0.9743.
        float m11 = 1f / Mathf.Tan(30f * Mathf.Deg2Rad);
        float m00 = m11 / (Screen.width / (float)Screen.height);
        Vector4 info = (Vector4)values["_ProjInfo"];
        // For example, with a width of 1920 and m00 ≈ 0.9743, info.x = -2 / (1920 × 0.9743) ≈
        // -0.001069. The check compares to 5 decimal places.
        Assert.Equal(-2f / (Screen.width * m00), info.x, 5);
        Assert.Equal(-2f / (Screen.height * m11), info.y, 5);
        Assert.Equal(1f / m00, info.z, 4);
        Assert.Equal(1f / m11, info.w, 4);
        Matrix4x4 projection = (Matrix4x4)values["_ProjectionMatrix"];
        Assert.Equal(m00, projection.m00, 4);
        Assert.Equal(m11, projection.m11, 4);
        Assert.Equal(projection.inverse, (Matrix4x4)values["_InverseProjectionMatrix"]);
        Assert.Equal(projection.inverse.transpose, (Matrix4x4)values["_InvTransProjMatrix"]);
        Assert.Equal(32f, (float)values["_MaxSamples"]);
        Assert.Equal(0.05f, (float)values["_RayMarchProp"]);
        Assert.Equal(custom, camera.projectionMatrix);
        Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);

        // With no custom projection the camera goes on following its field of view.
        camera.ResetProjectionMatrix();
        EngineHost.Step();
        // There is no Step between here and the assertion, so the check shows the matrix follows
        // the new field of view at once.
        Matrix4x4 at60 = camera.projectionMatrix;
        camera.fieldOfView = 90f;
        Assert.NotEqual(at60, camera.projectionMatrix);
    }

    /// <summary>The effect's material (ImageEffectBase keeps it protected) and the values set on it (the stand-in has no getters).</summary>
    static Dictionary<string, object> MaterialValues(ImageEffectBase effect)
    {
        // This covers public and non-public instance members, so the lookups work whatever access
        // the property and the field have.
        const BindingFlags ANY = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        Material material = (Material)typeof(ImageEffectBase).GetProperty("material", ANY).GetValue(effect);
        return (Dictionary<string, object>)typeof(Material).GetField("m_properties", ANY).GetValue(material);
    }

    [Fact]
    public void WeakDeviceRunsAt30WithSmallerPhysicsPoolsAndNoTowers()
    {
        // The saved rating is IPHONE4S and the save delegate ignores its argument. The frame rate
        // starts at 60 so the drop to 30 can be seen.
        EquivalentDevice.SetSavedDeviceFunctions(() => EquivalentDevice.DEVICE.IPHONE4S, d => { });
        Application.targetFrameRate = 60;
        new GameObject("Main").AddComponent<MainController>();
        EngineHost.Step();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0.035f, Time.fixedDeltaTime);
        // Clearing after the MainController step means the TileCache counts below come only from
        // the World.
        Scene.Clear();

        World world = new World(false);
        Assert.Equal(TileController.PHYSICS_TILE_CACHE_SIZE_LOW, Scene.Children("TileCache", "PhysicsTile(Clone)"));
        Assert.Equal(TileController.SIMPLE_PHYSICS_TILE_CACHE_SIZE_LOW, Scene.Children("TileCache", "SimplePhysicsTile(Clone)"));
        Assert.Empty(world.Sequences.ChooseFirstSequence().Ornaments);
        // Assert.DoesNotContain on strings checks for a substring, so no part of the world's log
        // may contain "ERROR".
        Assert.DoesNotContain("ERROR", world.Log);
    }

    [Fact]
    public void DeviceRatingDetectsFromTheModelOrMemorySavesItAndTheSavedOneWins()
    {
        EngineHost.Platform = RuntimePlatform.IPhonePlayer;
        // On iPhone the model decides the rating. "iPhone4,1" gives IPHONE4S even with 4096 MB,
        // and the other two models give their ratings with only 512 MB.
        Assert.Equal(EquivalentDevice.DEVICE.IPHONE4S, Detected("iPhone4,1", 4096));
        Assert.Equal(EquivalentDevice.DEVICE.IPHONE5S, Detected("iPad4,2", 512));
        Assert.Equal(EquivalentDevice.DEVICE.IPHONE6S, Detected("iPhone42,1", 512));
        // Elsewhere the memory decides, whatever the model says.
        EngineHost.Platform = RuntimePlatform.Android;
        // 900 MB gives IPHONE4S even though the model string matches one that the iPhone case
        // rates, so on Android the model is not used.
        Assert.Equal(EquivalentDevice.DEVICE.IPHONE4S, Detected("iPhone8,1", 900));
        Assert.Equal(EquivalentDevice.DEVICE.IPHONE6S, Detected("Generic Android", 4096));

        EngineHost.Platform = RuntimePlatform.IPhonePlayer;
        EngineHost.DeviceModel = "iPhone8,1";
        bool saved = false;
        // A rating is already saved (IPHONE3GS), so it is used instead of the model. The save flag
        // must stay false, showing that nothing is written back.
        EquivalentDevice.SetSavedDeviceFunctions(() => EquivalentDevice.DEVICE.IPHONE3GS, d => saved = true);
        Assert.True(EquivalentDevice.DeviceIsWorseThan(EquivalentDevice.DEVICE.IPHONE4));
        Assert.False(EquivalentDevice.DeviceIsWorseThan(EquivalentDevice.DEVICE.IPHONE3GS));
        Assert.False(saved);
    }

    /// <summary>The rating detected and saved with nothing saved, read back through DeviceIsWorseThan.</summary>
    static EquivalentDevice.DEVICE Detected(string model, int memory)
    {
        EngineHost.DeviceModel = model;
        EngineHost.SystemMemorySize = memory;
        // Starts at NONE and is filled only by the save delegate, so the value returned is
        // whatever EquivalentDevice chose to save.
        EquivalentDevice.DEVICE saved = EquivalentDevice.DEVICE.NONE;
        EquivalentDevice.SetSavedDeviceFunctions(() => EquivalentDevice.DEVICE.NONE, d => saved = d);
        Assert.False(EquivalentDevice.DeviceIsWorseThan(EquivalentDevice.DEVICE.NONE));
        Assert.False(EquivalentDevice.DeviceIsWorseThan(saved));
        // The device must be worse than the next rating up unless it is IPHONE6S, which this check
        // treats as the top. This pins the value returned to the rating DeviceIsWorseThan actually
        // works from.
        Assert.True(saved == EquivalentDevice.DEVICE.IPHONE6S || EquivalentDevice.DeviceIsWorseThan(saved + 1));
        return saved;
    }

    [Fact]
    public void SlowFramesInPlayLowerTheRatingButFullSpeedAndPausedFramesDoNot()
    {
        EquivalentDevice.DEVICE saved = EquivalentDevice.DEVICE.IPHONE6;
        Application.targetFrameRate = 60;
        // With a cap of 0 (the full-speed case) and then 20 fps frames that are paused, the rating
        // stays IPHONE6. Only 3.2 s at 40 fps against a 60 target lowers it to IPHONE4S.
        Assert.Equal(EquivalentDevice.DEVICE.IPHONE6, Measure(ref saved, 0, 4f, false));
        Assert.Equal(EquivalentDevice.DEVICE.IPHONE6, Measure(ref saved, 20, 4f, true));
        Assert.Equal(EquivalentDevice.DEVICE.IPHONE4S, Measure(ref saved, 40, 3.2f, false));
        // The lowered rating is also what DeviceIsWorseThan works from afterwards.
        Assert.True(EquivalentDevice.DeviceIsWorseThan(EquivalentDevice.DEVICE.IPHONE5));
    }

    /// <summary>Runs frames at the device's frame rate, measuring each (as paused frames when paused), and gives the saved rating.</summary>
    static EquivalentDevice.DEVICE Measure(ref EquivalentDevice.DEVICE saved, int deviceFps, float seconds, bool paused)
    {
        EquivalentDevice.DEVICE current = saved;
        // Both delegates share the local current, so a rating saved during one frame is read on
        // the next. It is copied back to saved after the loop so the next call starts from it.
        EquivalentDevice.SetSavedDeviceFunctions(() => current, d => current = d);
        EngineHost.DeviceMaxFrameRate = deviceFps;
        // Time advances by the unscaled frame time after each step. At 40 fps that is 0.025 s per
        // step, so 3.2 s takes about 128 steps.
        for (float time = 0f; time < seconds; time += Time.unscaledDeltaTime)
        {
            EngineHost.Step();
            // A paused frame is passed as a delta of 0, while the engine still steps at the
            // device's rate.
            EquivalentDevice.Update(paused ? 0f : Time.deltaTime);
        }
        saved = current;
        return current;
    }
}
