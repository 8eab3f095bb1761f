using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void SwitchingLanguageChangesTextsImagesAndAudioAndTellsTheCentral()
    {
        using var rig = new Rig();
        rig.Unlocked();
        Assert.Equal(("Choose a game", "en_title.png", "en_welcome.wav"), (rig.Text("T_Title"), rig.Get<Image>("I_Title").sprite.name, rig.Get<AudioSource>("Voice").clip.name));
        // The second language button is Dutch.
        rig.Tap("BtBase(Clone)#2");
        Assert.Equal(("Kies een spel", "nl_title.png", "nl_welcome.wav"), (rig.Text("T_Title"), rig.Get<Image>("I_Title").sprite.name, rig.Get<AudioSource>("Voice").clip.name));
        // 64 and 800 are the width and sample count of the nl files.
        Assert.Equal((64, 800), (rig.Get<Image>("I_Title").sprite.texture.width, rig.Get<AudioSource>("Voice").clip.samples));
        Assert.Equal("nl", PlayerPrefs.GetString("Language"));
        // The language goes out as command 0x1d.
        rig.Until(() => rig.Central.Language == "nl", "the language sent");
    }
}
