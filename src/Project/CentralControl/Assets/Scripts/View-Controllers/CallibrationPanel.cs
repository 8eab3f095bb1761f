using UnityEngine;

/// <summary>
/// Changes the active subpanel
/// </summary>
public class CallibrationPanel : MonoBehaviour {

	/// <summary>
	/// the subpanels
	/// </summary>
	public GameObject[] SubPanels;

	/// <summary>
	/// Changes the panel.
	/// </summary>
	/// <param name="nr">Nr.</param>
	public void ChangePanel(int nr) {
		foreach(GameObject o in SubPanels) {
			o.SetActive(false);
		}
		SubPanels[nr].SetActive(true);
	}

	/// <summary>
	/// Resets the current DSoftStatus
	/// </summary>
	public void ResetDSoftStatus() {
		MenuController.Instance.SetDSoftStatus(1);
	}
}
