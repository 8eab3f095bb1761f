/*
 * Keeps the Image sprite in step with the current language by loading entry ID at Start and on
 * each OnNewLanguageLoaded event.
 */
using UnityEngine;
using UnityEngine.UI;

public class L_Image : MonoBehaviour
{

    public int ID;

    public Image Img;
    // Use this for initialization
    void Start()
    {
        LanguageController.Instance.OnNewLanguageLoaded.AddListener(Load);
        Load();
    }

    void Load()
    {
        Img.sprite = LanguageController.Instance.GetImage(ID);
    }
}
