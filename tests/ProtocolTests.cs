/*
 * Checks how incoming bytes are framed: the gateway splitting and joining Central messages, the
 * camera view joining length-prefixed PNG frames, and Wake-on-LAN packets built from a MAC in
 * three notations. Private ViewPort methods are called by reflection, so frames can be fed in
 * without a socket.
 */
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProtocolTests
{
    [Fact]
    public void GatewaySplitsAReadIntoItsMessagesAndJoinsOneSplitOverTwoReads()
    {
        using var rig = new Rig();
        rig.Ready();
        // One read carries DSoft 5 (0x0e), distance 200 (0x0d), offset 11 (0x0c), a 17-byte MAC
        // (0x09) and a PIN list (0x05) that claims 3 PINs but holds only 1, so its last message is
        // incomplete.
        rig.Receive(new byte[] { 0x0e, 5, 0x0d, 200, 0x0c, 11, 0x09 }.Concat(Encoding.ASCII.GetBytes("AA-BB-CC-DD-EE-FF")).Concat(new byte[] { 0x05, 3, 0x01, 0x00 }).ToArray());
        rig.Until(() => rig.Logged("<- 06 log issue") == 1, "the truncated message logged");
        rig.Wait(0.1f);
        MenuController menu = MenuController.Instance;
        Assert.Equal((5, 200, "11"), (menu.DSoftStatus, menu.DetectDistance, menu._AdminView.DepthView.T_offset.text));
        Assert.Equal("AA-BB-CC-DD-EE-FF", PlayerPrefs.GetString("ServerMac"));
        Assert.Equal(2, menu.CheckPin(1111));
        // This read finishes the list with 2 and 3, making PINs 1, 2 and 3, so 2 is an admin PIN
        // and 3 a user PIN; offset 12 follows in the same read.
        rig.Receive(0x02, 0x00, 0x03, 0x00, 0x0c, 12);
        rig.Wait(0.1f);
        Assert.Equal((2, 1, "12"), (menu.CheckPin(2), menu.CheckPin(3), menu._AdminView.DepthView.T_offset.text));
        Thread.Sleep(300);
        Assert.Equal(1, rig.Logged("<- 06 log issue"));
    }

    [Fact]
    public void CameraFramesAreJoinedOverReadsSplitWhenTwoArriveTogetherAndNonPngIsIgnored()
    {
        ViewPort port = new GameObject("ViewPort").AddComponent<ViewPort>();
        port.I_CamView = port.gameObject.AddComponent<Image>();
        port.I_CamView.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        byte[] Frame(byte[] data) => BitConverter.GetBytes((long)data.Length).Concat(data).ToArray();
        byte[] camera = Frame(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "camera.png")));
        byte[] title = Frame(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Languages", "en_title.png")));
        (int, int) Receive(params byte[][] reads)
        {
            foreach (byte[] read in reads) typeof(ViewPort).GetMethod("ProcessMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(port, new object[] { read, read.Length });
            typeof(ViewPort).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(port, null);
            return (port.I_CamView.sprite.texture.width, port.I_CamView.sprite.texture.height);
        }
        Assert.Equal((320, 240), Receive(camera[..3], camera[3..100], camera[100..]));
        // The title frame, a 20-byte frame of zeros and a frame holding the first three bytes of
        // the PNG signature arrive together; only the 64 by 32 title may be shown.
        Assert.Equal((64, 32), Receive(title.Concat(Frame(new byte[20])).Concat(Frame(new byte[] { 137, 80, 78 })).ToArray()));
        Assert.Equal((320, 240), Receive(camera));
        UnityEngine.Object.Destroy(port.gameObject);
    }

    [Fact]
    public void MagicPacketTakesMacsWithDashesColonsOrNoneAndRefusesAWrongLength()
    {
        using var rig = new Rig();
        foreach (string mac in new[] { "00-1A-2B-3C-4D-5E", "00:1A:2B:3C:4D:5E", "001A2B3C4D5E" })
        {
            SystemBootManager.SetMacAddress(mac);
            Assert.True(SystemBootManager.BootDaltabexSystem());
        }
        rig.Until(() => rig.Logged("<- wake-on-lan for 00-1A-2B-3C-4D-5E") == 3, "three magic packets");
        SystemBootManager.SetMacAddress("00-1A-2B-3C-4D");
        Assert.False(SystemBootManager.BootDaltabexSystem());
        Assert.False(SystemBootManager.IsCoupled());
    }
}
