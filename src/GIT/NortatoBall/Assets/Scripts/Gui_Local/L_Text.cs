/*
 * Keeps the Text label in step with the current language by loading entry ID at Start and on each
 * OnNewLanguageLoaded event.
 */
using UnityEngine;
using UnityEngine.UI;

public class L_Text : MonoBehaviour
{

    public int ID;

    public Text Label;

    // Use this for initialization
    void Start()
    {
        LanguageController.Instance.OnNewLanguageLoaded.AddListener(Load);
        Load();
    }

    void Load()
    {
        Label.text = LanguageController.Instance.GetText(ID);
    }
}
