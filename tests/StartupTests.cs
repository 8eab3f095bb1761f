/*
 * Checks startup and connection behaviour of the scene end to end. Each fact builds its own Rig in
 * a using declaration, so Dispose closes the scene's sockets and the Central before the next fact
 * runs. The facts cover the start, loading and lock sequence, wake-on-LAN, lost contact and
 * reconnection, and the timed hiding of the loading screen and failed text. The last fact tests
 * LoadingView's default time on its own.
 */
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void StartUpLoadsTheCentralsDataBehindTheLoadingScreenThenLocks()
    {
        using var rig = new Rig();
        Assert.True(rig.Visible("StartView"));
        rig.Until(() => rig.Visible("LoadingView"), "the loading screen");
        rig.Ready();
        MenuController menu = MenuController.Instance;
        // All four setup flags must be set once the lock screen shows, so the data loaded while
        // LoadingView was up.
        Assert.True(menu._PinsSetup && menu._MenuSctructureBuild && menu._BeamerSetup && menu._BallSizeSetup);
        // 1111 is the PIN Rig.Admin types to reach the admin panels; CheckPin returns 2 for it.
        Assert.Equal(2, menu.CheckPin(1111));
        Assert.False(rig.Visible("LoadingView") || rig.Visible("StartView"));
        // The prompt is checked after 0.1 s, which is two frames.
        rig.Wait(0.1f);
        Assert.Equal("Enter your PIN", rig.Text("T_EnterPin"));
    }

    [Fact]
    public void BootSendsAMagicPacketToTheCoupledMac()
    {
        using var rig = new Rig(true, ("ServerMac", "00:1A:2B:3C:4D:5E"));
        rig.Tap("BT_BootSystem");
        Assert.True(rig.Visible("LoadingView"));
        // The MAC is stored with colons but the expected log line uses dashes, so this checks the
        // address bytes rather than their format.
        rig.Until(() => rig.Logged("<- wake-on-lan for 00-1A-2B-3C-4D-5E") == 1, "the magic packet");
    }

    [Fact]
    public void WithoutTheCentralLostContactShowsAndItReconnectsWhenTheCentralIsBack()
    {
        // No Central is started, so the scene finds nothing at the loopback address.
        using var rig = new Rig(false, ("ServerMac", "00-1A-2B-3C-4D-5E"));
        rig.Until(() => rig.Visible("LostContactView"), "the lost contact view");
        Assert.True(rig.Visible("BT_Boot"));
        rig.StartCentral();
        rig.Ready();
    }

    [Fact]
    public void WhenTheCentralClosesTheConnectionTheTabletConnectsAgainAtOnce()
    {
        using var rig = new Rig();
        rig.Unlocked();
        // Half-closes each of the Central's private client sockets with Shutdown(Send), so the
        // tablet sees the Central end the connection.
        var clients = (List<Socket>)typeof(Central).GetField("_Clients", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rig.Central);
        lock (clients) clients.ForEach(c => c.Shutdown(SocketShutdown.Send));
        // A count of 2 is the first connection plus the new one.
        rig.Until(() => rig.Logged("tablet connected") == 2, "the new connection");
        rig.Wait(0.5f);
        Assert.True(rig.Visible("MainView") && !rig.Visible("LostContactView"));
        // Exactly one "06 log issue" line is expected across the drop and the reconnect.
        Assert.Equal(1, rig.Logged("<- 06 log issue"));
    }

    [Fact]
    public void LoadingScreenAndFailedTextHideAfterTheirTime()
    {
        using var rig = new Rig();
        rig.Unlocked();
        rig.Tap("BT_VolUp");
        // The loading screen must still show 1.5 s after BT_VolUp and be gone by 2.5 s. T_Failed
        // shows at 4.5 s and is gone by 5.5 s.
        rig.Wait(1.5f);
        Assert.True(rig.Visible("LoadingView"));
        rig.Wait(1f);
        Assert.False(rig.Visible("LoadingView"));
        rig.Tap("BT_FailedText");
        rig.Wait(4.5f);
        Assert.True(rig.Visible("T_Failed"));
        rig.Wait(1f);
        Assert.False(rig.Visible("T_Failed"));
    }

    [Fact]
    public void LoadingWithoutATimeLastsFiveMinutes()
    {
        LoadingView loading = new GameObject("Loading").AddComponent<LoadingView>();
        // A time of 0 falls back to 300 seconds, which is five minutes.
        loading.Begin(0f);
        Assert.Equal(300, loading.loadingTimeSec);
        UnityEngine.Object.Destroy(loading.gameObject);
    }
}
