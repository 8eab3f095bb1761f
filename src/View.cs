/*
 * Shows or hides an element by toggling its GameObject's active state.
 */
using UnityEngine;

public class View : MonoBehaviour {

    public void Show() {
        this.gameObject.SetActive(true);
    }

    public void Hide() {
        this.gameObject.SetActive(false);
    }

}
