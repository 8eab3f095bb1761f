/*
 * Coordinates the tablet UI. It holds the single instance that views reach through Instance,
 * forwards their requests to a CentralGateway and passes replies back into the views. Start begins
 * a polling chain: CheckSystemReadyStatus repeats every five seconds until SystemIsReady runs,
 * which then starts four more five-second polls for PINs, beamer, menu structure and ball size.
 * Each readiness flag is set through a property whose setter calls IsGuiReady, and only when all
 * four are true is the loading screen replaced by the lock view. LostConnectionWithCentral clears
 * the flags and ReconnectWithCentral restarts the chain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using UnityEngine;
using UnityEngine.UI;


public class MenuController : MonoBehaviour {

	/// <summary>
	/// Takes the directory two levels above the running assembly's code base and drops the first
	/// six characters of that string.
	/// </summary>
	public static string Root = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase)).Remove(0, 6);

	static MenuController _Instance;
	public static MenuController Instance { get { return _Instance; } }

	public GameObject ButtonBase;
	MenuContentLoader _ContentLoader;
	public TextureHolder TH;
	
	int _LoadingAttepts = 0;

	/// <summary>
	/// The four readiness flags that IsGuiReady needs all true; writing these public fields
	/// directly bypasses the setters, so no readiness check runs.
	/// </summary>
	public bool _MenuSctructureBuild = false;
	public bool _PinsSetup = false;
	public bool _BeamerSetup = false;
	public bool _BallSizeSetup = false;
    
	public static bool IsSystemReady = false;
	bool allReady = false;

	public bool MenuSctructureBuild {
		get { return _MenuSctructureBuild; }
		set { 
			if (_MenuSctructureBuild != value) {
				_MenuSctructureBuild = value;
				IsGuiReady ();
			}
		}
	}
	public bool PinsSetup { set { if (_PinsSetup != value) { _PinsSetup = value; IsGuiReady(); } } }
    public bool BallSizeSetup { set { if (_BallSizeSetup != value) { _BallSizeSetup = value; IsGuiReady(); } } }
	/// <summary>
	/// Every assignment, even of the same value, marks the beamer as set up; the off warning shows
	/// whenever the status is anything but 1.
	/// </summary>
	public byte BeamerStatus { get { return _BeamerStatus; } set { _BeamerStatus = value; _BeamerSetup = true; IsGuiReady (); _BeamerOffWarning.SetState (value != 1); } }

	byte _BeamerStatus;

	CentralGateway _Central; 

	List<short> _Pins;

    public byte DetectDistance = 250;
    public byte DSoftStatus;
    public bool IsCallibrated = true;

	public WarningPopup _CallibrationWarning;
	public WarningPopup _BeamerOffWarning;

	public MainView _MainMenuView;
	public LockView _LockAdminView;
	public LockView _LockView;
	public AdminView _AdminView;
	public GameView _GameView;
	public FeedbackView _FeedbackView;
	public LoadingView _LoadingScreen;
	public LostContactView _LostContact;
	public StartView _Startview;
	public LanguageSwitcher language;

	List<View> _Views;

	public void Initiate() {
	}

	public void Awake() {
		_Instance = this;
		// ChangeView's viewNumber indexes this order: 0 main, 1 lock, 2 admin, 3 game, 4 feedback,
		// 5 loading, 6 lost contact.
		_Views = new List<View> () { _MainMenuView, _LockView, _AdminView, _GameView, _FeedbackView, _LoadingScreen, _LostContact };
		_ContentLoader = new MenuContentLoader (ButtonBase);
	}


	public static void RunMethodOnMainThread(Action method) {
		UnityMainThreadDispatcher.Instance().Enqueue (method);
	}
	

	public void Start() {
		// The gateway must exist before LoadCentralData, since every poll calls into it.
		_Central = new CentralGateway ();
        language.StartUp();

		_GameView.Load ();

		LoadCentralData();
	}
	

	public void StopLoading() {
        _LoadingScreen.gameObject.SetActive(false);
	}


	void LoadCentralData() {
		_LostContact.Hide ();
		_LoadingScreen.Begin (-1f);
		CheckSystemReadyStatus ();
	}


	public void SystemIsReady() {
		_LostContact.Hide ();
		_Startview.Hide ();
		IsSystemReady = true;
        // The four polls start only while the loading screen is active, so a repeated ready signal
        // after the GUI is up does not restart them.
        if (_LoadingScreen.gameObject.activeSelf) {
            _Central.GetPlayAreaStatus();
            PINCheck();
			BeamerCheck ();
			MenuCheck ();
			BallSizeCheck ();
        }
	}


    void BallSizeCheck() {
        if (!_BallSizeSetup) {
            _Central.GetDetectionDistance();
            // Invoke finds the method by its string name, so renaming any of these polling methods
            // stops the retry without a compile error.
            Invoke("BallSizeCheck", 5);
        }
    }


	void MenuCheck() {
		if (!_MenuSctructureBuild) {
			_Central.GetMenuStructure ();
			Invoke ("MenuCheck", 5f);
		}
	}


	void PINCheck() {
		if (!_PinsSetup) {
			_Central.GetPINs ();
			Invoke ("PINCheck", 5f);
		}
	}


	void BeamerCheck() {
		if (!_BeamerSetup) {
			_Central.BeamerPowerQuery ();
			Invoke ("BeamerCheck", 5f);
		}
	}
	

	public void IsGuiReady() {
		// allReady makes the switch to the lock view happen once per connection;
		// LostConnectionWithCentral clears it.
		if (_PinsSetup && _MenuSctructureBuild && _BeamerSetup && _BallSizeSetup && !allReady) {
            allReady = true;
            _LoadingScreen.gameObject.SetActive (false);
			_MainMenuView.Setup ();
            _LockView.Show ();
			}
	}
	

	public void ConnectedToCentral() {
		_GameView.SendGameSettingsToCentral ();
		language.SendLanguageCode ();
	}


	public void RebootOrder() {
		_Central.RebootSystem();
	}
	

	public void ShutdownOrder() {
		_Central.ShutdownSystem ();
	}
	

	internal void LoadingScreen(float time) {
        _LoadingScreen.Begin(time);
	}
	

	public void ChangeView(View sender, int viewNumber) {
		// The target is shown before the sender is hidden, so passing the sender's own index
		// leaves it hidden.
		_Views [viewNumber].Show ();
		sender.Hide ();
	}
	

	public List<GameObject> LoadMenuButtonsWithPath(StructureEntry path) {
		return _ContentLoader.LoadPath(path);
	}
	

	public StructureEntry GetMenuRoot() {
		return _ContentLoader.Root;
	}
	

	public void GetMacAddress() {
		SystemBootManager.ClearMacLink ();
		_Central.GetMacAddressForCoupling ();
	}
	

	void CheckSystemReadyStatus() {
		if (!IsSystemReady) {
			_Central.CheckSystemStatus();
			Invoke ("CheckSystemReadyStatus", 5f);
		}
	}
	

	public void StartGame(string path) {
		if (IsCallibrated) {
            _LoadingScreen.Begin(6f);
			_Central.BootGame(path);
		} else {
			RecieveFeedback("Please callibrate the setup before playing. Contact an administrater if you do not know how.");
		}
    }
	

	public void LostConnectionWithCentral() {
		allReady = false;
		IsSystemReady = false;
		// The fields are cleared directly, bypassing the setters, so IsGuiReady does not run
		// during the reset.
		_MenuSctructureBuild = false;
		_PinsSetup = false;
		_BeamerSetup = false;
		_BallSizeSetup = false;
		foreach(View v in _Views) {
			v.Hide ();
		}
		_LostContact.Show ();
	}
	

	public void ReconnectWithCentral() {
		_Central.StartConnecting();
		LoadCentralData();
	}
	

	public void StopGame() {
		_Central.StopCurrentGame ();
	}


	public void NewPins(List<short> pins) {
		_Pins = pins;
		PinsSetup = true;

        _AdminView.AdvPanel.UpdatePinDisplay(_Pins);
	}
	

	/// <summary>
	/// Ranks a pin by its place in the list from the central system: 2 for the first two entries, 1
	/// for any later one, 0 if absent. For [1111, 2222, 3333], 2222 gives 2 and 3333 gives 1.
	/// NewPins must have run first, since _Pins starts null.
	/// </summary>
	public byte CheckPin(short pin) {
		if (_Pins.Contains (pin)) {
			if (_Pins.IndexOf(pin) < 2) {
				return 2;
			}
			return 1;
		}
		return 0;
	}
	
	
	#region Admin panel Action
	public void BeamerKeystone(bool up) { _Central.BeamerKeyStone (up); }
	public void BeamerFocus(bool up) { _Central.BeamerFocus (up); }
	public void BeamerZoom(bool zoomIn) { _Central.BeamerZoom (zoomIn); }
	public void BeamerVolume(bool up) { _Central.BeamerVolume (up); }
	public void BeamerPower(bool on) { _Central.BeamerPower (on); }
	public void BeamerPowerQuery() { _Central.BeamerPowerQuery (); }
	public void BeamerPowerUpdate(byte status) { BeamerStatus = status; }

	public void BeamerInputHDMI1(bool isHDMI1) { _Central.SetBeamerInput(isHDMI1); }

	/// <summary>
	/// Accepted only for a pin not already listed and while fewer than 8 are held; the local list
	/// changes only when NewPins runs.
	/// </summary>
	public bool AddPin(short pin) {
		if (CheckPin (pin) == 0) {
			if (_Pins.Count < 8) {
				_Central.AddPIN (pin);
				return true;
			}
		}
		return false;
	}


	public void ClearPins() {
		_Central.ClearUserPINs();
	}


	public void RemovePin(string pin) {
		// Int16.Parse throws on text that is empty, non-numeric or outside short range.
		_Central.RemovePIN(Int16.Parse(pin));
	}
	

	public void ResetDepth() {
		_Central.ResetDepth ();
	}


	public void GetPlayCorners() {
		_Central.GetPlayAreaCorners ();
	}


	public void SendNewPlayarea(Vector2[] corners) {
		_Central.Callibrate (new List<Vector2>(corners));
	}


	public void RecievePlayArea(List<Vector2> corners) {
		_AdminView.SetPlayArea (corners.ToArray());
	}
	

	public void RecieveFeedback(string msg) {
		// Any message containing "ERROR" is shown as blocking, with the reboot button in place of
		// exit.
		_FeedbackView.SetMessage (msg, msg.Contains("ERROR"));
		_FeedbackView.Show ();
	}
	

	public void RecieveMenuStructure(byte[] data) {
		_ContentLoader.BuildStructure (data);
	}


	public void PlayAreaCallibrated(byte AreaIsCallibrated) {
		// Only a value of exactly 1 counts as calibrated; StartGame refuses to start otherwise.
		IsCallibrated = AreaIsCallibrated == 1;
		_CallibrationWarning.SetState(!IsCallibrated);
	}
	

	public void SetLanguage(string code) {
		_Central.SetLanguage (code);
	}
	

	public void SwitchBallSize(byte halfsize, short distance) {
		_Central.SetHalfsize (halfsize);
		_Central.SetDetectionDistance (distance);
	}


    public void RecieveBallSize(byte dist) {
        BallSizeSetup = true;
        DetectDistance = dist;
    }


    public void RecieveDSoftStatus(byte status) {
        DSoftStatus = status;
    }


	public void RecieveOffset(byte offset) {
		_AdminView.SetOffsetNumber (offset);
	}


	#region DepthSense Core Minigame
	public void SetOffset(byte offset) {
		_Central.SetDetectionOffset (offset);
	}
	

	public void GetOffset() {
		_Central.GetDetectionOffset ();
	}


	public void SetDSoftStatus(byte state) {
		_Central.SetDSoftState (state);
	}
	

	public void GetDSoftStatus() {
		_Central.GetDSoftState ();
	}
	#endregion
	#endregion



	public void SendGameSettings(byte players, byte dificultySetting) {
		_Central.SendGameSettings (players, dificultySetting);
	}
}
