/*
 * Shows the beamer status, enables the ball-size button that suits the current detection distance,
 * and forwards panel buttons to MenuController. Most actions first show the loading screen: two
 * seconds for volume and ball size, and -1 for depth reset and power.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PublicPanel : MonoBehaviour{


    public Text T_BeamerStatus;
    public Button BT_BallMed;
    public Button BT_BallSmall;

    private void Update() {

        // Keeps the label text up to the first colon and rebuilds the suffix each frame, so the
        // prefix set on the label is preserved; an unknown status leaves only the prefix and
        // colon.
        string[] nv = T_BeamerStatus.text.Split(':');
        T_BeamerStatus.text = nv[0] + ":";
        switch (MenuController.Instance.BeamerStatus) {
            case 0:
                T_BeamerStatus.text += " OFF";
                break;
            case 1:
                T_BeamerStatus.text += " ON";
                break;
            case 2:
                T_BeamerStatus.text += " COOL";
                break;
            case 3:
                T_BeamerStatus.text += " BOOT";
                break;
            default:
                break;
        }


        // Below 249 only the medium-ball button is clickable, and from 249 up only the small-ball
        // button. The buttons are changed only when the wanted one is still disabled.
        if (MenuController.Instance.DetectDistance < 249) {
            if (BT_BallMed.interactable == false) {
                BT_BallMed.interactable = true;
                BT_BallSmall.interactable = false;
            }
        }
        else {
            if (BT_BallSmall.interactable == false) {
                BT_BallMed.interactable = false;
                BT_BallSmall.interactable = true;
            }
        }


    }
    #region UI_Events

    public void BT_Depth_Click() {
        MenuController.Instance.LoadingScreen(-1f);
        MenuController.Instance.ResetDepth();
    }

    public void BT_VolUp_Clicked() {
        MenuController.Instance.LoadingScreen(2f);
        MenuController.Instance.BeamerVolume(true);
    }

    public void BT_VolDown_Clicked() {
        MenuController.Instance.LoadingScreen(2f);
        MenuController.Instance.BeamerVolume(false);
    }

    public void BT_BeamerPower_Clicked() {
        // Power toggles only in state 0 (off) or 1 (on); cooling (2) and booting (3) produce a
        // feedback message instead.
        switch (MenuController.Instance.BeamerStatus) {
            case 0:
                MenuController.Instance.LoadingScreen(-1f);
                MenuController.Instance.BeamerPower(true);
                break;
            case 1:
                MenuController.Instance.LoadingScreen(-1f);
                MenuController.Instance.BeamerPower(false);
                break;
            default:
                MenuController.Instance.RecieveFeedback("Beamers cannot be turned on or off during a transitional state. Please wait.");
                break;
        }
    }

    //Ball Size
    public void BT_SmallBalls() {
        MenuController.Instance.LoadingScreen(2f);
        MenuController.Instance.SwitchBallSize(5, 200);
    }

    public void BT_MediumBalls()
    {
        MenuController.Instance.LoadingScreen(2f);
        MenuController.Instance.SwitchBallSize(7, 250);
    }
    #endregion UI_Events
}
