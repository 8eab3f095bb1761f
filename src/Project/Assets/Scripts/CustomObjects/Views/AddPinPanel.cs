/*
 * Keypad panel for entering a new pin. Digits accumulate in _EnteredPin and are shown spaced out.
 * Add parses the entry and asks MenuController to add it, and shows the feedback object for three
 * seconds if parsing or the request fails. Hiding resets the entry, the display and the feedback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The panel that handles the client side adding of allowed pins
/// </summary>
public class AddPinPanel : MonoBehaviour {
    public Text DisplayText;

    public GameObject Feedback;

    public Button AddPin;

    string _EnteredPin = string.Empty;

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
        HideFeedbackText();
        _EnteredPin = string.Empty;
        DisplayText.text = string.Empty;

        AddPin.interactable = true;
    }

    #region Click Methods
    /// <summary>
    /// Bs the exit clicked.
    /// </summary>
    public void BT_Exit_Clicked() {
        Hide();
    }
    /// <summary>
    /// Bs the nr_ click.
    /// </summary>
    public void BT_KeypadNr_Click(string number) {
        HideFeedbackText();
        // Once the entry is four characters long, further key presses are ignored.
        if (_EnteredPin.Length < 4) {
            _EnteredPin += number;
            UpdateDisplay();
        }
    }
    /// <summary>
    /// Bs the del_ clicked.
    /// </summary>
    public void BT_Del_Clicked() {
        HideFeedbackText();
        if (_EnteredPin.Length > 0) {
            _EnteredPin = _EnteredPin.Remove(_EnteredPin.Length - 1);
            UpdateDisplay();
        }
    }
    /// <summary>
    /// Bs the add clicked.
    /// </summary>
    public void BT_AddClicked() {
        HideFeedbackText();
        
        short pin;
        // An empty entry fails TryParse, so pressing Add with nothing typed shows the feedback
        // without calling MenuController.
        if (Int16.TryParse(_EnteredPin, out pin) && MenuController.Instance.AddPin(pin)) {
            _EnteredPin = string.Empty;
            DisplayText.text = string.Empty;
        } else {
            ShowFeedbackText();
        }
        
    }
    #endregion

    private void ShowFeedbackText() {
        Feedback.SetActive(true);
        // Invoke by name hides the feedback after three seconds; HideFeedbackText checks
        // activeSelf, so if the feedback is already hidden it does nothing.
        Invoke("HideFeedbackText", 3);
    }

    private void HideFeedbackText() {
        if (Feedback.activeSelf) {
            Feedback.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the display.
    /// </summary>
    private void UpdateDisplay() {
        // Puts a space after each character and trims the last one, so "123" becomes "1 2 3".
        string text = string.Empty;
        foreach (char c in _EnteredPin) {
            text += c.ToString();
            text += " ";
        }
        text = text.Trim();
        DisplayText.text = text;
    }
}
