using System.Runtime;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.Security.Cryptography;
using P31.NetworkLegacy;
using UnityEngine;

/// <summary>
/// Keeps one TCP socket to the game server. Receives are asynchronous; queued messages are
/// dispatched from Update on the main thread.
/// </summary>
public class NetSocket : MonoBehaviour
{
    private class MSG_QUEUE_OBJ
    {
        public MSG_QUEUE_OBJ(MSG_TYPE _type, string _msg) { m_type = _type; m_msg = _msg; }
        public MSG_TYPE m_type;
        public string m_msg;
    }

    public SOCKET_STATE STATE = SOCKET_STATE.DISCONNECT;
    private SOCKET_STATE m_backupSS;
    private List<MSG_QUEUE_OBJ> m_List_MSG_queue = new List<MSG_QUEUE_OBJ>();

    [HideInInspector]
    public string m_URL;
    public int m_PORT;
    public string m_LANG;

    private ushort ChunkKey;
    public int m_chunkType;
    private System.Net.Sockets.Socket Sock = null;
    /// <summary>
    /// Each read takes at most 128 bytes; longer messages build up in m_MergeBuff until a '\0'
    /// terminator arrives.
    /// </summary>
    private byte[] m_byBuff = new byte[128];
    private List<byte> m_MergeBuff = new List<byte>();
    private List<string> m_MSG = new List<string>(0);

    private float m_dtStack_heart = 0;
    private float m_dtStack_connect = 0;

    public NetSocket() { }

    void Awake()
    {
        GameObject.DontDestroyOnLoad(gameObject);
        if (BuildConfig.Build == BuildType.Public)
            m_URL = "game-server.example";
        else
            m_URL = "dev-server.example";

        m_PORT = 22345;
        m_LANG = "ko";
        m_chunkType = 885;

        // A setting of this machine (GAME_SERVER_HOST, GAME_SERVER_PORT) points the client at another server.
        string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
        if (!string.IsNullOrEmpty(host))
            m_URL = host;
        int port;
        if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
            m_PORT = port;
    }

    void Start()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean: m_LANG = "ko"; break;
            case SystemLanguage.Portuguese: m_LANG = "pt"; break;
            case SystemLanguage.Spanish: m_LANG = "es"; break;
            case SystemLanguage.German: m_LANG = "de"; break;
            case SystemLanguage.Russian: m_LANG = "ru"; break;
            case SystemLanguage.Arabic: m_LANG = "ar"; break;
            case SystemLanguage.French: m_LANG = "fr"; break;
            case SystemLanguage.Indonesian: m_LANG = "id"; break;
            case SystemLanguage.Italian: m_LANG = "it"; break;
            case SystemLanguage.ChineseSimplified: m_LANG = "zh-cn"; break;
            case SystemLanguage.ChineseTraditional: m_LANG = "zh-tw"; break;
            case SystemLanguage.Japanese: m_LANG = "ja"; break;
            default: m_LANG = "en"; break;
        }
    }

    void OnApplicationQuit()
    {
        CloseSocket();
    }

    void Update()
    {
        // A socket that is missing or no longer connected forces DISCONNECT, which starts the
        // retry timer below; a connect still pending keeps CONNECTING.
        if ((Sock == null || Sock.Connected == false) && STATE != SOCKET_STATE.CONNECTING)
            STATE = SOCKET_STATE.DISCONNECT;

        if (STATE == SOCKET_STATE.DISCONNECT)
        {
            // Tries to reconnect about every 5 seconds of disconnected time.
            if ((m_dtStack_connect += Time.deltaTime) > 5.0f)
            {
                Connect();
                m_dtStack_connect = 0;
            }
        }

        // Messages queued by callbacks, for example SERVER_NOTFOUND, are handed to Net_ST here so
        // handlers run on the main thread.
        while (m_List_MSG_queue.Count > 0)
        {
            Net_ST.I.SYSTEM_MESSAGE(m_List_MSG_queue[0].m_type, m_List_MSG_queue[0].m_msg);
            m_List_MSG_queue.RemoveAt(0);
        }

        Receive();

        if (STATE == SOCKET_STATE.MSGREADY)
        {
            Net_ST.I.Get_Sand_Msg();
        }


        // Net_ST hears about each state change once, on the frame it is first seen.
        if (STATE != m_backupSS)
        {
            m_backupSS = STATE;
            Net_ST.I.SOCKET_MESSAGE(STATE);
        }
    }

    // SOCKET 관리---------------------------------------------------------------
    public void Connect()
    {
        // Ignores the call while connecting or connected, so Update and Send can both call Connect
        // without opening two sockets.
        if (STATE != SOCKET_STATE.DISCONNECT)
        {
            if (Net_ST.I.VIEW()) Debug.Log("Socket 이 이미 연결되었거나 연결되는 중입니다. 연결요청을 무시합니다.");
            return;
        }

        if (Net_ST.I.VIEW()) Debug.Log("Socket 연결 시작");

        STATE = SOCKET_STATE.CONNECTING;

        if (Sock != null)
        {
            Sock.Close();
            Sock = null;
        }

        Sock = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            Sock.BeginConnect(m_URL, m_PORT, new AsyncCallback(ConnectCallback1), Sock);
        }
        catch (Exception e)
        {
            if (Net_ST.I.VIEW()) Debug.Log("Socket 연결 실패 : " + e.Message);
            STATE = SOCKET_STATE.DISCONNECT;
            CloseSocket();
        }
    }

    public void ConnectCallback1(System.IAsyncResult ar)
    {

        if (Net_ST.I.VIEW()) Debug.Log("=========Connect Callback=========");

        System.Net.Sockets.Socket handler = (System.Net.Sockets.Socket)ar.AsyncState;
        // Runs on a socket thread; a failure is queued rather than reported directly.
        if (handler.Connected)
        {
            if (Net_ST.I.VIEW()) Debug.Log("Socket 연결 성공~!!");

            handler.EndConnect(ar);
            SetupRecieveCallback();
        }
        else
        {
            if (Net_ST.I.VIEW()) Debug.Log("Socket 연결 실패");

            STATE = SOCKET_STATE.DISCONNECT;
            try { Sock.Close(); }
            catch (Exception) { ; }

            Sock = null;
            m_List_MSG_queue.Add(new MSG_QUEUE_OBJ(MSG_TYPE.SERVER_NOTFOUND, string.Empty));
        }
    }
    private void SetupRecieveCallback()
    {
        try
        {
            Sock.BeginReceive(m_byBuff, 0, m_byBuff.Length, 0, GetRecievedData, this);
        }
        catch (Exception)
        {
            ; // nothing..
        }
    }

    public void GetRecievedData(IAsyncResult ar)
    {
        int nReadSize = 0;

        try
        {
            // EndReceive returns 0 when the peer closes; an exception leaves nReadSize at 0 and
            // takes the same close path.
            nReadSize = Sock.EndReceive(ar);

            byte[] recvData = new byte[nReadSize];
            Array.Copy(m_byBuff, recvData, nReadSize);
            m_MergeBuff.AddRange(recvData);
        }
        catch (ObjectDisposedException) { ; }
        catch { ; }

        if (nReadSize < 1)
        {
            if (Net_ST.I.VIEW()) Debug.Log("Socket 종료 요청 수신");

            CloseSocket();
            return;
        }

        // Each complete message ends with '\0'. Complete messages are parsed, and bytes up to the
        // last terminator are dropped so a partial tail stays for the next read.
        string recvMessage = Encoding.UTF8.GetString(m_MergeBuff.ToArray());
        if (recvMessage.IndexOf('\0') != -1)
        {
            foreach (string taskMessage in recvMessage.Substring(0, recvMessage.LastIndexOf('\0')).Split('\0'))
            {
                if (taskMessage.Length == 0) continue;
                Parseing(taskMessage);
            }
            m_MergeBuff.RemoveRange(0, m_MergeBuff.FindLastIndex(FindEnd) + 1);
        }

        if (Sock == null || Sock.Connected == false) return;
        SetupRecieveCallback();
    }

    public bool Is_Connect()
    {
        if (Sock == null) return false;
        return Sock.Connected == true;
    }

    private static bool FindEnd(byte bk)
    {
        if (bk == '\0') return true;
        else return false;
    }

    // 접속 종료
    public void CloseSocket()
    {
        if (STATE == SOCKET_STATE.DISCONNECT) return;

        try
        {
            if (Sock != null && Sock.Connected)
            {
                Sock.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                Sock.Close();
            }

            Sock = null;

            if (Net_ST.I.VIEW()) Debug.Log("Socket 종료 완료");
        }
        catch (Exception e)
        {
            if (Net_ST.I.VIEW()) Debug.Log("Socket 종료 실패:" + e.Message);
        }

        STATE = SOCKET_STATE.DISCONNECT;
    }

    // MSG 관리------------------------------------------------------------------
    // 보내기
    public string Send(string sandMsg)
    {
        string msgtag = string.Empty;

        try
        {
            // While not ready, the message is dropped and a connect is attempted; the empty tag
            // returned tells the caller nothing was sent.
            if (STATE != SOCKET_STATE.MSGREADY || Sock == null || Sock.Connected == false) { Connect(); return msgtag; }
            // Once a key exists, the second field is replaced with a checksum of everything after
            // it: "tag|x|body" becomes "tag|<Chunk8(body)>|body". Needs at least two pipes, with
            // the first not at index 0.
            if (ChunkKey > 0)
            {
                int first_pipe = sandMsg.IndexOf('|', 0);
                int second_pipe = sandMsg.IndexOf('|', first_pipe + 1);
                if (first_pipe > 0 && second_pipe > 0)
                {
                    msgtag = sandMsg.Substring(0, first_pipe);

                    string msg = sandMsg.Substring(second_pipe + 1);
                    string chunk = Chunk8(msg).ToString();
                    sandMsg = msgtag + "|" + chunk + "|" + msg;
                }
            }

            this.Sock.Send(UTF8Encoding.UTF8.GetBytes(sandMsg + '\0'));
            // The heartbeat "me" does not move the state to MSGWAITING.
            if (sandMsg.Equals("me") == false)
            {
                if (STATE == SOCKET_STATE.MSGWAITING) return msgtag;
                STATE = SOCKET_STATE.MSGWAITING;
                if (Net_ST.I.VIEW()) Debug.Log("클라:" + sandMsg);
            }
            m_dtStack_heart = 0;
        }
        catch (Exception e)
        {
            CloseSocket();
            if (Net_ST.I.VIEW()) Debug.Log("[소켓] SandMsg 에러:" + e.Message);
        }
        return msgtag;
    }

    // 수신 파싱
    private void Parseing(string _msg)
    {
        if (string.IsNullOrEmpty(_msg)) return;
        if (_msg.Equals("!")) return;
        if (_msg.Equals("bye"))
        {
            if (Net_ST.I.VIEW()) Debug.Log("서버:" + _msg);
            return;
        }

        if (Net_ST.I.VIEW()) Debug.Log("서버:" + _msg);
        // Called on the socket's callback thread while Update reads the list on the main thread.
        lock (m_MSG) m_MSG.Add(_msg);
    }
    public bool Receive()
    {
        // 핑-퐁
        if (STATE == SOCKET_STATE.MSGREADY)
        {
            // Sends a heartbeat after about 25 seconds with no send while idle; any Send resets
            // the timer.
            if ((m_dtStack_heart += Time.deltaTime) > 25.0f)
            {
                Send("me");
                m_dtStack_heart = 0;
            }
        }

        string msg;
        lock (m_MSG)
        {
            if (m_MSG.Count == 0) return false;
            msg = m_MSG[00];
        }

        // "CHUNK|n" sets the checksum key and marks the link ready; the server must send it before
        // other replies.
        if (msg.Length > 7 && msg.Substring(0, 6) == "CHUNK|")
        {
            if (Net_ST.I.VIEW()) Debug.Log("청크:" + msg);

            // A value that is not a ushort makes Parse throw inside Update.
            ChunkKey = ushort.Parse(msg.Substring(6));

            STATE = SOCKET_STATE.MSGREADY;
            Net_ST.I.SYSTEM_MESSAGE(MSG_TYPE.SERVER_CONNECT, string.Empty);
        }
        else if (msg.Contains("ALERT|"))
        {
            string alert_msg = msg.Substring(msg.LastIndexOf("ALERT|") + 6);
            Net_ST.I.SYSTEM_MESSAGE(MSG_TYPE.SERVER_ALERT, alert_msg);
        }
        else
        {
            // Any other reply ends the wait and is passed on to Net_ST.
            STATE = SOCKET_STATE.MSGREADY;
            Net_ST.I.Receive_Parse(msg);
        }

        lock (m_MSG) m_MSG.RemoveAt(0);
        return true;
    }

    /// <summary>
    /// Reads the next token as the checksum and compares it with Chunk8 of the rest of the text;
    /// any parse error also returns false.
    /// </summary>
    public bool IsTrueChunk(MSG_paser _parser)
    {
        try
        {
            // chunk error
            ushort checksum = ushort.Parse(_parser.NextToken());
            if (Chunk8(_parser.GetText()) != checksum) throw new Exception("Exception");
        }
        catch { if (Net_ST.I.VIEW()) Debug.Log("메세지 오류[청크]"); return false; }

        return true;
    }

    /// <summary>
    /// A 16-bit checksum over UTF-8 bytes, seeded with ChunkKey XOR m_chunkType. Both sides must
    /// use the same key, so changing the algorithm breaks the server check.
    /// </summary>
    private ushort Chunk8(string text)
    {
        ushort ret = 0;

        byte[] c = UTF8Encoding.UTF8.GetBytes(text);
        if (c.Length == 0)
            return ret;

        int rec = ChunkKey ^ m_chunkType;
        for (int i = c.Length - 1, rem = rec; i >= 0; i--)
            rec ^= (c[i] << (rem = rem + (c[i])) % 9);
        ret = (ushort)((((rec << 1) & 0xFFFF) ^ ((rec >> 1) & 0xFFFF)));
        return ret;
    }
}
