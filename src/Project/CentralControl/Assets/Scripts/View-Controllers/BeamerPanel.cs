/*
 * Beamer controls that read the power state from MenuController every frame and send keystone,
 * input and power orders, raising the loading screen before each order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BeamerPanel : MonoBehaviour {

    public Text T_BeamerStatus;


	#region Update
	void Update() {
        // Keeps the text before the first colon and rewrites the part after it every frame, so
        // "Status: ON" stays "Status: ON" and an unknown status leaves only "Status:".
        string[] text = T_BeamerStatus.text.Split(':');
        T_BeamerStatus.text = text[0] + ":";
        switch (MenuController.Instance.BeamerStatus) {
            case 0: T_BeamerStatus.text += " OFF"; break;
            case 1: T_BeamerStatus.text += " ON"; break;
            case 2: T_BeamerStatus.text += " COOL"; break;
            case 3: T_BeamerStatus.text += " BOOT"; break;
            default: break;
        }   
	}
	#endregion



	#region Beamer Panel Actions

	public void BT_KeyUp_Clicked() {
        MenuController.Instance.LoadingScreen(-1f);
		MenuController.Instance.BeamerKeystone(true);
	}
		
	public void BT_KeyDown_Clicked() {
        MenuController.Instance.LoadingScreen(-1f);
		MenuController.Instance.BeamerKeystone(false);
	}
	
	public void BT_HDMI1_Clicked() {
        MenuController.Instance.LoadingScreen(-1f);
		MenuController.Instance.BeamerInputHDMI1 (true);
	}
	
	public void BT_HDMI2_Clicked() {
        MenuController.Instance.LoadingScreen(-1f);
		MenuController.Instance.BeamerInputHDMI1 (false);
	}
	
	public void BT_BeamerPower_Clicked() {
		// Power toggles only from 0 (off) or 1 (on); any other status gets a feedback message and
		// sends no order.
		switch (MenuController.Instance.BeamerStatus) {
			case 0: MenuController.Instance.LoadingScreen(-1f);
				MenuController.Instance.BeamerPower(true); 
				break;
			case 1: MenuController.Instance.LoadingScreen(-1f);
				MenuController.Instance.BeamerPower(false); 
				break;
			default: 
				MenuController.Instance.RecieveFeedback("Beamers cannot be turned on or off during a transitional state. Please wait."); 
				break;
		
		}
	}
	#endregion
}
