/*
 * Builds one flag button per language offered by LanguageController, lays the buttons out side by
 * side, and keeps the chosen language in step across LanguageController, PlayerPrefs and the
 * central system. Each button is a CustomButton that carries its code and calls Clicked with it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class LanguageSwitcher : MonoBehaviour {

	// 0 EN - 1 NL - 2 FR - 3 DE - 4 SPAIN
	public List<Sprite> languageImages = new List<Sprite>();

	public GameObject BtBase;

	public Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();

	public void StartUp () {
		foreach(string code in LanguageController.Instance.AvailableLanguages) {
			GameObject g = Instantiate(BtBase);
			// Codes other than en, nl, fr, de and sp fall back to the first image.
			g.GetComponent<Image>().sprite = languageImages[GetCodeID(code)];
			g.GetComponent<CustomButton>().code = code;
			g.GetComponent<CustomButton>().onClick.AddListener(Clicked);
			// Dictionary.Add throws if the same code appears twice.
			Buttons.Add(code, g);
			g.transform.SetParent(transform);
			g.transform.localScale = new Vector3(1,1,1);
			g.GetComponent<RectTransform>().offsetMax = new Vector2(0,0);
			g.GetComponent<RectTransform>().offsetMin = new Vector2(0,0);
			// The layout runs after each add, so every button is repositioned each time a new one
			// is created.
			SortButtons();
		}

		// The saved choice, defaulting to "en", is applied only if it is still available, since
		// Clicked indexes Buttons by that code.
		if (LanguageController.Instance.AvailableLanguages.Contains(PlayerPrefs.GetString("Language", "en"))) {
			Clicked(PlayerPrefs.GetString("Language", "en"));
		}
	}

	#region Default Buttons
	int GetCodeID(string code) {
		switch (code) {
			case "en": return 0;
			case "nl": return 1;
			case "fr": return 2;
			case "de": return 3;
			case "sp": return 4;
			default: return 0;
		}
	}

	void SortButtons() {
		int i = 0;
		foreach (GameObject b in Buttons.Values) {

			RectTransform rt = b.GetComponent<RectTransform>();
			
			// Each button spans a quarter of the width after a small left gap, so the second (i =
			// 1) runs from 0.28 to 0.5; the vertical anchors are kept.
			rt.anchorMin = new Vector2(0.03f + (i * 0.25f), rt.anchorMin.y);
			
			rt.anchorMax = new Vector2(0.25f + (i * 0.25f), rt.anchorMax.y);
			i++;
		}
	}
	#endregion

	public void Clicked(string code) {
		LanguageController.Instance.LoadLanguage(code);
		foreach (GameObject g in Buttons.Values) {
			// All buttons are re-enabled and then the chosen one is disabled, so only the current
			// language cannot be clicked.
			g.GetComponent<Button>().interactable = true;
		}
		Buttons[code].GetComponent<Button>().interactable = false;
		PlayerPrefs.SetString("Language", code);
		MenuController.Instance.SetLanguage(code);
	}


	public void SendLanguageCode() {
		MenuController.Instance.SetLanguage(PlayerPrefs.GetString("Language", "en"));
	}
}

/// <summary>
/// Makes it possible to send button codes
/// </summary>

public class OnClick : UnityEvent<string>
{
	
}

/// <summary>
/// Passes its stored code to onClick when Clicked runs.
/// </summary>
public class CustomButton : MonoBehaviour {
	public string code;
	public OnClick onClick = new OnClick();
	public void Clicked() {
		onClick.Invoke(code);
	}
}
