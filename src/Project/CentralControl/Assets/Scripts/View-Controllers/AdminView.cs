/*
 * Admin screen that switches between its sub-panels and forwards pin and beamer button presses to
 * MenuController. It also hands data from the central system to its child panels: play-area
 * corners go to the calibration view and the detection offset goes to the depth view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdminView : View {
    
	public PlayAreaCalibration CalibrationView;
	public DepthCallibration DepthView;
	public AdvancedPanel AdvPanel;
	
	public List<Text> Pins;
	public Text _SelectedPin;
	Point[] _Corners = new Point[4];
	
	public byte SelectedPinIndex = 5; 
	
	public GameObject[] Panels;

	/// <summary>
	/// Changes the selected panel
	/// </summary>
	/// <param name="nr"></param>
	public void ChangePanel(int nr) {
		// Every panel is deactivated first so that only the one at nr stays active; an nr outside
		// the array throws.
		foreach(GameObject o in Panels) {
			o.SetActive(false);
		}
		Panels[nr].SetActive(true);
	}

	/// <summary>
	/// Sets the new corners of the playarea
	/// </summary>
	/// <param name="corners"></param>
	public void SetPlayArea(Vector2[] corners) {
		CalibrationView.SetNewCorners(corners);
	}
	
	public void SetOffsetNumber(byte offset) {
		DepthView.SetOffsetText (offset);
	}

	void OnEnable() {
        // Each time the view is enabled, it starts on the first panel.
        ChangePanel(0);
	}

	#region Click Method
	
	
	public void T_Pin_Clicked(GameObject sender) {
		// Remembers the clicked label; removal later sends that label's current text as the pin.
		_SelectedPin = sender.GetComponent<Text>();
	}
	
	public void BT_PinClear_Click() {
		MenuController.Instance.ClearPins();
	}
	
	public void BT_PinRemove_Click() {
		if (_SelectedPin != null) {
			MenuController.Instance.RemovePin (_SelectedPin.text);
		}
	}
	
	public void BT_BeamKeyDown_Click() {
		MenuController.Instance.BeamerKeystone (false);
	}
	public void BT_BeamKeyUp_Click() {
		MenuController.Instance.BeamerKeystone (true);
	}
	
	public void BT_BeamFocusDown_Click() {
		MenuController.Instance.BeamerFocus (false);
	}
	public void BT_BeamFocusUp_Click() {
		MenuController.Instance.BeamerFocus (true);
	}
	
	public void BT_BeamZoomOut_Click() {
		MenuController.Instance.BeamerZoom (false);
	}
	public void BT_BeamZoomIn_Click() {
		MenuController.Instance.BeamerZoom (true);
	}

	public void BT_exit_Click() {
		MenuController.Instance.ChangeView(this, 0);
	}
	#endregion
}
