// Stand-in for the outside script UnityMainThreadDispatcher: actions queued from any thread run in its Update,
// on the main thread.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static UnityMainThreadDispatcher _Instance;
    readonly Queue<Action> _Queue = new Queue<Action>();

    /// <summary>
    /// Gives null until an Awake has run, where the public script throws.
    /// </summary>
    public static UnityMainThreadDispatcher Instance() => _Instance;

    public void Enqueue(Action action)
    {
        lock (_Queue) _Queue.Enqueue(action);
    }

    void Awake() => _Instance = this;

    void Update()
    {
        while (true)
        {
            Action action;
            lock (_Queue)
            {
                if (_Queue.Count == 0) return;
                action = _Queue.Dequeue();
            }
            action();
        }
    }
}
