/*
 * Loads one language at a time from JSON files in the Languages folder under StreamingAssets.
 * Awake collects the available codes from the file names and then loads the saved choice. Texts
 * come straight from the loaded container, while images and WAV audio are read from disk on every
 * request. Listeners of OnNewLanguageLoaded are notified after each load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class LanguageController : MonoBehaviour
{
    List<Language> languages = new List<Language>();

    public static LanguageController Instance;

    public UnityEvent OnNewLanguageLoaded = new UnityEvent();

    public List<string> AvailableLanguages = new List<string>();

    LanguageContainer _Current = new LanguageContainer();

    void Awake()
    {
        Instance = this;
        foreach (string file in Directory.GetFiles(GetPath(string.Empty), "*.json"))
        {
            AvailableLanguages.Add(Path.GetFileNameWithoutExtension(file));
        }
        AvailableLanguages.Sort();
        // With no saved choice, en is loaded; if no file exists for the code, ReadAllText throws.
        LoadLanguage(PlayerPrefs.GetString("Language", "en"));
    }

    public void LoadLanguage(string code)
    {
        _Current = JsonUtility.FromJson<LanguageContainer>(File.ReadAllText(GetPath(code + ".json")));
        OnNewLanguageLoaded.Invoke();
    }

    public string GetText(int ID)
    {
        return _Current.Texts[ID];
    }

    public Sprite GetImage(int ID)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.name = _Current.Images[ID];
        texture.LoadImage(File.ReadAllBytes(GetPath(texture.name)));
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    //16-bit PCM wave file
    public AudioClip GetAudio(int ID)
    {
        byte[] wave = File.ReadAllBytes(GetPath(_Current.AudioFiles[ID]));
        short channels = BitConverter.ToInt16(wave, 22);
        // This assumes a 44-byte header, with the channel count at offset 22 and the rate at 24.
        // For example, 88200 data bytes in stereo give 44100 samples, that is 22050 frames.
        float[] samples = new float[(wave.Length - 44) / 2];
        for (int i = 0; i < samples.Length; i++)
        {
            // Dividing by 32768 maps -32768..32767 into -1 to just under 1.
            samples[i] = BitConverter.ToInt16(wave, 44 + i * 2) / 32768f;
        }
        AudioClip clip = AudioClip.Create(_Current.AudioFiles[ID], samples.Length / channels, channels, BitConverter.ToInt32(wave, 24), false);
        clip.SetData(samples, 0);
        return clip;
    }

    string GetPath(string file)
    {
        return Path.Combine(Application.streamingAssetsPath, "Languages", file);
    }
}
