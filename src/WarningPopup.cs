/*
 * Slides a popup in from the left edge or back out by shifting both anchors one unit of parent
 * width per second, following the flag set by SetState.
 */
using UnityEngine;

public class WarningPopup : MonoBehaviour {

    private bool _Active;
    public RectTransform _PopupTrans;

    private void Update()
    {
        // Sliding in stops once anchorMin.x passes 0, then snaps the anchors to exactly 0 and 0.16
        // so any overshoot is removed.
        if (_Active == true && _PopupTrans.anchorMin.x < 0)
        {
            _PopupTrans.anchorMin = new Vector2(_PopupTrans.anchorMin.x + (1 * Time.deltaTime), _PopupTrans.anchorMin.y);
            _PopupTrans.anchorMax = new Vector2(_PopupTrans.anchorMax.x + (1 * Time.deltaTime), _PopupTrans.anchorMax.y);

            if (_PopupTrans.anchorMin.x > 0)
            {
                _PopupTrans.anchorMin = new Vector2(0f, _PopupTrans.anchorMin.y);
                _PopupTrans.anchorMax = new Vector2(0.16f, _PopupTrans.anchorMax.y);
            }
        }
        else if (_Active == false && _PopupTrans.anchorMax.x > 0)
        {
            _PopupTrans.anchorMin = new Vector2(_PopupTrans.anchorMin.x - (1 * Time.deltaTime), _PopupTrans.anchorMin.y);
            _PopupTrans.anchorMax = new Vector2(_PopupTrans.anchorMax.x - (1 * Time.deltaTime), _PopupTrans.anchorMax.y);
        }
        
    }

    public void SetState(bool active)
    {
        _Active = active;
    }
}
