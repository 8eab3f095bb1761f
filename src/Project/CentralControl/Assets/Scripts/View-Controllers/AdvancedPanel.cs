/*
 * Advanced admin panel that shows the coupling state and the user pins, with buttons for pin
 * management, coupling, reboot and shutdown. Pin removal acts on the PinLabel last reported
 * through PinSelected, and a pin list update clears that selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvancedPanel : MonoBehaviour {
	
	public Image I_Coupled;
    public Sprite S_Coupled;
    public Sprite S_UnCoupled;

    public Text[] PinDisplays;

    public PinLabel _SelectedPin;

    public AddPinPanel P_AddPin;

	public Button BT_AddPin;


	void Update() {
		// The sprite is swapped only when it shows the opposite state, so frames where it already
		// matches do no work.
		if (SystemBootManager.IsCoupled() && I_Coupled.sprite == S_UnCoupled) {
            I_Coupled.sprite = S_Coupled;
			I_Coupled.color = new Color(0,255f,0);
		} else if (!SystemBootManager.IsCoupled() && I_Coupled.sprite == S_Coupled) {
            I_Coupled.sprite = S_UnCoupled;
			I_Coupled.color = new Color(225f,85f,0);
		}
	}

	public void UpdatePinDisplay(List<short> pins) {
        if (_SelectedPin != null) {
            _SelectedPin.Deselect();
            _SelectedPin = null;
        }
        
        int i = 0;
		foreach(var d in PinDisplays) {
            d.text = string.Empty;
            // The first two pins are skipped, so display i shows pins[i + 2]; with 5 pins,
            // displays 0 to 2 show pins 2 to 4 and the rest are blanked.
            if (i < pins.Count - 2) {
                d.text = pins[i + 2].ToString();
            }
            i++;
		}
	}


	#region Panel2 Actions
	public void BT_AddPin_Clicked() {
		P_AddPin.Show();
        BT_AddPin.interactable = false;
	}

	public void BT_PinClear_Click() {
		MenuController.Instance.ClearPins();
	}

	public void BT_PinRemove_Click() {
        if (_SelectedPin != null) {
            MenuController.Instance.RemovePin(_SelectedPin.text.text);
        }
	}

    public void PinSelected(PinLabel selected) {
        // Only one label stays selected: the previous one is deselected first.
        if (_SelectedPin != null) {
            _SelectedPin.Deselect();
        }
        _SelectedPin = selected;
    }

	public void BT_CoupleTablet_Clicked() {
		SystemBootManager.ClearMacLink();
		MenuController.Instance.GetMacAddress();
	}
	public void BT_RebootSystem_Clicked() {
		MenuController.Instance.RebootOrder();
	}
	public void BT_ShutdownSystem_Clicked() {
		MenuController.Instance.ShutdownOrder();
	}
	#endregion
}
