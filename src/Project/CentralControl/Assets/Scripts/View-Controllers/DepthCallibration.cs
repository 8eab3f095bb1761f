/*
 * Depth offset panel: enabling it sets DSoft state 4 and requests the offset, and the arrow
 * buttons step it by one.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepthCallibration : MonoBehaviour {

	public Text T_offset;

	private byte _Offset;

	#region Awake Methods
	void OnEnable() {
		MenuController.Instance.SetDSoftStatus (4);
		MenuController.Instance.GetOffset ();
	}
	#endregion

	public void SetOffsetText(byte offset) {
		_Offset = offset;
		T_offset.text = _Offset.ToString ();
	}

	public void ChangeOffset(bool upOrDown) {
		if (upOrDown) {
			// Byte arithmetic wraps, so 255 stepped up gives 0.
			_Offset++;
		}else {
			_Offset--;
		}
		MenuController.Instance.SetOffset(_Offset);
	}
}
