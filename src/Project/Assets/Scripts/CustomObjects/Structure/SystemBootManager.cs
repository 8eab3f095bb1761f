using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Singleton containing the server mac address and attempts to start the server system
/// </summary>
public class SystemBootManager : MonoBehaviour {
	
	/// <summary>
	/// server mac address stored in local memory
	/// </summary>
	static string MacAdressOfServer = string.Empty;

	/// <summary>
	/// address the magicpacket is sent to
	/// </summary>
	static string BroadcastAddress;

	/// <summary>
	/// Awake this instance and retrieving the mac address from local memory
	/// </summary>
	void Awake() {
		MacAdressOfServer = PlayerPrefs.GetString("ServerMac", string.Empty);
		BroadcastAddress = PlayerPrefs.GetString("BroadcastAddress", "255.255.255.255");
		Debug.Log (MacAdressOfServer);
	}
	
	/// <summary>
	/// Determines whether this instance is coupled by checking if a mac address is known or not
	/// </summary>
	public static bool IsCoupled() {
		return !MacAdressOfServer.Equals (string.Empty);
	}
	
	/// <summary>
	/// Sets the mac address of this device to the given mac
	/// </summary>
	public static void SetMacAddress(string mac) {
		MacAdressOfServer = mac;
		PlayerPrefs.SetString ("ServerMac", mac);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Clears the mac adress link
	/// </summary>
	public static void ClearMacLink() {
		MacAdressOfServer = string.Empty;
		PlayerPrefs.SetString ("ServerMac", string.Empty);
		PlayerPrefs.Save();
	}
	

	
	/// <summary>
	/// sends the initation magicpacket.
	/// </summary>
	public static bool BootDaltabexSystem() {
		bool success = false;
		UdpClient udpClient = new UdpClient();
		byte[] packet = new byte[102];
		
		for (int i = 0; i <= 5; i++) {
			packet[i] = 0xff;
		}
		
		string[] macAdressStringArray = null;
		
		if (MacAdressOfServer.Contains("-")) {
			macAdressStringArray = MacAdressOfServer.Split ('-');
		} else if (MacAdressOfServer.Contains (":")) {
			macAdressStringArray = MacAdressOfServer.Split (':');
		} else  {
			var macArray = new System.Collections.Generic.List<string>();
			for (int i = 0; i <= 5; i++) {
				macArray.Add (MacAdressOfServer.Substring(i * 2, 2));
			}
			macAdressStringArray = macArray.ToArray();
		}
		
		if (macAdressStringArray.Length != 6) {
			MacAdressOfServer = string.Empty;
		} else {
			
			
			//Make entire MAC address packet
			int x = 6;
			for (int i = 0; i < 16; i++) {
				for(int j = 0; j < 6; j++ ) {
					packet[x + (i * 6) + j] = (byte)Convert.ToInt32(macAdressStringArray[j], 16);
				}
			}
			

			
			try {
				udpClient.Send(packet, packet.Length, new IPEndPoint(IPAddress.Parse(BroadcastAddress), 3));
				success = true;
			} catch (Exception) {}
		}
		udpClient.Dispose();
		return success;
	}
}
