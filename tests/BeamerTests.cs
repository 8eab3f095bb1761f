using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BeamerTests
{
    [Fact]
    public void BeamerPowerPassesThroughBootToOnAndIsRefusedMeanwhile()
    {
        using var rig = new Rig();
        rig.Unlocked();
        Assert.Equal("Beamer: OFF", rig.Text("T_BeamerStatus"));
        Assert.DoesNotContain("BeamerOffWarning (off-screen)", rig.Do("show"));
        rig.Tap("BT_BeamerPower");
        Assert.True(rig.Visible("LoadingView"));
        rig.Until(() => rig.Text("T_BeamerStatus") == "Beamer: BOOT", "BOOT");
        rig.Tap("BT_BeamerPower");
        Assert.StartsWith("Beamers cannot be turned on or off", rig.Text("T_Text"));
        rig.Until(() => rig.Text("T_BeamerStatus") == "Beamer: ON" && !rig.Visible("LoadingView"), "ON");
        rig.Wait(0.5f);
        Assert.Contains("BeamerOffWarning (off-screen)", rig.Do("show"));
    }

    [Fact]
    public void BeamerKeystoneInputFocusZoomAndVolumeReachTheCentral()
    {
        using var rig = new Rig();
        rig.Admin();
        rig.Tap("BT_KeyUp");
        Assert.True(rig.Visible("LoadingView"));
        rig.Until(() => rig.Central.Keystone == 1 && !rig.Visible("LoadingView"), "keystone up");
        rig.Tap("BT_HDMI2");
        rig.Until(() => !rig.Central.Hdmi1 && !rig.Visible("LoadingView"), "HDMI 2");
        rig.Tap("BT_BeamKeyDown", "BT_BeamFocusUp", "BT_BeamZoomOut", "BT_exit", "BT_VolDown");
        // Keystone went up and then down, back to 0; focus up gives 1, while zoom out and volume
        // down give -1 each.
        rig.Until(() => (rig.Central.Keystone, rig.Central.Focus, rig.Central.Zoom, rig.Central.Volume) == (0, 1, -1, -1), "focus, zoom, volume");
    }

    [Fact]
    public void DepthResetWaitsForTheCentralAndTheOffsetStepsUp()
    {
        using var rig = new Rig();
        rig.Unlocked();
        rig.Tap("BT_Depth");
        rig.Wait(1f);
        Assert.True(rig.Visible("LoadingView"));
        rig.Until(() => !rig.Visible("LoadingView"), "the depth reset");
        rig.Admin();
        rig.Tap("BT_DepthPanel");
        rig.Until(() => rig.Text("T_offset") == "10", "the offset");
        Assert.Equal(4, rig.Central.DSoft);
        rig.Tap("BT_OffsetUp");
        rig.Until(() => rig.Text("T_offset") == "11", "the new offset");
        Assert.Equal(11, rig.Central.Offset);
    }

    [Fact]
    public void FourViewPortClicksAreDrawnAndSentAsCornersAndTheCameraPictureLoads()
    {
        using var rig = new Rig();
        rig.Admin();
        rig.Tap("BT_PlayAreaPanel");
        rig.Until(() => rig.Get<Image>("ViewPort").sprite.texture.width == 320, "a camera frame");
        foreach (string click in new[] { "100 600", "900 700", "120 100", "1000 50" }) Assert.Null(rig.Do("click ViewPort " + click));
        Assert.Contains("Outline line (100, 600) (900, 700) (1000, 50) (120, 100) (100, 600)", rig.Do("show"));
        rig.Tap("BT_SetPlayArea");
        // Each click is divided by a 1024 by 768 view with y flipped, e.g. (100, 600) gives 0.0977
        // and 1 - 0.78125 = 0.21875; they are sent in click order, though the outline joins them
        // as first, second, fourth, third.
        float[] sent = { 100 / 1024f, 1 - 600 / 768f, 900 / 1024f, 1 - 700 / 768f, 120 / 1024f, 1 - 100 / 768f, 1000 / 1024f, 1 - 50 / 768f };
        rig.Until(() => sent.Zip(rig.Central.Corners).All(c => Math.Abs(c.First - c.Second) < 1e-5), "the corners");
    }

    [Fact]
    public void TheCameraPictureConnectsAgainAfterTheCentralRestarts()
    {
        using var rig = new Rig();
        rig.Admin();
        rig.Tap("BT_PlayAreaPanel");
        rig.Until(() => rig.Logged("camera viewer connected") == 1, "the camera");
        rig.Central.Dispose();
        rig.Until(() => rig.Visible("LostContactView"), "the lost contact view");
        rig.StartCentral();
        rig.Until(() => rig.Logged("camera viewer connected") == 1, "the camera again");
    }

    [Fact]
    public void BallSizeButtonsFollowTheDetectionDistance()
    {
        using var rig = new Rig();
        rig.Unlocked();
        Assert.True(rig.Get<Button>("BT_BallSmall").interactable && !rig.Get<Button>("BT_BallMed").interactable);
        rig.Tap("BT_BallSmall");
        rig.Until(() => rig.Get<Button>("BT_BallMed").interactable, "medium balls enabled");
        Assert.False(rig.Get<Button>("BT_BallSmall").interactable);
        Assert.Equal((200, 5), (rig.Central.Distance, rig.Central.HalfSize));
        Assert.Equal(0, rig.Logged("<- 06 log issue"));
    }
}
