/*
 * Finds a central server with a UDP broadcast, keeps one TCP connection to it, sends it commands
 * that start with a one-byte opcode, and turns its replies into MenuController calls.
 * StartConnecting runs discovery through FindServerOnNetwork and then connects asynchronously.
 * ConnectedToCentral starts the receive loop and flushes waiting commands. SendMessage allows one
 * send in flight and parks the rest in _Queue, which DoneSending drains one message per
 * completion. RecieveMessage hands each read to ProcessMessage, which splits reads that hold
 * several replies and keeps a cut-off reply in _IncompleteMessage to join with the next read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Holds the buffer for one asynchronous read, which RecieveMessage gets back as AsyncState. A new
/// one is made for each read, so a single read returns at most 65536 bytes and an array handed to
/// ProcessMessage is never refilled while main-thread delegates still read it.
/// </summary>
public class AsyncSocketStateContainer
{
    public const int BufferSize = 65536;
    public byte[] Buffer = new byte[BufferSize];
}

class CentralGateway
{
    Queue<byte[]> _Queue = new Queue<byte[]>();

    TcpClient _Central;
    /// <summary>
    /// Counts tries since the last successful connect and is reset to zero in ConnectedToCentral.
    /// With the limit of 5, the first four failures retry and the fifth ends in LostConnection.
    /// </summary>
    byte _ConnectionAttempts = 0;
    byte _MaxConnectionAttempts = 5;
    /// <summary>
    /// True once EndConnect succeeds; StartConnecting then builds a fresh TcpClient instead of
    /// reusing this one.
    /// </summary>
    bool _HaveConnected = false;

    /// <summary>
    /// Volatile because it is cleared on the send-callback thread and read in SendMessage on
    /// whichever thread issues a command; it is set to true only under the _Queue lock.
    /// </summary>
    volatile bool IsSending = false;

    /// <summary>
    /// Set by ResetDepth; ProcessMessage acts on a 0x04 reply only while this is true, then clears
    /// it.
    /// </summary>
    bool RequestedCallibration = false;

    byte[] _IncompleteMessage = null; //start of a message whose rest comes with the next read

    /// <summary>
    /// Address found by the last discovery, or null when nothing answered; being static, it is
    /// shared across instances.
    /// </summary>
    public static string serverIp;

    string _BroadcastAddress;

    public CentralGateway()
    {
        // Discovery and connecting start at once on the calling thread; with no server, up to five
        // discovery waits of about a second each run before LostConnection.
        _BroadcastAddress = PlayerPrefs.GetString("BroadcastAddress", "255.255.255.255");
        StartConnecting();
    }

    public void StartConnecting()
    {
        // A new client is made on first use, after LostConnection nulled it, or after a connection
        // had succeeded; a client whose connect merely failed is reused.
        if (_Central == null || _HaveConnected)
        {
            _Central = new TcpClient();
            _HaveConnected = false;
        }
        //try to connect to central
        _ConnectionAttempts++;

        // Blocking discovery on the caller's thread; null means no server replied within the
        // receive timeout.
        serverIp = FindServerOnNetwork();




        if (serverIp != null)
        {
            try
            {
                // TCP port 2238 carries commands; the outcome arrives in ConnectedToCentral on a
                // callback thread, where EndConnect reports a failed connect.
                _Central.BeginConnect(serverIp, 2238, new System.AsyncCallback(ConnectedToCentral), _Central);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                // Retries recurse into StartConnecting, so at most five nested calls run before
                // giving up.
                if (_ConnectionAttempts < _MaxConnectionAttempts)
                {
                    StartConnecting();
                }
                else
                {
                    // Called directly rather than through RunMethodOnMainThread, so it runs on
                    // whichever thread called StartConnecting.
                    MenuController.Instance.RecieveFeedback("Central not found");
                    LostConnection();
                }
            }
        }
        else
        {
            if (_ConnectionAttempts < _MaxConnectionAttempts)
            {
                Debug.Log("no central found.");
                StartConnecting();
            }
            else
            {
                LostConnection();
            }
        }
    }


    string FindServerOnNetwork()
    {
        string serverIP = null;
        UdpClient udpC = new UdpClient();
        // Receive gives up after 1000 ms by throwing SocketException, which the catch below turns
        // into a null result.
        udpC.Client.ReceiveTimeout = 1000;

        // The one-byte probe 24 goes to UDP port 2235; a reply whose first byte is also 24 marks
        // the server, and its address is taken from the sender endpoint that Receive fills in.
        byte[] send_bytes = new byte[] { 24 };
        IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);
        udpC.EnableBroadcast = true;

        try
        {
            udpC.Send(send_bytes, 1, new IPEndPoint(IPAddress.Parse(_BroadcastAddress), 2235));
            if (udpC.Receive(ref anyIP)[0] == 24)
            {
                serverIP = anyIP.Address.ToString();
            }
            udpC.Close();
        } 
        catch (System.Net.Sockets.SocketException s)
        {
        }

        udpC.Close();
        return serverIP;
    }

    void ConnectedToCentral(System.IAsyncResult result)
    {

        try
        {
            Debug.Log("central connected");
            // EndConnect throws SocketException if the connect failed, which sends control to the
            // retry logic below before any state changes.
            _Central.EndConnect(result);
            _HaveConnected = true;
            _ConnectionAttempts = 0;
            // A fresh connection starts with no leftover bytes, so a partial reply from an older
            // connection is never joined to new data.
            _IncompleteMessage = null;
            AsyncSocketStateContainer c = new AsyncSocketStateContainer();
            // Starts the receive loop; RecieveMessage re-arms it after each read.
            _Central.Client.BeginReceive(c.Buffer, 0, c.Buffer.Length, SocketFlags.None, new System.AsyncCallback(RecieveMessage), c);
            // Only one queued message is sent here, and DoneSending sends the next when it
            // completes. Because C# lock is reentrant, SendMessage can take the same _Queue lock
            // from inside this block.
            lock (_Queue)
            {
                if (_Queue.Count > 0)
                {
                    SendMessage(_Queue.Dequeue());
                }
            }
            MenuController.RunMethodOnMainThread(delegate
            {
                MenuController.Instance.ConnectedToCentral();
            });
        }
        catch (SocketException e)
        {
            Debug.Log(e.Message);
            if (_ConnectionAttempts < _MaxConnectionAttempts)
            {
                StartConnecting();
            }
            else
            {
                LostConnection();
            }
        }
    }

    /// <summary>
    /// Drops the client so StartConnecting builds a new one. A pending RecieveMessage that then
    /// touches _Central lands in its NullReferenceException handler and stops.
    /// </summary>
    void LostConnection()
    {
        Debug.Log("lost connection");
        _HaveConnected = false;
        _Central.Close();
        _Central = null;

        MenuController.RunMethodOnMainThread(delegate
        {
            MenuController.Instance.LostConnectionWithCentral();
        });
    }

    #region Commands

    /// <summary>
    /// Commands in this region are one opcode byte followed by fixed arguments with no length
    /// prefix. Multi-byte values come from BitConverter in the machine's byte order, and a bool
    /// becomes one byte, 1 or 0. The flag is set before sending so that a prompt 0x04 reply is not
    /// ignored.
    /// </summary>
    public void ResetDepth()
    {
        List<byte> list = new List<byte>();
        list.Add(0x01);

        RequestedCallibration = true;
        SendMessage(list.ToArray());
    }

    public void GetPlayAreaCorners()
    {
        List<byte> list = new List<byte>();

        list.Add(0x02);
        SendMessage(list.ToArray());
    }

    public void SetSettings(byte filter, byte minSize)
    {
        List<byte> list = new List<byte>();
        list.Add(0x03);
        list.Add(filter);
        list.Add(minSize);
        SendMessage(list.ToArray());
    }

    /// <summary>
    /// Each corner adds two 4-byte floats, x and then 1 - y, which flips the vertical axis. Four
    /// corners make 1 + 32 = 33 bytes, the same layout that ProcessMessage reads for a 0x02 reply.
    /// </summary>
    public void Callibrate(List<Vector2> corners)
    {
        List<byte> list = new List<byte>();
        list.Add(0x04);

        foreach (Vector2 v in corners)
        {
            list.AddRange(BitConverter.GetBytes(v.x));
            list.AddRange(BitConverter.GetBytes(1 - v.y));
        }


        SendMessage(list.ToArray());
    }

    /// <summary>
    /// Called from the receive path whenever a reply can't be used; it goes through SendMessage, so
    /// it is queued like any command.
    /// </summary>
    public void LogIssue(string issue)
    {
        List<byte> list = new List<byte>();
        list.Add(0x06);


        SendMessage(list.ToArray());
    }

    public void GetPINs()
    {
        List<byte> list = new List<byte>();
        list.Add(0x07);
        SendMessage(list.ToArray());
    }

    public void ClearUserPINs()
    {
        List<byte> list = new List<byte>();
        list.Add(0x08);
        SendMessage(list.ToArray());
    }

    /// <summary>
    /// The short becomes two bytes, so the whole message is three bytes long.
    /// </summary>
    public void RemovePIN(short pin)
    {
        List<byte> list = new List<byte>();
        list.Add(0x09);
        list.AddRange(BitConverter.GetBytes(pin));
        SendMessage(list.ToArray());
    }
    public void AddPIN(short pin)
    {
        List<byte> list = new List<byte>();
        list.Add(0x0a);
        list.AddRange(BitConverter.GetBytes(pin));
        SendMessage(list.ToArray());
    }

    public void StopCurrentGame()
    {
        List<byte> list = new List<byte>();
        list.Add(0x0b);
        SendMessage(list.ToArray());
    }

    public void CheckSystemStatus()
    {
        List<byte> list = new List<byte>();
        list.Add(0x0c);
        SendMessage(list.ToArray());
    }

    /// <summary>
    /// The bool becomes a single byte, giving a two-byte message; the other Beamer commands below
    /// use the same layout.
    /// </summary>
    public void BeamerKeyStone(bool up)
    {
        List<byte> list = new List<byte>();
        list.Add(0x0d);
        list.AddRange(BitConverter.GetBytes(up));
        SendMessage(list.ToArray());
    }

    public void BeamerFocus(bool up)
    {
        List<byte> list = new List<byte>();
        list.Add(0x0e);
        list.AddRange(BitConverter.GetBytes(up));
        SendMessage(list.ToArray());
    }

    public void BeamerZoom(bool zoomIn)
    {
        List<byte> list = new List<byte>();
        list.Add(0x0f);
        list.AddRange(BitConverter.GetBytes(zoomIn));
        SendMessage(list.ToArray());
    }

    public void GetMenuStructure()
    {
        List<byte> list = new List<byte>();
        list.Add(0x10);
        SendMessage(list.ToArray());
    }

    /// <summary>
    /// The path text must parse as a 16-bit integer, because short.Parse throws FormatException or
    /// OverflowException otherwise, before anything is queued. "42" is sent as 0x11 followed by the
    /// two bytes of 42.
    /// </summary>
    public void BootGame(string path)
    {
        List<byte> list = new List<byte>();
        list.Add(0x11);
        list.AddRange(BitConverter.GetBytes(short.Parse(path)));
        SendMessage(list.ToArray());
    }

    public void BeamerVolume(bool VolUp)
    {
        List<byte> list = new List<byte>();
        list.Add(0x12);
        list.AddRange(BitConverter.GetBytes(VolUp));
        SendMessage(list.ToArray());
    }

    public void GetPlayAreaStatus()
    {
        List<byte> list = new List<byte>();
        list.Add(0x13);
        SendMessage(list.ToArray());
    }

    public void RebootSystem()
    {
        List<byte> list = new List<byte>();
        list.Add(0x14);
        SendMessage(list.ToArray());
    }

    public void ShutdownSystem()
    {
        List<byte> list = new List<byte>();
        list.Add(0x15);
        SendMessage(list.ToArray());
    }

    public void GetMacAddressForCoupling()
    {
        List<byte> list = new List<byte>();
        list.Add(0x16);
        SendMessage(list.ToArray());
    }

    public void BeamerPowerQuery()
    {
        List<byte> list = new List<byte>();
        list.Add(0x17);
        SendMessage(list.ToArray());
    }

    public void BeamerPower(bool on)
    {
        List<byte> list = new List<byte>();
        list.Add(0x18);
        list.AddRange(BitConverter.GetBytes(on));
        SendMessage(list.ToArray());
    }

    public void GetDetectionDistance()
    {
        List<byte> list = new List<byte>();
        list.Add(0x19);
        SendMessage(list.ToArray());
    }

    public void SetDetectionDistance(short distance)
    {
        List<byte> list = new List<byte>();
        list.Add(0x1a);
        list.AddRange(BitConverter.GetBytes(distance));
        SendMessage(list.ToArray());
    }
    public void GetDetectionOffset()
    {
        List<byte> list = new List<byte>();
        list.Add(0x1b);
        SendMessage(list.ToArray());
    }

    public void SetDetectionOffset(short offset)
    {
        List<byte> list = new List<byte>();
        list.Add(0x1c);
        list.AddRange(BitConverter.GetBytes(offset));
        SendMessage(list.ToArray());
    }

    /// <summary>
    /// The code goes as raw ASCII after the opcode with no length, so only the end of the message
    /// marks its size; Encoding.ASCII turns non-ASCII characters into '?'.
    /// </summary>
    public void SetLanguage(string code)
    {
        List<byte> list = new List<byte>();
        list.Add(0x1d);
        list.AddRange(Encoding.ASCII.GetBytes(code));
        SendMessage(list.ToArray());
    }

    public void SetHalfsize(byte halfsize)
    {
        List<byte> list = new List<byte>();
        list.Add(0x1e);
        list.Add(halfsize);
        SendMessage(list.ToArray());
    }

    public void GetDSoftState()
    {
        List<byte> list = new List<byte>();
        list.Add(0x1f);
        SendMessage(list.ToArray());
    }

    public void SetDSoftState(byte state)
    {
        List<byte> list = new List<byte>();
        list.Add(0x20);
        list.Add(state);
        SendMessage(list.ToArray());
    }

    public void SendGameSettings(byte players, byte dificultySetting)
    {
        List<byte> list = new List<byte>();
        list.Add(0x21);
        list.Add(players);
        list.Add(dificultySetting);
        SendMessage(list.ToArray());
    }

    public void SetBeamerInput(bool isHDMI1)
    {
        List<byte> list = new List<byte>();
        list.Add(0x22);
        list.AddRange(BitConverter.GetBytes(isHDMI1));
        SendMessage(list.ToArray());
    }
    #endregion

    
    /// <summary>
    /// Only one BeginSend runs at a time. Under the lock, a sender that finds one in flight queues
    /// the data and returns; otherwise it claims IsSending.
    /// </summary>
    void SendMessage(byte[] data)
    {
        lock (_Queue)
        {
            if(IsSending)
            {
                _Queue.Enqueue(data);
                return;
            }
            IsSending = true;
        }

        Debug.Log(data);
        try
        {
            // Completion goes to DoneSending, which releases IsSending and sends the next queued
            // message.
            _Central.Client.BeginSend(data, 0, data.Length, SocketFlags.None, new System.AsyncCallback(DoneSending), _Central);
            Debug.Log("send " + data[0]);
        }
        catch (Exception e)
        {
            // The flag is released so the next command can send again. A reconnect starts only if
            // a connection had been made and the socket now reports it is gone.
            IsSending = false;
            Debug.Log("failed to send");
            if (_HaveConnected && !_Central.Connected)
            {
                StartConnecting();
            }
        }
    }

    void DoneSending(System.IAsyncResult ar)
    {
        // Cleared before EndSend and the dequeue, so the SendMessage call below is not itself
        // queued.
        IsSending = false;

        try
        {
            _Central.Client.EndSend(ar);
        }
        catch (Exception e)
        {

        }
        // Sending from inside the lock works because the lock is reentrant. Each completion starts
        // at most one send, so the chain continues until the queue is empty.
        lock (_Queue)
        {
            if (_Queue.Count > 0)
            {
                SendMessage(_Queue.Dequeue());
            }
        }
    }
    


    void RecieveMessage(System.IAsyncResult result)
    {
        AsyncSocketStateContainer state = (AsyncSocketStateContainer)result.AsyncState;
        int recievedBytes = 0;

        try
        {
            recievedBytes = _Central.Client.EndReceive(result);
        }
        catch (SocketException e)
        {
            // A socket error on a dropped connection goes straight to reconnecting.
            if (!_Central.Connected)
            {
                StartConnecting();
                return;
            }

            // On a live connection the error is reported, and recievedBytes stays 0, so the code
            // below also reconnects.
            LogIssue(e.Message);
        }
        catch (NullReferenceException e)
        {
            // _Central was nulled by LostConnection while the read was pending, so the loop ends
            // here without re-arming.
            return;
        }

        // Zero bytes from EndReceive means the peer closed the connection.
        if (recievedBytes > 0)
        {
            ProcessMessage(state.Buffer, recievedBytes);
        }
        else
        {
            if (_Central.Connected)
            {


                LogIssue("Local Gui recieved empty message from central.");
            }
            StartConnecting();
            return;
        }
        // A fresh buffer for each read, because delegates queued by ProcessMessage may still read
        // the old one.
        AsyncSocketStateContainer newState = new AsyncSocketStateContainer();
        _Central.Client.BeginReceive(newState.Buffer, 0, newState.Buffer.Length, SocketFlags.None, new System.AsyncCallback(RecieveMessage), newState);
    }

    /// <summary>
    /// Each reply is an opcode byte plus a body whose size is fixed per opcode or given by a length
    /// field, and usedBytes counts what the current reply took. A reply cut off by the end of the
    /// read is stored by IsTruncated and the method returns, so any bytes after it are parsed only
    /// once the rest arrives.
    /// </summary>
    void ProcessMessage(byte[] payload, int recievedBytes)
    {


        if (_IncompleteMessage != null)
        {
            // Example: 5 saved bytes of a PIN list joined with a 10-byte read give a 15-byte
            // array, parsed from its first byte as if it had arrived whole.
            byte[] joined = new byte[_IncompleteMessage.Length + recievedBytes];
            Array.Copy(_IncompleteMessage, joined, _IncompleteMessage.Length);
            Array.Copy(payload, 0, joined, _IncompleteMessage.Length, recievedBytes);
            _IncompleteMessage = null;
            payload = joined;
            recievedBytes = joined.Length;
        }

        int usedBytes = 1;//plus the opcode

        switch (payload[0]) //check opcodes
        {
            case 0x02: //get playarea corners
                // Four corners of two floats each need 1 + 32 = 33 bytes. i steps by 2 over 0 to
                // 6, so corners are read from offsets 1/5, 9/13, 17/21 and 25/29, and y is flipped
                // back with 1 - y as in Callibrate.
                if (IsTruncated(payload, recievedBytes, 1 + 8 * 4))
                {
                    return;
                }
                List<Vector2> corners = new List<Vector2>();
                for (int i = 0; i < 8; i += 2)
                {
                    corners.Add(new Vector2(BitConverter.ToSingle(payload, i * 4 + 1), 1 - BitConverter.ToSingle(payload, (i + 1) * 4 + 1)));
                }
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.RecievePlayArea(corners);
                });
                usedBytes += corners.Count * 8;
                break;

            case 0x03: //get menu structure
                //strucutre length(16bits) + strucutre
                if (IsTruncated(payload, recievedBytes, 3))
                {
                    return;
                }
                // The length is a signed 16-bit value, so a body can be at most 32767 bytes, and
                // negative values are rejected. Example: length 100 needs 103 bytes, and usedBytes
                // ends at 1 + 2 + 100 = 103.
                short structureLength = BitConverter.ToInt16(payload, 1);
                if (structureLength < 0)
                {
                    LogIssue("Local Gui recieved invallid message from central.");
                    return;
                }
                if (IsTruncated(payload, recievedBytes, 3 + structureLength))
                {
                    return;
                }
                byte[] structure = new byte[structureLength];

                Array.Copy(payload, 3, structure, 0, structure.Length);

                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.RecieveMenuStructure(structure);
                });

                usedBytes += 2 + structure.Length;
                break;

            case 0x04: //callibration succsessful
                // A success reply that was not requested is skipped; either way only the opcode
                // byte is consumed.
                if (!RequestedCallibration)
                {
                    break;
                }

                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance._LoadingScreen.gameObject.SetActive(false);
                });
                RequestedCallibration = false;
                break;
            // Byte 1 holds the PIN count (0 to 255), and each PIN is two bytes. The ||
            // short-circuits, so payload[1] is read only after the first check shows it exists.
            // Example: count 3 needs 2 + 6 = 8 bytes, and usedBytes becomes 1 + 1 + 6 = 8.
            case 0x05:
                //list of pins
                if (IsTruncated(payload, recievedBytes, 2) || IsTruncated(payload, recievedBytes, 2 + payload[1] * 2))
                {
                    return;
                }
                List<short> pins = new List<short>();
                for (int i = 0; i < payload[1]; i++)
                {
                    pins.Add(BitConverter.ToInt16(payload, i * 2 + 2));
                }
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.NewPins(pins);
                });

                usedBytes += 1 + payload[1] * 2;
                break;

            case 0x06:
                //checkstatus update
                if (IsTruncated(payload, recievedBytes, 2))
                {
                    return;
                }
                // Only a true status calls SystemIsReady; a false one is consumed and ignored.
                if (BitConverter.ToBoolean(payload, 1))
                {
                    MenuController.RunMethodOnMainThread(delegate
                    {
                        MenuController.Instance.SystemIsReady();
                    });
                }

                usedBytes += 1;
                break;

            // A length byte, then that many ASCII bytes, so feedback text is at most 255 bytes; a
            // reply of 0x07, 3 and three letters takes 2 + 3 = 5 bytes.
            case 0x07:
                //Feedback
                if (IsTruncated(payload, recievedBytes, 2) || IsTruncated(payload, recievedBytes, 2 + payload[1]))
                {
                    return;
                }
                byte[] msg = new byte[payload[1]];
                Array.Copy(payload, 2, msg, 0, msg.Length);
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.RecieveFeedback(Encoding.ASCII.GetString(msg));
                });


                usedBytes += 1 + payload[1];
                break;

            case 0x08:
                //play area callibrated
                if (IsTruncated(payload, recievedBytes, 2))
                {
                    return;
                }
                // The delegate reads payload[1] when it runs on the main thread, not now, which
                // relies on the per-read arrays never being refilled.
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.PlayAreaCallibrated(payload[1]);
                });
                usedBytes += 1;
                break; 

            // A fixed body of 17 ASCII characters, 18 bytes in all, with no length field.
            case 0x09:
                //setting mac address asw
                if (IsTruncated(payload, recievedBytes, 1 + 17))
                {
                    return;
                }
                MenuController.RunMethodOnMainThread(delegate
                {
                    SystemBootManager.SetMacAddress(Encoding.ASCII.GetString(payload, 1, 17));
                });
                usedBytes += 17;

                break;

            case 0x0a:
                //beamer power asw
                if (IsTruncated(payload, recievedBytes, 2))
                {
                    return;
                }
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.BeamerPowerUpdate(payload[1]);
                });
                Debug.Log(payload[1]);
                usedBytes += 1;
                break;

            // No body, so usedBytes stays 1.
            case 0x0b:
                //visualise stop loading
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.StopLoading();
                });
                break;

            case 0x0c:
                //visualise offset
                if (IsTruncated(payload, recievedBytes, 2))
                {
                    return;
                }
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.RecieveOffset(payload[1]);
                });
                usedBytes += 1;
                break;

            case 0x0d:
                //visualise ball size
                if (IsTruncated(payload, recievedBytes, 2))
                {
                    return;
                }
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.RecieveBallSize(payload[1]);
                });
                usedBytes += 1;
                break;

            case 0x0e:
                //visualise dsoft
                if (IsTruncated(payload, recievedBytes, 2))
                {
                    return;
                }
                MenuController.RunMethodOnMainThread(delegate
                {
                    MenuController.Instance.RecieveDSoftStatus(payload[1]);
                });
                usedBytes += 1;
                break;

            // Opcode 0x01 carries no body and is consumed as one byte.
            case 0x01: //ignore this
                break;
            default:
                // An unknown opcode consumes only one byte, so the following byte is tried as the
                // start of the next reply.
                LogIssue("Local Gui recieved invallid message from central.");
                break;
        }


        // Example: a 35-byte read holding a corners reply (33 bytes) and 0x06 0x01 leaves 2 bytes,
        // which a recursive call parses.
        if (recievedBytes > usedBytes)//message contained more than one command
        {
            List<byte> newPayload = new List<byte>(payload);
            ProcessMessage(newPayload.GetRange(usedBytes, recievedBytes - usedBytes).ToArray(), recievedBytes - usedBytes);
        }
    }

    /// <summary>
    /// Saves only the first recievedBytes bytes, because payload may be a larger receive buffer.
    /// Each recursive call starts payload at the current reply, so the saved bytes begin with its
    /// opcode.
    /// </summary>
    private bool IsTruncated(byte[] payload, int recievedBytes, int needed)
    {
        if (recievedBytes < needed)
        {
            LogIssue("Local Gui recieved incomplete message from central.");
            _IncompleteMessage = new byte[recievedBytes];
            Array.Copy(payload, _IncompleteMessage, recievedBytes);
            return true;
        }
        return false;
    }
}
