/*
 * Hands its menu tree entry to the main view when clicked.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {

    public StructureEntry Path;
    public MainView View;

    public void Click() {
        View.ButtonClick(Path);
    }
}
