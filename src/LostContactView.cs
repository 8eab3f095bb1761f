/*
 * Shown when contact is lost. It offers the boot button only when SystemBootManager reports
 * coupling, and calls ReconnectWithCentral on a button press and every ten seconds from Update.
 */
using UnityEngine;

public class LostContactView : View {

    public GameObject BT_Boot;
    private float TimeCycle;

    private void OnEnable()
    {
        if (SystemBootManager.IsCoupled())
        {
            BT_Boot.SetActive(true);
        }
        else
        {
            BT_Boot.SetActive(false);
        }
    }

    public void BT_Reconnect_Clicked()
    {
        MenuController.Instance.ReconnectWithCentral();
    }

    public void BT_BootSystem_Clicked()
    {
        // A successful boot request covers the screen with a ten-second loading view.
        if (SystemBootManager.BootDaltabexSystem()) {
            MenuController.Instance.LoadingScreen(10f);
        }
    }

    private void Update()
    {
        if (TimeCycle < 10f) {
            TimeCycle += Time.deltaTime;
        }
        else {
            MenuController.Instance.ReconnectWithCentral();
            TimeCycle = 0f;
        }
    }

}
