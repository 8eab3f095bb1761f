// example: builds in code the scene the Unity editor would hold for the scripts in src/, every object and
// public field they use, with each button, slider and key bound to the handler its name implies.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
    /// Builds the scene under an inactive root, then activates it, so Awake sees every field set.
    public static GameObject Build()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        Transform root = canvas.transform;
        // Prefabs stays inactive for good, so the ButtonBase and BtBase templates under it never
        // get Awake or Start, and Player neither lists nor finds them.
        Transform prefabs = Child(root, "Prefabs", false).transform;

        // When the canvas is activated, Awake runs object by object in child order, and on each
        // object in the order its components were added. So these five run before any view below,
        // and LanguageController runs before MenuController.
        GameObject controller = Child(root, "MenuController");
        controller.AddComponent<SystemBootManager>();
        controller.AddComponent<UnityMainThreadDispatcher>();
        controller.AddComponent<LanguageController>();
        TextureHolder icons = controller.AddComponent<TextureHolder>();
        // These are eight blank 64x64 icons, named icon0 to icon7.
        for (int i = 0; i < 8; i++) icons.ButtonIcons.Add(Blank("icon" + i));
        MenuController menu = controller.AddComponent<MenuController>();
        menu.TH = icons;
        menu.ButtonBase = Child(prefabs, "ButtonBase");
        menu.ButtonBase.AddComponent<Image>();
        // The template's Button calls Click on the MenuButton of the same object.
        menu.ButtonBase.AddComponent<Button>().onClick.AddListener(menu.ButtonBase.AddComponent<MenuButton>().Click);

        // Besides MenuController, only StartView and the two warning popups are built active at
        // the top level, and the popups are placed off-screen.
        StartView start = Add<StartView>(root, "StartView");
        Label(start.transform, "T_Starting", "Starting the system");
        Btn(start.transform, "BT_BootSystem", start.BT_BootSystem_Clicked);
        menu._Startview = start;

        menu._LoadingScreen = Add<LoadingView>(root, "LoadingView", false);
        Label(menu._LoadingScreen.transform, "T_Loading", "Loading...");

        // The chained assignment stores the view in MenuController and keeps a local for wiring
        // its buttons.
        LostContactView lost = menu._LostContact = Add<LostContactView>(root, "LostContactView", false);
        Label(lost.transform, "T_LostContact", "No contact with the Central");
        lost.BT_Boot = Btn(lost.transform, "BT_Boot", lost.BT_BootSystem_Clicked).gameObject;
        Btn(lost.transform, "BT_Reconnect", lost.BT_Reconnect_Clicked);

        FeedbackView feedback = menu._FeedbackView = Add<FeedbackView>(root, "FeedbackView", false);
        feedback.T_Text = Label(feedback.transform, "T_Text", "");
        feedback.BT_Exit = Btn(feedback.transform, "BT_Exit", feedback.Hide).gameObject;
        feedback.BT_Reboot = Btn(feedback.transform, "BT_Reboot", feedback.BT_Reboot_Clicked).gameObject;

        // Both popups are active but anchored left of the screen (see Popup), so show marks them
        // off-screen.
        menu._CallibrationWarning = Popup(root, "CallibrationWarning", "The play area is not calibrated");
        menu._BeamerOffWarning = Popup(root, "BeamerOffWarning", "The beamers are off");

        menu._LockView = Add<LockView>(root, "LockView", false);
        Keypad(menu._LockView);

        MainView main = menu._MainMenuView = Add<MainView>(root, "MainView", false);
        // The last argument adds an L_Text with that ID; the IDs used in this scene run from 0 to
        // 4.
        Label(main.transform, "T_Title", "Choose a game", 0);
        // L_Image and L_Audio are given the Image and AudioSource on their own objects.
        L_Image title = Add<L_Image>(main.transform, "I_Title");
        title.Img = title.gameObject.AddComponent<Image>();
        L_Audio voice = Add<L_Audio>(main.transform, "Voice");
        voice.Source = voice.gameObject.AddComponent<AudioSource>();
        main.Layout = Add<ScalingGridLayout>(main.transform, "Layout");
        main.Layout.Canvas = main.Layout.transform;
        main.Layout.MinAnchors = new Vector2(0f, 0.12f);
        main.Layout.MaxAnchors = new Vector2(1f, 0.88f);
        main.BT_Back = Btn(main.transform, "BT_Back", main.BT_Back_Click).gameObject;
        main.BT_Settings = Btn(main.transform, "BT_Settings", main.BT_Settings_Click).gameObject;
        Btn(main.transform, "BT_Lock", main.BT_Lock_Click);
        // The failure label starts hidden; BT_FailedText calls GO on its FailedText.
        FailedText failed = Label(main.transform, "T_Failed", "Failed").gameObject.AddComponent<FailedText>();
        failed.gameObject.SetActive(false);
        Btn(main.transform, "BT_FailedText", failed.GO);

        PublicPanel panel = Add<PublicPanel>(main.transform, "PublicPanel");
        panel.T_BeamerStatus = Label(panel.transform, "T_BeamerStatus", "Beamer:");
        Btn(panel.transform, "BT_BeamerPower", panel.BT_BeamerPower_Clicked);
        Btn(panel.transform, "BT_VolUp", panel.BT_VolUp_Clicked);
        Btn(panel.transform, "BT_VolDown", panel.BT_VolDown_Clicked);
        Btn(panel.transform, "BT_Depth", panel.BT_Depth_Click);
        panel.BT_BallSmall = Btn(panel.transform, "BT_BallSmall", panel.BT_SmallBalls);
        panel.BT_BallMed = Btn(panel.transform, "BT_BallMed", panel.BT_MediumBalls);
        // Medium balls start not interactable, so "tap BT_BallMed" is refused while this holds.
        panel.BT_BallMed.interactable = false;

        LanguageSwitcher language = menu.language = Add<LanguageSwitcher>(main.transform, "LanguageSwitcher");
        foreach (string code in new[] { "en", "nl", "fr", "de", "sp" }) language.languageImages.Add(Blank("flag_" + code));
        language.BtBase = Child(prefabs, "BtBase");
        language.BtBase.AddComponent<Image>();
        // BtBase is a second template like ButtonBase: its Button calls Clicked on its own
        // CustomButton.
        language.BtBase.AddComponent<Button>().onClick.AddListener(language.BtBase.AddComponent<CustomButton>().Clicked);

        GameView game = menu._GameView = Add<GameView>(root, "GameView", false);
        // BT_Game sits in MainView but shows GameView.
        Btn(main.transform, "BT_Game", game.Show);
        Label(game.transform, "T_PlayersLabel", "Players", 3);
        game.S_Players = Add<Slider>(game.transform, "S_Players");
        game.S_Players.onValueChanged.AddListener(game.ChangePlayers);
        game.T_Players = Label(game.transform, "T_Players", "");
        Label(game.transform, "T_DificultyLabel", "Difficulty", 4);
        game.S_Dificulty = Add<Slider>(game.transform, "S_Dificulty");
        game.S_Dificulty.onValueChanged.AddListener(game.ChangeDificulty);
        game.T_Dificulty = Label(game.transform, "T_Dificulty", "");
        Btn(game.transform, "BT_GameBack", game.Hide);

        AdminView admin = menu._AdminView = Add<AdminView>(root, "AdminView", false);
        // AdminLock is built active, so it appears as soon as AdminView does, while the
        // AdminPanels below stay hidden.
        LockView adminLock = menu._LockAdminView = Add<LockView>(admin.transform, "AdminLock");
        adminLock.AdminLogin = true;
        Keypad(adminLock);
        Transform content = Child(admin.transform, "AdminPanels", false).transform;
        // Index 0 is the lock and index 1 is the hidden content panels.
        admin.Panels = new[] { adminLock.gameObject, content.gameObject };
        Btn(content, "BT_exit", admin.BT_exit_Click);
        Btn(content, "BT_AdminPinClear", admin.BT_PinClear_Click);
        Btn(content, "BT_AdminPinRemove", admin.BT_PinRemove_Click);
        Btn(content, "BT_BeamKeyUp", admin.BT_BeamKeyUp_Click);
        Btn(content, "BT_BeamKeyDown", admin.BT_BeamKeyDown_Click);
        Btn(content, "BT_BeamFocusUp", admin.BT_BeamFocusUp_Click);
        Btn(content, "BT_BeamFocusDown", admin.BT_BeamFocusDown_Click);
        Btn(content, "BT_BeamZoomIn", admin.BT_BeamZoomIn_Click);
        Btn(content, "BT_BeamZoomOut", admin.BT_BeamZoomOut_Click);

        AdvancedPanel advanced = admin.AdvPanel = Add<AdvancedPanel>(content, "AdvancedPanel");
        advanced.S_Coupled = Blank("coupled");
        advanced.S_UnCoupled = Blank("uncoupled");
        advanced.I_Coupled = Add<Image>(advanced.transform, "I_Coupled");
        advanced.I_Coupled.sprite = advanced.S_UnCoupled;
        // There are six PIN slots. Slot i fills index i of PinDisplays and appends the same Text
        // to admin.Pins, so the two stay aligned.
        advanced.PinDisplays = new Text[6];
        for (int i = 0; i < advanced.PinDisplays.Length; i++)
        {
            PinLabel pin = Add<PinLabel>(advanced.transform, "PIN" + (i + 1));
            pin.AdvPanel = advanced;
            admin.Pins.Add(advanced.PinDisplays[i] = pin.text = pin.gameObject.AddComponent<Text>());
            pin._BG = Add<Image>(pin.transform, "BG");
            // Each slot gets its own blank sprite, which stays hidden until enabled.
            pin._BG.sprite = Blank("selected");
            pin._BG.enabled = false;
            Button select = pin.gameObject.AddComponent<Button>();
            // Clicking a slot runs pin.Select first, then admin.T_Pin_Clicked, in the order the
            // listeners were added. Because pin is declared inside the loop, each lambda holds its
            // own slot.
            select.onClick.AddListener(pin.Select);
            select.onClick.AddListener(() => admin.T_Pin_Clicked(pin.gameObject));
        }
        advanced.BT_AddPin = Btn(advanced.transform, "BT_AddPin", advanced.BT_AddPin_Clicked);
        Btn(advanced.transform, "BT_PinRemove", advanced.BT_PinRemove_Click);
        Btn(advanced.transform, "BT_PinClear", advanced.BT_PinClear_Click);
        Btn(advanced.transform, "BT_CoupleTablet", advanced.BT_CoupleTablet_Clicked);
        Btn(advanced.transform, "BT_RebootSystem", advanced.BT_RebootSystem_Clicked);
        Btn(advanced.transform, "BT_ShutdownSystem", advanced.BT_ShutdownSystem_Clicked);
        // AddPinPanel starts hidden and keeps a reference to the BT_AddPin button made just above,
        // so that line must come first.
        AddPinPanel addPin = advanced.P_AddPin = Add<AddPinPanel>(advanced.transform, "AddPinPanel", false);
        addPin.AddPin = advanced.BT_AddPin;
        addPin.DisplayText = Label(addPin.transform, "T_Display", "");
        addPin.Feedback = Label(addPin.transform, "T_Feedback", "This PIN cannot be added").gameObject;
        addPin.Feedback.SetActive(false);
        // Its digits go to BT_KeypadNr_Click instead of a LockView. Its buttons repeat the names 0
        // to 9 and BT_Del, so while several keypads are visible, Player tells them apart as 0#2
        // and so on.
        Keypad(addPin.transform, addPin.BT_KeypadNr_Click, addPin.BT_Del_Clicked);
        Btn(addPin.transform, "BT_Add", addPin.BT_AddClicked);
        Btn(addPin.transform, "BT_AddPinExit", addPin.BT_Exit_Clicked);

        BeamerPanel beamer = Add<BeamerPanel>(content, "BeamerPanel");
        beamer.T_BeamerStatus = Label(beamer.transform, "T_BeamerStatus", "Beamer:");
        Btn(beamer.transform, "BT_BeamerPower", beamer.BT_BeamerPower_Clicked);
        Btn(beamer.transform, "BT_KeyUp", beamer.BT_KeyUp_Clicked);
        Btn(beamer.transform, "BT_KeyDown", beamer.BT_KeyDown_Clicked);
        Btn(beamer.transform, "BT_HDMI1", beamer.BT_HDMI1_Clicked);
        Btn(beamer.transform, "BT_HDMI2", beamer.BT_HDMI2_Clicked);

        CallibrationPanel calibration = Add<CallibrationPanel>(content, "CallibrationPanel");
        // The indices given to ChangePanel match the order of SubPanels set at the end of this
        // block: 0 is depth, 1 is play area.
        Btn(calibration.transform, "BT_DepthPanel", () => calibration.ChangePanel(0));
        Btn(calibration.transform, "BT_PlayAreaPanel", () => calibration.ChangePanel(1));
        Btn(calibration.transform, "BT_ResetDSoft", calibration.ResetDSoftStatus);
        DepthCallibration depth = admin.DepthView = Add<DepthCallibration>(calibration.transform, "DepthCallibration", false);
        depth.T_offset = Label(depth.transform, "T_offset", "");
        Btn(depth.transform, "BT_OffsetUp", () => depth.ChangeOffset(true));
        Btn(depth.transform, "BT_OffsetDown", () => depth.ChangeOffset(false));
        PlayAreaCalibration area = admin.CalibrationView = Add<PlayAreaCalibration>(calibration.transform, "PlayAreaCalibration", false);
        area.Drawer = Add<LineRenderer>(area.transform, "Outline");
        ViewPort port = Add<ViewPort>(area.transform, "ViewPort");
        port.controller = area;
        // One Image serves as both area.I_ViewPort and port.I_CamView.
        area.I_ViewPort = port.I_CamView = port.gameObject.AddComponent<Image>();
        port.I_CamView.sprite = Blank("camera");
        Btn(area.transform, "BT_SetPlayArea", area.SetNewPlayArea);
        calibration.SubPanels = new[] { depth.gameObject, area.gameObject };

        // This single activation sends Awake and OnEnable to every component now on an active
        // path, in hierarchy order; hidden views get theirs when first shown.
        canvas.SetActive(true);
        return canvas;
    }

    /// <summary>
    /// Parenting comes before SetActive, so the state is applied with the final parent in place. An
    /// object under an inactive parent is not live, whatever its own flag says.
    /// </summary>
    static GameObject Child(Transform parent, string name, bool active = true)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(Transform parent, string name, bool active = true) where T : Component
    {
        return Child(parent, name, active).AddComponent<T>();
    }

    /// <summary>
    /// A negative languageID, the default, leaves the label untranslated; otherwise an L_Text
    /// holding that ID and the label is added beside the Text.
    /// </summary>
    static Text Label(Transform parent, string name, string text, int languageID = -1)
    {
        Text label = Add<Text>(parent, name);
        label.text = text;
        if (languageID >= 0)
        {
            L_Text translated = label.gameObject.AddComponent<L_Text>();
            translated.ID = languageID;
            translated.Label = label;
        }
        return label;
    }

    /// <summary>
    /// Every button also gets an Image, added after the Button component.
    /// </summary>
    static Button Btn(Transform parent, string name, UnityAction handler)
    {
        Button button = Add<Button>(parent, name);
        button.gameObject.AddComponent<Image>();
        button.onClick.AddListener(handler);
        return button;
    }

    /// <summary>
    /// Builds ten digit buttons named 0 to 9, plus BT_Del. nr is copied inside the loop because the
    /// for variable i is a single variable: lambdas capturing i would all see 10 once the loop
    /// ends.
    /// </summary>
    static void Keypad(Transform parent, UnityAction<string> number, UnityAction delete)
    {
        for (int i = 0; i < 10; i++)
        {
            string nr = i.ToString();
            Btn(parent, nr, () => number(nr));
        }
        Btn(parent, "BT_Del", delete);
    }

    /// <summary>
    /// Sets up LockView's prompt (ID 1), display, incorrect (ID 2) and correct labels, then the
    /// digit buttons wired to the view.
    /// </summary>
    static void Keypad(LockView view)
    {
        Label(view.transform, "T_EnterPin", "Enter your PIN", 1);
        view.KeyPadDisplayText = Label(view.transform, "T_Display", "");
        view.T_Incorrect = Label(view.transform, "T_Incorrect", "Incorrect PIN", 2).gameObject;
        view.T_Correct = Label(view.transform, "T_Correct", "Correct").gameObject;
        Keypad(view.transform, view.KeyPadNr_Click, view.KeyPadDel_Click);
    }

    /// <summary>
    /// With anchors from x -0.16 to 0 on a 1024-pixel-wide canvas, the popup spans x -163.84 to 0,
    /// just past the left edge, and 80% to 90% of the height.
    /// </summary>
    static WarningPopup Popup(Transform parent, string name, string text)
    {
        WarningPopup popup = Add<WarningPopup>(parent, name);
        popup._PopupTrans = (RectTransform)popup.transform;
        popup._PopupTrans.anchorMin = new Vector2(-0.16f, 0.8f);
        popup._PopupTrans.anchorMax = new Vector2(0f, 0.9f);
        Label(popup.transform, "T_Warning", text);
        return popup;
    }

    /// <summary>
    /// Each call makes a new 64x64 texture and sprite; show prints the sprite's name and texture
    /// size, such as [camera 64x64] for the viewport.
    /// </summary>
    static Sprite Blank(string name)
    {
        return Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
    }
}
