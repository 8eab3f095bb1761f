// Stand-in for the Central PC of the projection play system (not its code): answers discovery, serves the
// tablet's command protocol and camera frames on 127.0.0.1, keeps its own state, logs Wake-on-LAN packets,
// and prints a line for each command it gets and each answer it sends.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

public class Central : IDisposable
{
    // payload length of each command opcode the tablet sends; -1: no such command
    static readonly int[] Lengths = { -1, 0, 0, 2, 32, -1, 0, 0, 0, 2, 2, 0, 0, 1, 1, 1, 0, 2, 1, 0, 0, 0, 0, 0, 1, 0, 2, 0, 2, 2, 1, 0, 1, 2, 1 };

    record Data(string Mac, bool Calibrated, List<short> Pins, List<short[]> Menu);

    public readonly List<string> Log = new List<string>();
    public List<short> Pins;
    public List<short[]> Menu;
    public string Mac, Language;
    public bool Calibrated, Hdmi1 = true;
    public float[] Corners = { 0, 0, 1, 0, 0, 1, 1, 1 };
    public byte Beamer, Distance = 250, Offset = 10, HalfSize = 7, DSoft, Filter, MinSize, Players, Difficulty;
    public int Keystone, Focus, Zoom, Volume;
    public short RunningGame;

    List<string> _Answers;
    readonly List<Socket> _Clients = new List<Socket>();
    readonly List<IDisposable> _Sockets = new List<IDisposable>();
    readonly byte[] _Frame = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "camera.png"));

    public Central(string dataFile)
    {
        Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile));
        (Mac, Calibrated, Pins, Menu) = (data.Mac, data.Calibrated, data.Pins, data.Menu);
    }

    public void Start()
    {
        var discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, 2235));
        var wake = new UdpClient(new IPEndPoint(IPAddress.Loopback, 3));
        var commands = new TcpListener(IPAddress.Loopback, 2238);
        var camera = new TcpListener(IPAddress.Loopback, 2247);
        commands.Start();
        camera.Start();
        _Sockets.AddRange(new IDisposable[] { discovery, wake, commands, camera });
        Write("central stand-in listening on 127.0.0.1");
        Run(() =>
        {
            while (true)
            {
                IPEndPoint from = null;
                if (discovery.Receive(ref from)[0] == 24) discovery.Send(new byte[] { 24 }, 1, from);
            }
        });
        Run(() =>
        {
            IPEndPoint from = null;
            byte[] packet;
            while ((packet = wake.Receive(ref from)).Length > 0)
            {
                Write(packet.Length == 102 ? "<- wake-on-lan for " + BitConverter.ToString(packet, 6, 6) : "<- malformed wake-on-lan packet");
            }
        });
        Run(() =>
        {
            while (true)
            {
                Socket client = commands.AcceptSocket();
                lock (_Clients) _Clients.Add(client);
                Run(() =>
                {
                    try
                    {
                        Serve(client);
                    }
                    finally
                    {
                        lock (_Clients) _Clients.Remove(client);
                        Write("tablet disconnected");
                    }
                });
            }
        });
        Run(() =>
        {
            while (true)
            {
                Socket viewer = camera.AcceptSocket();
                lock (_Sockets) _Sockets.Add(viewer);
                Run(() =>
                {
                    Write("camera viewer connected");
                    while (true)
                    {
                        viewer.Send(BitConverter.GetBytes((long)_Frame.Length));
                        viewer.Send(_Frame);
                        Thread.Sleep(1000);
                    }
                });
            }
        });
    }

    static void Run(Action loop) => new Thread(() => { try { loop(); } catch (Exception) { } }) { IsBackground = true }.Start();

    void Serve(Socket client)
    {
        Write("tablet connected");
        var buffer = new List<byte>();
        var chunk = new byte[4096];
        int n;
        while ((n = client.Receive(chunk)) > 0)
        {
            buffer.AddRange(new ArraySegment<byte>(chunk, 0, n));
            while (buffer.Count > 0)
            {
                int op = buffer[0], length = op < Lengths.Length ? Lengths[op] : -1;
                if (length < 0)
                {
                    Write($"<- {op:x2} unknown command, {buffer.Count} bytes dropped");
                    buffer.Clear();
                }
                else if (buffer.Count > length)
                {
                    byte[] payload = buffer.GetRange(1, length).ToArray();
                    buffer.RemoveRange(0, length + 1);
                    lock (this)
                    {
                        _Answers = new List<string>();
                        Write($"<- {op:x2} {Handle(client, (byte)op, payload)}");
                        _Answers.ForEach(Write);
                        _Answers = null;
                    }
                }
                else break;
            }
        }
    }

    // describes the command; the answers are printed after it
    string Handle(Socket client, byte op, byte[] p)
    {
        short number = p.Length >= 2 ? BitConverter.ToInt16(p, 0) : (short)0;
        int step = p.Length > 0 && p[0] == 1 ? 1 : -1;
        string what;
        switch (op)
        {
            case 0x01:
                what = "reset depth";
                Later(1000, () => Send(client, "depth reset done", 0x04));
                break;
            case 0x02: what = "get play-area corners"; SendCorners(client); break;
            case 0x03: (Filter, MinSize) = (p[0], p[1]); what = $"settings filter {Filter}, min size {MinSize}"; break;
            case 0x04:
                for (int i = 0; i < 8; i++) Corners[i] = BitConverter.ToSingle(p, i * 4);
                Calibrated = true;
                what = "calibrate " + string.Join(" ", Corners.Select(c => c.ToString("0.###")));
                SendCorners(client);
                Send(client, "play area calibrated 1", 0x08, 1);
                break;
            case 0x06: what = "log issue"; break;
            case 0x07: what = "get PINs"; SendPins(client); break;
            case 0x08: Pins.RemoveRange(2, Pins.Count - 2); what = "clear user PINs"; SendPins(client); break;
            case 0x09:
                if (Pins.IndexOf(number) >= 2) Pins.Remove(number);
                what = "remove PIN " + number;
                SendPins(client);
                break;
            case 0x0a:
                if (!Pins.Contains(number)) Pins.Add(number);
                what = "add PIN " + number;
                SendPins(client);
                break;
            case 0x0b: what = "stop game " + RunningGame; RunningGame = 0; break;
            case 0x0c: what = "system status?"; Send(client, "ready", 0x06, 1); break;
            case 0x0d: Keystone += step; what = "keystone " + Keystone; Send(client, "stop loading", 0x0b); break;
            case 0x0e: Focus += step; what = "focus " + Focus; break;
            case 0x0f: Zoom += step; what = "zoom " + Zoom; break;
            case 0x10:
                what = "get menu";
                var menu = new List<byte> { 0x03 };
                menu.AddRange(BitConverter.GetBytes((short)(Menu.Count * 3)));
                foreach (short[] entry in Menu)
                {
                    menu.AddRange(BitConverter.GetBytes(entry[0]));
                    menu.Add((byte)entry[1]);
                }
                Send(client, "menu of " + Menu.Count + " entries", menu.ToArray());
                break;
            case 0x11:
                what = "boot game " + number;
                if (IsLeaf(number)) RunningGame = number;
                else Feedback(client, "No game at menu path " + number);
                break;
            case 0x12: Volume += step; what = "volume " + Volume; break;
            case 0x13: what = "play-area status?"; Send(client, "play area calibrated " + (Calibrated ? 1 : 0), 0x08, (byte)(Calibrated ? 1 : 0)); break;
            case 0x14: what = "reboot"; break;
            case 0x15: what = "shutdown"; break;
            case 0x16:
                what = "get MAC";
                Send(client, "MAC " + Mac, new byte[] { 0x09 }.Concat(Encoding.ASCII.GetBytes(Mac)).ToArray());
                break;
            case 0x17: what = "beamer status?"; SendBeamer(client); break;
            case 0x18:
                byte target = p[0];
                what = "beamer power " + (target == 1 ? "on" : "off");
                if (Beamer == 1 - target)
                {
                    // warming up (3) or cooling down (2) for a few seconds
                    Beamer = (byte)(target == 1 ? 3 : 2);
                    Later(3000, () =>
                    {
                        Beamer = target;
                        SendBeamer(client);
                        Send(client, "stop loading", 0x0b);
                    });
                    SendBeamer(client);
                }
                else
                {
                    SendBeamer(client);
                    if (Beamer == target) Send(client, "stop loading", 0x0b);
                }
                break;
            case 0x19: what = "get distance"; Send(client, "distance " + Distance, 0x0d, Distance); break;
            case 0x1a: Distance = (byte)number; what = "set distance " + number; Send(client, "distance " + Distance, 0x0d, Distance); break;
            case 0x1b: what = "get offset"; Send(client, "offset " + Offset, 0x0c, Offset); break;
            case 0x1c: Offset = (byte)number; what = "set offset " + number; Send(client, "offset " + Offset, 0x0c, Offset); break;
            case 0x1d: Language = Encoding.ASCII.GetString(p); what = "language " + Language; break;
            case 0x1e: HalfSize = p[0]; what = "half size " + HalfSize; break;
            case 0x1f: what = "get DSoft state"; Send(client, "DSoft state " + DSoft, 0x0e, DSoft); break;
            case 0x20: DSoft = p[0]; what = "set DSoft state " + DSoft; Send(client, "DSoft state " + DSoft, 0x0e, DSoft); break;
            case 0x21: (Players, Difficulty) = (p[0], p[1]); what = $"game settings players {Players}, difficulty {Difficulty}"; break;
            default: // 0x22
                Hdmi1 = p[0] == 1;
                what = "beamer input HDMI" + (Hdmi1 ? 1 : 2);
                Send(client, "stop loading", 0x0b);
                break;
        }
        return what;
    }

    // a menu entry with no entry below it; path numbers as in MenuContentLoader: 1-i-- top, 01ij- second, 00ijk third level
    bool IsLeaf(short number)
    {
        string key = Key(number);
        return Menu.Any(e => e[0] == number) && !Menu.Any(e => Key(e[0]).Length == key.Length + 1 && Key(e[0]).StartsWith(key));
    }

    static string Key(short number)
    {
        string path = number.ToString("D5");
        return path[0] == '1' ? path.Substring(2, 1) : path[1] == '1' ? path.Substring(2, 2) : path.Substring(2, 3);
    }

    void SendPins(Socket client)
    {
        var message = new List<byte> { 0x05, (byte)Pins.Count };
        foreach (short pin in Pins) message.AddRange(BitConverter.GetBytes(pin));
        Send(client, "PINs " + string.Join(" ", Pins), message.ToArray());
    }

    void SendCorners(Socket client)
    {
        Send(client, "corners " + string.Join(" ", Corners.Select(c => c.ToString("0.###"))), new byte[] { 0x02 }.Concat(Corners.SelectMany(BitConverter.GetBytes)).ToArray());
    }

    void SendBeamer(Socket client) => Send(client, "beamer status " + Beamer, 0x0a, Beamer);

    void Feedback(Socket client, string text)
    {
        Send(client, "feedback " + text, new byte[] { 0x07, (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray());
    }

    public void Feedback(string text)
    {
        lock (this) lock (_Clients) _Clients.ForEach(c => Feedback(c, text));
    }

    void Send(Socket client, string what, params byte[] message)
    {
        try
        {
            lock (client) client.Send(message);
            string line = $"-> {message[0]:x2} {what}";
            if (_Answers != null) _Answers.Add(line);
            else Write(line);
        }
        catch (Exception)
        {
        }
    }

    void Later(int milliseconds, Action action) => Task.Delay(milliseconds).ContinueWith(_ => { lock (this) action(); });

    void Write(string line)
    {
        lock (Log) Log.Add(line);
        Console.WriteLine(line);
    }

    public void Dispose()
    {
        lock (_Sockets) _Sockets.ForEach(s => s.Dispose());
        lock (_Clients) _Clients.ForEach(c => c.Close());
        Write("central stand-in stopped");
    }
}
