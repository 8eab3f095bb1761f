/*
 * Keeps the player-count and difficulty sliders, their labels, the saved preferences and the
 * central system in step. Load restores both values from PlayerPrefs, defaulting to 1, into the
 * sliders and labels. Each slider change rounds the value, saves it and resends both values
 * together through MenuController.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameView : View {
    byte Players;
    byte Dificulty;
    public Slider S_Players;
    public Slider S_Dificulty;

    public Text T_Players;
    public Text T_Dificulty;
    

    public void Load() {
        Players = (byte)PlayerPrefs.GetInt("Players", 1);
        S_Players.value = Players;
        UpdatePlayersLabel();

        Dificulty = (byte)PlayerPrefs.GetInt("Dificulty", 1);
        S_Dificulty.value = Dificulty;
        UpdateDificultyLabel();
    }

    #region Slider Actions
    /// <summary>
    /// Rounds the slider's float to the nearest whole number before narrowing to byte, so 2.6
    /// becomes 3; both settings are sent on every change.
    /// </summary>
    public void ChangePlayers(float setting) {
        Players = (byte)Mathf.RoundToInt(setting);
        UpdatePlayersLabel();
        PlayerPrefs.SetInt("Players", Players);
        SendGameSettingsToCentral();
    }
    public void ChangeDificulty(float setting) {
        Dificulty = (byte)Mathf.RoundToInt(setting);
        UpdateDificultyLabel();
        PlayerPrefs.SetInt("Dificulty", Dificulty);
        SendGameSettingsToCentral();
    }

    public void SendGameSettingsToCentral() {
        MenuController.Instance.SendGameSettings(Players, Dificulty);
    }
    #endregion
    #region Label bounce back control
    void UpdatePlayersLabel() {
        // The label reads the slider's value, not the stored byte.
        T_Players.text = S_Players.value.ToString("R");
    }
    void UpdateDificultyLabel() {
        T_Dificulty.text = S_Dificulty.value.ToString("R");
    }
    #endregion
}
