/*
 * Three seconds after Start, boots the system automatically if the view is still active; a
 * successful boot shows a ten-second loading view.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartView : View {

    private void Start()
    {
        this.Invoke("BootSystem", 3f);
    }

    private void BootSystem()
    {
        if (this.gameObject.activeSelf)
        {
            BT_BootSystem_Clicked();
        }
    }

    #region UI_Events

    public void BT_BootSystem_Clicked()
    {
        if (SystemBootManager.BootDaltabexSystem()) {
            MenuController.Instance.LoadingScreen(10f);
        }
    }
    #endregion UI_Events
}
