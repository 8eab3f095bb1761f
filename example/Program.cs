// example: does the Unity player's part for the scripts in src/. KEY=VALUE arguments are stored with PlayerPrefs
// before the scene starts; frames run on this thread, typed lines are read on another and run between frames:
// show, tap NAME, slide NAME VALUE, click NAME X Y, wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

foreach (string arg in args)
{
    // Only the first '=' splits, so a value may contain '='; an argument with no '=' or starting
    // with '=' is skipped. "Language=nl" stores "nl" under Language.
    int split = arg.IndexOf('=');
    if (split > 0) PlayerPrefs.SetString(arg.Substring(0, split), arg.Substring(split + 1));
}
GameObject scene = Scene.Build();
var lines = new ConcurrentQueue<string>();
bool ended = false;
new Thread(() =>
{
    string typed;
    while ((typed = Console.ReadLine()) != null) lines.Enqueue(typed);
    // Volatile so the frame loop sees the end of input.
    Volatile.Write(ref ended, true);
}) { IsBackground = true }.Start();

Stopwatch clock = Stopwatch.StartNew();
double last = 0, waitUntil = 0;
while (true)
{
    double now = clock.Elapsed.TotalSeconds;
    // The first step gets only the time since the clock started.
    Engine.Step((float)(now - last));
    last = now;
    // Read before draining: once true, every typed line is already queued.
    bool done = Volatile.Read(ref ended);
    string line;
    // During a wait, lines stay queued while frames keep running.
    while (now >= waitUntil && lines.TryDequeue(out line))
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 0 && words[0] == "quit") Environment.Exit(0);
        if (words.Length > 0 && words[0] == "wait")
        {
            // Invariant culture, so "0.5" parses whatever the locale.
            if (words.Length > 1 && double.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double seconds)) waitUntil = now + seconds;
            else Console.WriteLine("usage: wait SECONDS");
        }
        else if (Player.Do(scene, line) is string output) Console.WriteLine(output);
    }
    // Ends only when input has ended, nothing is left queued and any wait is over.
    if (done && lines.IsEmpty && now >= waitUntil) Environment.Exit(0);
    Thread.Sleep(20);
}
