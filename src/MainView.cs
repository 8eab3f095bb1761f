/*
 * Shows the buttons for one node of the menu tree. It navigates by reloading with a child entry
 * from MenuButton clicks, or with the parent entry from Back. Back is shown only away from the
 * root, and Settings only at the root.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainView : View {

    public ScalingGridLayout Layout;
    private StructureEntry _CurrentPath;

    public GameObject BT_Back;
    public GameObject BT_Settings;

    private Vector2 _MinAnchors = new Vector2(0f, 0.12f);
    private Vector2 _MaxAnchors = new Vector2(1f, 0.88f);
    private float _Spacing = 0.025f;
    private List<GameObject> _Items = new List<GameObject>();

	public void Setup() {
        LoadNewPath(MenuController.Instance.GetMenuRoot());
    }

    public void ButtonClick(StructureEntry data) {
        LoadNewPath(data);
    }

    private void LoadNewPath(StructureEntry path) {
        List<GameObject> btns = MenuController.Instance.LoadMenuButtonsWithPath(path);
        // An empty list, as for an entry with no children, leaves the current buttons, path and
        // button states unchanged.
        if (btns.Count > 0) {

            Layout.Clear();

            Layout.AddItems(btns.ToArray());
            BT_Back.SetActive(path != MenuController.Instance.GetMenuRoot());

            BT_Settings.SetActive(path == MenuController.Instance.GetMenuRoot());

            _CurrentPath = path;
        }
    }

    #region UI_Events
    public void BT_Back_Click() {
        // Does nothing when the current entry has no parent entry.
        if (_CurrentPath.GetMasterEntry() != null) {
            LoadNewPath(_CurrentPath.GetMasterEntry());
        }
    }
    
    public void BT_Lock_Click() {
        // Lock and Settings hand control to views 1 and 2 through MenuController.ChangeView.
        MenuController.Instance.ChangeView(this, 1);
    }

    public void BT_Settings_Click() {
        MenuController.Instance.ChangeView(this, 2);

    }
    #endregion UI_Events
}
