using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void LoadingALanguageChangesTheLabels()
    {
        PlayerPrefs.SetString("Language", "en");
        GameObject labels = new GameObject("Labels");
        labels.AddComponent<LanguageController>();
        L_Text title = labels.AddComponent<L_Text>();
        title.Label = labels.AddComponent<Text>();
        Engine.Step(0.1f);
        Assert.Equal("Choose a game", title.Label.text);
        LanguageController.Instance.LoadLanguage("nl");
        Assert.Equal("Kies een spel", title.Label.text);
        UnityEngine.Object.Destroy(labels);
    }
}
