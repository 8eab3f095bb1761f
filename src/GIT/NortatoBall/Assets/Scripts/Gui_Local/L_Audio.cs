/*
 * Keeps the AudioSource clip in step with the current language by loading entry ID at Start and on
 * each OnNewLanguageLoaded event.
 */
using UnityEngine;
using UnityEngine.UI;

public class L_Audio : MonoBehaviour
{

    public int ID;

    public AudioSource Source;
    // Use this for initialization
    void Start()
    {
        LanguageController.Instance.OnNewLanguageLoaded.AddListener(Load);
        Load();
    }

    void Load()
    {
        Source.clip = LanguageController.Instance.GetAudio(ID);
    }
}
