/*
 * Checks the game menu: moving through its levels, booting a leaf game, refusing games while
 * uncalibrated, building the tree from entries that arrive out of order, the button grid layout,
 * the game settings and the feedback view. The tree and grid tests build their objects directly
 * instead of going through taps.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MenuOpensItsLevelsGoesBackAndStartsALeafGame()
    {
        using var rig = new Rig();
        rig.Unlocked();
        Assert.True(rig.Visible("ButtonBase(Clone)#3") && !rig.Visible("ButtonBase(Clone)#4") && !rig.Visible("BT_Back"));
        rig.Tap("ButtonBase(Clone)#3", "ButtonBase(Clone)");
        Assert.Equal(new[] { "icon6", "icon7" }, new[] { "#1", "#2" }.Select(n => rig.Get<Image>("ButtonBase(Clone)" + n).sprite.name));
        rig.Tap("BT_Back", "BT_Back");
        Assert.True(rig.Visible("BT_Settings") && rig.Visible("ButtonBase(Clone)#3"));
        rig.Tap("ButtonBase(Clone)#2", "ButtonBase(Clone)#1");
        Assert.True(rig.Visible("LoadingView"));
        rig.Until(() => rig.Central.RunningGame == 1210, "game 1210");
    }

    [Fact]
    public void AnUncalibratedPlayAreaWarnsAndRefusesGames()
    {
        using var rig = new Rig();
        rig.Central.Calibrated = false;
        rig.Unlocked();
        Assert.DoesNotContain("CallibrationWarning (off-screen)", rig.Do("show"));
        rig.Tap("ButtonBase(Clone)#1");
        Assert.StartsWith("Please callibrate", rig.Text("T_Text"));
        rig.Wait(0.5f);
        Assert.DoesNotContain(rig.Central.Log, line => line.Contains("boot game"));
    }

    [Fact]
    public void DeeperEntriesArrivingBeforeTheirParentsStillBuildTheTree()
    {
        using var rig = new Rig(false);
        var loader = new MenuContentLoader(null);
        // Each entry is three bytes: a little-endian path and an icon byte. 0x0137 = 311 (00311,
        // third level), 0x04BA = 1210 (01210, second level) and 0x27D8 = 10200 (top entry 2, icon
        // 1), so children come before their parents.
        loader.BuildStructure(new byte[] { 0x37, 0x01, 6, 0xBA, 0x04, 2, 0xD8, 0x27, 1 });
        Assert.Equal(1, loader.Root.GetEntry(2).IconId);
        Assert.Equal("01210", loader.Root.GetEntry(2).GetEntry(1).GetPath());
        Assert.Equal("00311", loader.Root.GetEntry(3).GetEntry(1).GetEntry(1).GetPath());
        Assert.True(MenuController.Instance.MenuSctructureBuild);
    }

    [Fact]
    public void GridPutsUpToFourItemsOnOneRowAndFiveOnTwo()
    {
        ScalingGridLayout grid = new GameObject("Grid").AddComponent<ScalingGridLayout>();
        grid.Canvas = grid.transform;
        grid.MaxAnchors = new Vector2(1, 1);
        GameObject[] Items(int count) => Enumerable.Range(0, count).Select(i => new GameObject("Item")).ToArray();
        float[] Rows() => grid.Items.Select(i => i.GetComponent<RectTransform>().anchorMin.y).ToArray();
        grid.AddItems(Items(4));
        Assert.Single(Rows().Distinct());
        grid.Clear();
        grid.AddItems(Items(5));
        float[] rows = Rows();
        // Five items go on two rows, with the first two above the other three.
        Assert.True(rows[0] == rows[1] && rows[2] == rows[4] && rows[1] > rows[2]);
        grid.Clear();
        grid.MinAnchors = new Vector2(0.5f, 0);
        grid.AddItems(Items(2));
        // With MinAnchors.x at 0.5, the two items must sit centred in the right half: the gap to
        // 0.5 equals the gap to 1.
        Assert.Equal(1 - grid.Items[1].GetComponent<RectTransform>().anchorMax.x, grid.Items[0].GetComponent<RectTransform>().anchorMin.x - 0.5f, 5);
        UnityEngine.Object.Destroy(grid.gameObject);
    }

    [Fact]
    public void GameSettingsAreKeptAndSentAlsoOnConnect()
    {
        using var rig = new Rig(true, ("Players", "2"));
        rig.Until(() => rig.Central.Players == 2, "the settings sent on connect");
        rig.Unlocked();
        rig.Tap("BT_Game");
        Assert.Equal("2", rig.Text("T_Players"));
        rig.Do("slide S_Dificulty 3");
        Assert.Equal("3", rig.Text("T_Dificulty"));
        Assert.Equal(3, PlayerPrefs.GetInt("Dificulty"));
        rig.Until(() => rig.Central.Difficulty == 3, "the difficulty sent");
    }

    [Fact]
    public void FeedbackShowsAndAnErrorBlocksWithARebootButton()
    {
        using var rig = new Rig();
        rig.Unlocked();
        rig.Central.Feedback("Hello");
        rig.Until(() => rig.Visible("FeedbackView"), "the feedback");
        Assert.True(rig.Text("T_Text") == "Hello" && rig.Visible("BT_Exit") && !rig.Visible("BT_Reboot"));
        rig.Tap("BT_Exit");
        rig.Central.Feedback("ERROR beamer 2");
        rig.Until(() => rig.Visible("FeedbackView"), "the error");
        Assert.False(rig.Visible("BT_Exit"));
        rig.Tap("BT_Reboot");
        rig.Until(() => rig.Logged("<- 14 reboot") == 1, "the reboot order");
    }
}
