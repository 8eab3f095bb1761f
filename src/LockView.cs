/*
 * Collects a PIN from keypad buttons, shows one asterisk per digit, and passes it to
 * MenuController.CheckPin once four digits are entered. On success it shows the correct marker,
 * then after half a second opens admin panel 1 or switches to view 0. On failure it shows the
 * incorrect marker. OnEnable clears the entry and both markers and, outside admin mode, stops the
 * game.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockView : View {

    private string PIN = string.Empty;
    public Text KeyPadDisplayText;
    public GameObject T_Incorrect;
    public GameObject T_Correct;
    public bool AdminLogin = false;

    private void AddNumberToPin(char nr)
    {
        PIN = PIN + nr.ToString();
        RefreshLable();

        // This check runs after each digit, so the PIN is parsed at exactly four characters; for
        // example "0427" becomes 427.
        if (PIN.Length > 3)
        {
            KeyPadDisplayText.text = string.Empty;
            byte result = MenuController.Instance.CheckPin(short.Parse(PIN));

            // A result of 1 passes the normal lock but fails an admin login; 0 fails both.
            if (result == 0 || (result == 1 && AdminLogin == true))
            {
                LoginFailure();
            }
            else
            {
                LoginSuccess();
            }

            PIN = string.Empty;
        }
    }

    private void DeleteNumberFromPin()
    {
        if (PIN.Length > 0)
        {
            PIN = PIN.Remove(PIN.Length - 1);
            RefreshLable();
        }
    }

    private void RefreshLable()
    {
        KeyPadDisplayText.text = string.Empty;

        for (int i = 0; i < PIN.Length; i++)
        {
            KeyPadDisplayText.text = KeyPadDisplayText.text + "* ";
        }
    }

    private void LoginSuccess()
    {
        T_Incorrect.SetActive(false);
        T_Correct.SetActive(true);
        // Invoke finds the method by its name string, so renaming ChangeView silently breaks this
        // delayed call.
        this.Invoke("ChangeView", 0.5f);
    }

    private void ChangeView()
    {
        if (AdminLogin == true)
        {
            MenuController.Instance._AdminView.ChangePanel(1);
            this.gameObject.SetActive(false);
        }
        else
        {
            MenuController.Instance.ChangeView(this, 0);
        }
    }

    private void LoginFailure()
    {
        T_Incorrect.SetActive(true);
        T_Correct.SetActive(false);
    }

    private void OnEnable()
    {
        if (AdminLogin == false)
        {
            MenuController.Instance.StopGame();
        }
        KeyPadDisplayText.text = string.Empty;
        PIN = string.Empty;
        T_Incorrect.SetActive(false);
        T_Correct.SetActive(false);
    }

    //KeyPad
    #region UI_Events

    public void KeyPadDel_Click()
    {
        DeleteNumberFromPin();
    }

    public void KeyPadNr_Click(string nr)
    {
        // Only the first character of the button's string is taken.
        AddNumberToPin(nr[0]);
    }

    #endregion UI_Events
}
