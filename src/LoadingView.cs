/*
 * Shows the loading view for a set time, then hides it. Begin sets the duration and activates the
 * object, OnEnable records the start time, and Update deactivates it once that time has passed.
 */
using UnityEngine;

public class LoadingView : View {

    public float loadingTimeSec = 5f;
    private float _start;

    public void Begin(float time) {
        if (time > 0) {
            loadingTimeSec = time;
        } else {
            // A zero or negative time falls back to 300 seconds.
            loadingTimeSec = 300;
        }
        gameObject.SetActive(true);
    }

    public void OnEnable() {
        _start = Time.time;
    }

    public void Update() {
        if (_start + loadingTimeSec < Time.time) {
            gameObject.SetActive(false);
        }
    }
}
