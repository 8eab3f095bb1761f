using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LockTests
{
    [Fact]
    public void UserPinUnlocksWrongPinIsRefusedAndLockingStopsTheGame()
    {
        using var rig = new Rig();
        rig.Ready();
        // Typing 99, deleting one digit and typing 999 enters 9999, which matches no PIN.
        rig.Type("99");
        rig.Tap("BT_Del");
        rig.Type("999");
        Assert.True(rig.Visible("T_Incorrect"));
        rig.Type("1234");
        rig.Until(() => rig.Visible("MainView"), "the menu");
        rig.Tap("ButtonBase(Clone)#1");
        rig.Until(() => rig.Central.RunningGame == 10100, "the game");
        rig.Tap("BT_Lock");
        rig.Until(() => rig.Central.RunningGame == 0, "the game stopped");
        Assert.True(rig.Visible("LockView"));
    }

    [Fact]
    public void CheckPinTellsAdminUserAndUnknownPins()
    {
        using var rig = new Rig(false);
        MenuController.Instance.NewPins(new List<short> { 1111, 2222, 1234 });
        // CheckPin gives 2 for the first two PINs in the list, 1 for later ones and 0 for any
        // other PIN.
        Assert.Equal(new byte[] { 2, 2, 1, 0 }, new short[] { 1111, 2222, 1234, 9999 }.Select(MenuController.Instance.CheckPin));
    }

    [Fact]
    public void OnlyTheFirstTwoPinsOpenTheAdminPanels()
    {
        using var rig = new Rig();
        rig.Unlocked();
        rig.Tap("BT_Settings");
        rig.Type("1234");
        rig.Wait(1f);
        // 1234 is a user PIN, so only 2222, the second PIN, may open the panels.
        Assert.True(rig.Visible("T_Incorrect"));
        Assert.False(rig.Visible("AdminPanels"));
        rig.Type("2222");
        rig.Until(() => rig.Visible("AdminPanels"), "the admin panels");
        Assert.False(rig.Visible("AdminLock"));
        rig.Tap("BT_exit");
        Assert.True(rig.Visible("MainView") && !rig.Visible("AdminView"));
    }

    [Fact]
    public void AdminAddsSelectsRemovesAndClearsUserPins()
    {
        using var rig = new Rig();
        rig.Admin();
        Assert.Equal(new[] { "1234", "4321", "" }, new[] { rig.Text("PIN1"), rig.Text("PIN2"), rig.Text("PIN3") });
        rig.Tap("PIN2", "BT_PinRemove");
        rig.Until(() => rig.Text("PIN2") == "", "4321 removed");
        rig.Tap("BT_AddPin");
        Assert.False(rig.Get<Button>("BT_AddPin").interactable);
        rig.Type("5678");
        rig.Tap("BT_Add");
        rig.Until(() => rig.Text("PIN2") == "5678", "5678 added");
        rig.Type("1234");
        rig.Tap("BT_Add");
        // 1234 is already listed, so adding it again must show feedback.
        Assert.True(rig.Visible("T_Feedback"));
        rig.Tap("BT_AddPinExit", "PIN1", "BT_AdminPinRemove");
        rig.Until(() => rig.Text("PIN1") == "5678", "1234 removed");
        rig.Tap("BT_PinClear");
        rig.Until(() => rig.Text("PIN1") == "", "the user PINs cleared");
        Assert.Equal(new short[] { 1111, 2222 }, rig.Central.Pins);
    }

    [Fact]
    public void ANinthPinIsRefused()
    {
        using var rig = new Rig();
        // Four extra PINs bring the list to eight, so adding 5678 must be refused and the count
        // must stay at eight.
        rig.Central.Pins.AddRange(new short[] { 1, 2, 3, 4 });
        rig.Admin();
        rig.Tap("BT_AddPin");
        rig.Type("5678");
        rig.Tap("BT_Add");
        Assert.True(rig.Visible("T_Feedback"));
        rig.Wait(1f);
        Assert.Equal(8, rig.Central.Pins.Count);
    }

    [Fact]
    public void CouplingStoresTheCentralsMac()
    {
        using var rig = new Rig();
        rig.Admin();
        Assert.Equal("uncoupled", rig.Get<Image>("I_Coupled").sprite.name);
        rig.Tap("BT_CoupleTablet");
        rig.Until(() => SystemBootManager.IsCoupled(), "the MAC");
        rig.Wait(0.1f);
        Assert.Equal("00-1A-2B-3C-4D-5E", PlayerPrefs.GetString("ServerMac"));
        Assert.Equal("coupled", rig.Get<Image>("I_Coupled").sprite.name);
        Assert.Equal(0, rig.Logged("<- 06 log issue"));
    }

    [Fact]
    public void RebootAndShutdownOrdersReachTheCentral()
    {
        using var rig = new Rig();
        rig.Admin();
        rig.Tap("BT_RebootSystem", "BT_ShutdownSystem");
        rig.Until(() => rig.Logged("<- 14 reboot") == 1 && rig.Logged("<- 15 shutdown") == 1, "the orders");
    }
}
