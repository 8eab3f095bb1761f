/*
 * Builds the example's scene for each test against a Central started from central.json on the
 * loopback address, and lets tests drive it through Player text commands. Frames advance in 0.05 s
 * steps of simulated time. Before each build, PlayerPrefs and MenuController's static
 * IsSystemReady are reset. Reflection reaches private members of the scene's gateway and ViewPort,
 * to inject messages and to close their sockets in Dispose. The assembly attribute runs tests one
 * at a time because they share that static state and the loopback Central.
 */
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// The example's scene against the Central stand-in on 127.0.0.1, frames stepped by the test.
sealed class Rig : IDisposable
{
    /// <summary>
    /// Flags for reading the private instance fields and methods of the scene's classes.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    public Central Central;
    public readonly GameObject Scene;

    /// <summary>
    /// Prefs are cleared and set, and IsSystemReady is reset, before Scene.Build so the new scene
    /// starts from this test's settings. The pairs are applied after the broadcast address, so a
    /// "BroadcastAddress" pair overrides it. Passing central false leaves Central null until
    /// StartCentral.
    /// </summary>
    public Rig(bool central = true, params (string Key, string Value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("BroadcastAddress", "127.0.0.1");
        foreach (var (key, value) in prefs) PlayerPrefs.SetString(key, value);
        MenuController.IsSystemReady = false;
        if (central) StartCentral();
        Scene = global::Scene.Build();
    }

    public void StartCentral()
    {
        Central = new Central(Path.Combine(AppContext.BaseDirectory, "central.json"));
        Central.Start();
    }

    public string Do(string line) => Player.Do(Scene, line);

    public void Tap(params string[] names)
    {
        // Each tap must return null from Player.Do. Any returned text fails the assertion and
        // shows the reply.
        foreach (string name in names) Assert.Null(Do("tap " + name));
    }

    /// <summary>
    /// "1234" becomes taps on "1", "2", "3" and "4".
    /// </summary>
    public void Type(string digits) => Tap(digits.Select(d => d.ToString()).ToArray());

    public bool Visible(string name) => Player.Find(Scene, name) != null;

    public T Get<T>(string name) => Player.Find(Scene, name).GetComponent<T>();

    public string Text(string name) => Get<Text>(name).text;

    public int Logged(string line)
    {
        // Counts exact matches while holding the Log's lock.
        lock (Central.Log) return Central.Log.Count(l => l == line);
    }

    public void Wait(float seconds)
    {
        // Runs about seconds / 0.05 frames; for example, 1.5 s is about 30 Steps.
        for (float t = 0; t < seconds; t += 0.05f) Step();
    }

    public void Until(Func<bool> condition, string what)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            // The 20 s limit is wall-clock time, not simulated time. On timeout the message
            // includes Player's "show" output.
            Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out waiting for " + what + "\n" + Do("show"));
            Step();
        }
    }

    void Step()
    {
        Engine.Step(0.05f);
        Thread.Sleep(2);
    }

    public void Ready() => Until(() => Visible("LockView"), "the lock screen");

    public void Unlocked()
    {
        Ready();
        Type("1234");
        Until(() => Visible("MainView"), "the main view");
    }

    public void Admin()
    {
        // Skips the PIN if the main view already shows, then opens settings and enters the admin
        // PIN 1111.
        if (!Visible("MainView")) Unlocked();
        Tap("BT_Settings");
        Type("1111");
        Until(() => Visible("AdminPanels"), "the admin panels");
    }

    /// <summary>
    /// Calls the gateway's private ProcessMessage with the bytes and their full length, without
    /// going through the network.
    /// </summary>
    public void Receive(params byte[] read) => Gateway.GetType().GetMethod("ProcessMessage", Private).Invoke(Gateway, new object[] { read, read.Length });

    /// <summary>
    /// Read anew from MenuController.Instance's private _Central on each access, so it follows the
    /// current scene.
    /// </summary>
    public object Gateway => typeof(MenuController).GetField("_Central", Private).GetValue(MenuController.Instance);

    /// Ends the scene's connections for good, as quitting the app would, so they don't reach the next test.
    public void Dispose()
    {
        if (Gateway is object gateway)
        {
            // Clears the gateway's _HaveConnected flag, then closes its own TcpClient; a null
            // client is skipped.
            gateway.GetType().GetField("_HaveConnected", Private).SetValue(gateway, false);
            ((TcpClient)gateway.GetType().GetField("_Central", Private).GetValue(gateway))?.Close();
        }
        // Child 1 of the calibration view holds the ViewPort whose private CameraOutput TcpClient
        // is closed as well.
        Transform area = MenuController.Instance._AdminView.CalibrationView.transform;
        ((TcpClient)typeof(ViewPort).GetField("CameraOutput", Private).GetValue(area.GetChild(1).GetComponent<ViewPort>()))?.Close();
        UnityEngine.Object.Destroy(Scene);
        // The Central is disposed after the scene is destroyed, and only if one was started.
        Central?.Dispose();
    }
}
