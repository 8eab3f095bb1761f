/*
 * Receives a stream of length-prefixed image frames from a TCP server on port 2247, shows the
 * latest one in I_CamView, and forwards clicks on the view to the calibration controller. Start
 * calls Connect, whose callback Connected starts a receive loop in MessageRecieved that runs on
 * socket callback threads and feeds each chunk to ProcessMessage. ProcessMessage rebuilds frames
 * across chunks using _SizeBuffer, _BytesStillExpecting and _FrameBuffer, then hands a finished
 * frame over through the static bufferCopy and the volatile _NewFrame flag. Update, on Unity's
 * main thread, loads that frame into the image's texture and clears the flag. A failed connect or
 * a closed connection schedules Connect again after five seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using UnityEngine.EventSystems;

public class ViewPort : MonoBehaviour, IPointerClickHandler {

    public PlayAreaCalibration controller;

    private TcpClient CameraOutput;

    private Task _RecievingTask;
    public Image I_CamView;
    /// <summary>
    /// Collects the 8-byte length header when it arrives split across reads, and is cleared once a
    /// full header is parsed.
    /// </summary>
    private List<byte> _SizeBuffer = new List<byte>();

    /// <summary>
    /// Written on the socket thread and read in Update; _NewFrame is set only after bufferCopy is
    /// filled, so Update never sees the flag before the data.
    /// </summary>
    private static byte[] bufferCopy;
    private  volatile bool _NewFrame;

    /// <summary>
    /// Payload bytes of the current frame not yet received; 0 means the next incoming byte belongs
    /// to a header.
    /// </summary>
    private long _BytesStillExpecting = 0;
    private List<byte> _FrameBuffer;

    void IPointerClickHandler.OnPointerClick(PointerEventData ped)
    {
        Vector2 localCursor;
        // Clicks that can't be mapped onto this rectangle's plane are ignored, and localCursor is
        // relative to the RectTransform's pivot.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), ped.position, ped.pressEventCamera, out localCursor))
            return;

        controller.I_ViewPort_Clicked(localCursor);
    }
    
    private void Connect()
    {
        try
        {
            CameraOutput = new TcpClient();
            // Without a configured server address, the feed is expected on this machine.
            if (CentralGateway.serverIp != null)
            {
                CameraOutput.BeginConnect(CentralGateway.serverIp, 2247, new AsyncCallback(Connected), CameraOutput);
            }
            else
            {
                CameraOutput.BeginConnect(IPAddress.Loopback, 2247, new AsyncCallback(Connected), CameraOutput);
            }            
        }
        catch (SocketException e)
        {
            Debug.Log(e.Message);
            this.Invoke("Connect", 5f);
        }
    }

    private void Connected(IAsyncResult ar)
    {
        try
        {
            CameraOutput.EndConnect(ar);
            AsyncSocketStateContainer container = new AsyncSocketStateContainer();
            CameraOutput.Client.BeginReceive(container.Buffer, 0, container.Buffer.Length, 0, new AsyncCallback(MessageRecieved), container);
        }
        catch (SocketException e)
        {
            Debug.Log(e.Message);
            // Invoke is a Unity API, so the retry is passed to
            // MenuController.RunMethodOnMainThread instead of being called from this socket
            // callback thread.
            MenuController.RunMethodOnMainThread(delegate { this.Invoke("Connect", 5f); });
        }
    }

    private void MessageRecieved(IAsyncResult ar) {
        try {
            int recieved = CameraOutput.Client.EndReceive(ar);
            // Zero bytes means the server closed the connection.
            if (recieved == 0) {
                CameraOutput.Close();
                MenuController.RunMethodOnMainThread(delegate { this.Invoke("Connect", 5f); });
                return;
            }
            AsyncSocketStateContainer container = (AsyncSocketStateContainer)ar.AsyncState;

            ProcessMessage(container.Buffer, recieved);

            // A new container for each read keeps the next receive from writing into the buffer
            // just processed.
            container = new AsyncSocketStateContainer();
            CameraOutput.Client.BeginReceive(container.Buffer, 0, container.Buffer.Length, 0, new AsyncCallback(MessageRecieved), container);
        }
        catch (SocketException) {
            // Only a lost connection triggers a retry; other receive errors end the loop without
            // reconnecting.
            if (!CameraOutput.Connected) {
                MenuController.RunMethodOnMainThread(delegate { this.Invoke("Connect", 5f); });
            }
        } 
    }

    /// <summary>
    /// Example: with a header value of 100, a first chunk of 50 bytes copies 8 header bytes, puts
    /// 42 into _FrameBuffer and leaves 58 expected; a next chunk of 70 bytes takes those 58,
    /// completes the frame and recurses on the 12 left over, which begin the next header.
    /// </summary>
    private void ProcessMessage(byte[] buffer, int nrRecieved) {
        byte[] remainder = null;
        if (nrRecieved > 0) {
            if (_BytesStillExpecting == 0) {
                int start = 0;
                // Only the bytes still missing from the 8-byte header are taken, and start marks
                // where payload begins in this chunk.
                if (nrRecieved + _SizeBuffer.Count < 9) {
                    byte[] tmp = new byte[nrRecieved];
                    Array.Copy(buffer, 0, tmp, 0, tmp.Length);
                    start = tmp.Length;
                    _SizeBuffer.AddRange(tmp);
                }
                else {
                    byte[] tmp = new byte[8 - _SizeBuffer.Count];
                    Array.Copy(buffer, 0, tmp, 0, tmp.Length);
                    start = tmp.Length;
                    _SizeBuffer.AddRange(tmp);
                }

                // If the header is still incomplete, nothing below runs and the next chunk
                // continues it.
                if (_SizeBuffer.Count == 8) {
                    try { 
                        // BitConverter reads the eight bytes in this machine's byte order.
                        _BytesStillExpecting = BitConverter.ToInt64(_SizeBuffer.ToArray(), 0);
                        _SizeBuffer.Clear();
                    }
                    catch (Exception) {
                        _SizeBuffer.Clear();
                        return;
                    }

                    _FrameBuffer = new List<byte>();

                    if (nrRecieved - start == _BytesStillExpecting) {
                        byte[] tmp = new byte[_BytesStillExpecting];
                        Array.Copy(buffer, start, tmp, 0, tmp.Length);
                        _FrameBuffer.AddRange(tmp);
                        _BytesStillExpecting = 0;
                    }
                    else if (nrRecieved - start < _BytesStillExpecting) {
                        byte[] tmp = new byte[nrRecieved - start];
                        Array.Copy(buffer, start, tmp, 0, tmp.Length);
                        _FrameBuffer.AddRange(tmp);
                        _BytesStillExpecting = _BytesStillExpecting - (nrRecieved - start);
                    }
                    else {
                        byte[] tmp = new byte[_BytesStillExpecting];
                        Array.Copy(buffer, start, tmp, 0, tmp.Length);
                        _FrameBuffer.AddRange(tmp);

                        // Bytes past this frame belong to the next header and are processed after
                        // this frame is handed over.
                        remainder = new byte[nrRecieved - (start + tmp.Length)];
                        Array.Copy(buffer, start + _BytesStillExpecting, remainder, 0, remainder.Length);
                        _BytesStillExpecting = 0;
                    }
                }
            }
            else if (nrRecieved == _BytesStillExpecting) {
                byte[] tmp = new byte[_BytesStillExpecting];
                Array.Copy(buffer, 0, tmp, 0, tmp.Length);
                _FrameBuffer.AddRange(tmp);
                _BytesStillExpecting = 0;
            }
            else if (nrRecieved < _BytesStillExpecting) {
                byte[] tmp = new byte[nrRecieved];
                Array.Copy(buffer, 0, tmp, 0, tmp.Length);
                _FrameBuffer.AddRange(tmp);
                _BytesStillExpecting = _BytesStillExpecting - nrRecieved;
            }
            else {
                byte[] tmp = new byte[_BytesStillExpecting];
                Array.Copy(buffer, 0, tmp, 0, tmp.Length);
                _FrameBuffer.AddRange(tmp);

                remainder = new byte[nrRecieved - tmp.Length];
                Array.Copy(buffer, _BytesStillExpecting, remainder, 0, remainder.Length);
                _BytesStillExpecting = 0;
            }

            //wait for whole image
            if (_BytesStillExpecting == 0 && _SizeBuffer.Count == 0) {
                //process image

                byte[] b = _FrameBuffer.ToArray();
                // Frames whose first eight bytes don't match these values are dropped without
                // updating the view.
                if (b.Length >= 8 && b[0] == 137 && b[1] == 80 && b[2] == 78 && b[3] == 71 && b[4] == 13 && b[5] == 10 && b[6] == 26 && b[7] == 10) {
                    bufferCopy = new byte[_FrameBuffer.Count];
                    Array.Copy(b, bufferCopy, _FrameBuffer.Count);
                    _NewFrame = true;
                }

                if (remainder != null) {
                    // Recursion handles any number of further frames packed into the same chunk.
                    ProcessMessage(remainder, remainder.Length);
                }
            }
        }
    }

    // Use this for initialization
    void Start () {
        Connect();
    }
	
	// Update is called once per frame
	void Update () {
        if (_NewFrame) {
            // LoadImage replaces the contents of the texture already on I_CamView's sprite rather
            // than creating a new texture.
            I_CamView.sprite.texture.LoadImage(bufferCopy);
            _NewFrame = false;
        }
	}

    private void OnEnable()
    {
        
    }

}
