/*
 * Builds a tree of StructureEntry nodes under Root from packed three-byte records, and turns a
 * node's children into instantiated button objects. BuildStructure must run first and sets
 * MenuSctructureBuild on MenuController when it finishes. LoadPath then makes buttons for an
 * entry's children; when none result, it starts a game with that entry's path instead. Each button
 * carries its entry and the main view, so clicking it leads back here through MainView.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class MenuContentLoader {

    /*
     * xxxxx(5):
     * 1. slot: 0/1 main levels
     * 2-5. slot: path indexes 0 - won't be ued, 1 - 1st element, 2 - 2nd element,...
     */


    private string _CurrentPath;
    public string currentDestination;
    private GameObject _BaseButton;

    public StructureEntry Root;

    public string GetCurrentPath() {
        return _CurrentPath;
    }

    public MenuContentLoader(GameObject baseButton) {
        _BaseButton = baseButton;

        Root = StructureEntry.GetRootEntry();
        
    }

    /// <summary>
    /// Each record is a 16-bit number read by BitConverter in machine byte order, followed by an
    /// icon byte; a trailing partial record is ignored.
    /// </summary>
    public void BuildStructure(byte[] structureData) {
        for (int i = 0; i < structureData.Length / 3; i++) {
            short nr = BitConverter.ToInt16(structureData, i * 3);
            // Digit 0 being '1' marks a first level entry, otherwise digit 1 picks second ('1') or
            // third level. Digits 2 to 4 give the child index at each level; for example 1230
            // becomes "01230", a second level entry at index 3 under first level index 2.
            string path = nr.ToString("D5");
            byte iconN = structureData[i * 3 + 2];

            if (path[0].Equals('1')) {
                StructureEntry first = Root.GetEntry((short)char.GetNumericValue(path[2]));
                // Existing entries only get their icon updated, so a parent record arriving after
                // its children replaces the placeholder icon 0.
                if (first == null) {
                    StructureEntry newEntry = new StructureEntry(Root, iconN, path);
                    short index = (short)char.GetNumericValue(path[2]);
                    Root.AddEntry(newEntry, index);
                }
                else {
                    first.IconId = iconN;
                }
            }
            else {
                //second level: 
                if (path[1].Equals('1')) {
                    StructureEntry first = Root.GetEntry((short)char.GetNumericValue(path[2]));
                    if (first == null) {
                        // A missing parent gets a placeholder with icon 0. Its path is formed by
                        // adding 10000, so "01230" becomes "11230", a first level path.
                        first = new StructureEntry(Root, 0x00, (nr + 10000).ToString("D5"));
                        Root.AddEntry(first, (short)char.GetNumericValue(path[2]));
                    }

                    StructureEntry second = first.GetEntry((short)char.GetNumericValue(path[3]));
                    if (second == null) {
                        first.AddEntry(new StructureEntry(first, iconN, path), (short)char.GetNumericValue(path[3]));
                    }
                    else {
                        second.IconId = iconN;
                    }
                }
                //third level
                else {
                    StructureEntry first = Root.GetEntry((short)char.GetNumericValue(path[2]));
                    if (first == null) {
                        first = new StructureEntry(Root, 0x00, (nr + 10000).ToString("D5"));
                        Root.AddEntry(first, (short)char.GetNumericValue(path[2]));
                    }

                    StructureEntry second = first.GetEntry((short)char.GetNumericValue(path[3]));
                    if (second == null) {
                        // Adding 1000 forms the placeholder second-level path, for example "00456"
                        // becomes "01456".
                        second = new StructureEntry(first, 0x00, (nr + 1000).ToString("D5"));
                        first.AddEntry(second, (short)char.GetNumericValue(path[3]));
                    }

                    StructureEntry third = second.GetEntry((short)char.GetNumericValue(path[4]));
                    if (third == null) {
                        second.AddEntry(new StructureEntry(second, iconN, path), (short)char.GetNumericValue(path[4]));
                    }
                    else {
                        third.IconId = iconN;
                    }
                }
            }
        }

        MenuController.Instance.MenuSctructureBuild = true;
    }

    public List<GameObject> LoadPath(StructureEntry entry) {
        StructureEntry[] entries = entry.GetEntriesBelow();

        List<GameObject> buttons = MakeButtons(entries, entry.GetPath());

        // No buttons means the entry is a leaf, so a game is started with its path.
        if (buttons.Count == 0) {
            MenuController.Instance.StartGame(entry.GetPath());
        }

        return buttons;

    }

    private List<GameObject> MakeButtons(StructureEntry[] entries, string basePath) {
        StringBuilder path = new StringBuilder(basePath);

        byte sPos = 2;
        if (this.Equals("Root")) {
            basePath = "11000";
        }

        if (basePath[0].Equals('0')) {
            sPos = 3;
        }
        if (basePath[1].Equals('0')) {
            sPos = 4;
        }

        List<GameObject> newButtons = new List<GameObject>();
        int counter = 0;

        // Null slots are skipped, and buttons follow the array order.
        foreach (var item in entries) {
            if (item != null) {
                path[sPos] = counter.ToString()[0];
                GameObject newBt = MonoBehaviour.Instantiate(_BaseButton);
                newBt.GetComponent<MenuButton>().Path = item;
                newBt.GetComponent<MenuButton>().View = MenuController.Instance._MainMenuView;
                // The entry's IconId indexes the sprite table TH.ButtonIcons.
                newBt.GetComponent<UnityEngine.UI.Button>().image.sprite = MenuController.Instance.TH.ButtonIcons[item.IconId];
                newButtons.Add(newBt);

                counter++;
            }
        }
        return newButtons;

    }

}
