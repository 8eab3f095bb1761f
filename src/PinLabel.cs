/*
 * A selectable PIN label: selecting a non-empty label notifies its AdvancedPanel and highlights
 * it, while Deselect hides the background and restores dark grey text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class PinLabel : MonoBehaviour {

    public AdvancedPanel AdvPanel;

    public Image _BG;
    public Text text;

    public void Select() {
        if (text.text.Length > 0) {
            AdvPanel.PinSelected(this);
            _BG.enabled = true;
            text.color = Color.white;
        }
    }

    public void Deselect() {
        _BG.enabled = false;
        text.color = new Color32(50,50,50,255);
    }

}
