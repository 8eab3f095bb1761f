// Stand-in for the Unity engine (not Unity's code): values, time, screen, log, settings, files and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() => $"({x:0.###}, {y:0.###})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        /// <summary>
        /// This prints only x and y, unlike Unity's Vector3, which also prints z.
        /// </summary>
        public override string ToString() => $"({x:0.#}, {y:0.#})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 size => new Vector2(width, height);
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1024x768 here, whereas Unity reports the actual screen or window
        /// size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>
        /// Only the type name and message are printed; Unity's log also carries the stack trace.
        /// </summary>
        public static void LogException(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath => AppContext.BaseDirectory;
    }

    /// Kept in a file in persistentDataPath; safe to call from socket threads.
    public static class PlayerPrefs
    {
        static readonly string _File = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static readonly Dictionary<string, string> _Values = File.Exists(_File)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_File)) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "")
        {
            lock (_Values) return _Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) => int.Parse(GetString(key, defaultValue.ToString()));

        public static void SetString(string key, string value)
        {
            lock (_Values) _Values[key] = value;
            // The file is written on every set, while Unity keeps changes in memory until Save or
            // quit.
            Save();
        }

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void DeleteAll()
        {
            lock (_Values) _Values.Clear();
            Save();
        }

        public static void Save()
        {
            lock (_Values) File.WriteAllText(_File, JsonSerializer.Serialize(_Values));
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// Reads the size of a PNG (its IHDR chunk); anything else is refused.
        public bool LoadImage(byte[] data)
        {
            // Only a PNG's size is read, with no pixels; Unity also decodes JPG and loads the
            // pixel data.
            if (data.Length < 24 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// rect and pivot are ignored here, unlike Unity, which uses them for the sprite's area and
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public class AudioClip : Object
    {
        public int samples, channels, frequency;
        float[] _Data;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _Data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, _Data, offsetSamples * channels, Math.Min(data.Length, _Data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
    }

    public class Camera : Behaviour
    {
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] _Positions = new Vector3[0];

        public int positionCount { get => _Positions.Length; set => Array.Resize(ref _Positions, value); }
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, _Positions, Math.Min(positions.Length, _Positions.Length));
        public Vector3 GetPosition(int index) => _Positions[index];
    }
}
