using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// TCP client of the game server named in the settings. A worker thread connects and receives
/// messages (int32 little-endian length, then the payload); Process hands them to Lua on the main
/// thread.
/// </summary>
public class Service
{
    // Connection states returned by Process: 0 none, 1 connecting, 2 connected, 3 lost (or failed).
    const int StateNone = 0;
    const int StateConnecting = 1;
    const int StateConnected = 2;
    const int StateLost = 3;

    const int m_connect_timeout = 5000;
    const int m_max_message = 16 * 1024 * 1024;

    volatile int m_state = StateNone;
    volatile bool m_running = false;
    volatile bool m_login_pending = false;
    int m_reported = StateNone;
    TcpClient m_client = null;
    Thread m_thread = null;
    Queue<byte[]> m_messages = new Queue<byte[]>();

    /// <summary>
    /// Without a server host and port in the settings nothing connects and the state stays none.
    /// </summary>
    public void Initialize()
    {
        string host = Singleton<GameSetup>.instance.serverHost;
        int port = Singleton<GameSetup>.instance.serverPort;
        if (string.IsNullOrEmpty(host) || port <= 0)
        {
            Logger.Debug("Service: no game server set");
            return;
        }

        Close();
        m_state = StateConnecting;
        m_running = true;
        TcpClient client = new TcpClient();
        m_client = client;
        m_thread = new Thread(() => Run(client, host, port));
        m_thread.IsBackground = true;
        m_thread.Start();
    }

    void Run(TcpClient client, string host, int port)
    {
        try
        {
            if (!client.ConnectAsync(host, port).Wait(m_connect_timeout))
            {
                throw new IOException("connect timeout");
            }
            Logger.Debug("Service connected: {0}:{1}", host, port);
            m_state = StateConnected;
            m_login_pending = true;

            BinaryReader reader = new BinaryReader(client.GetStream());
            Socket socket = client.Client;
            while (m_running)
            {
                // Polls so Terminate can stop the worker between messages.
                if (!socket.Poll(100000, SelectMode.SelectRead))
                {
                    continue;
                }
                int len = reader.ReadInt32();
                if (len < 0 || len > m_max_message)
                {
                    throw new IOException("bad message length " + len);
                }
                byte[] data = reader.ReadBytes(len);
                if (data.Length < len)
                {
                    throw new EndOfStreamException();
                }
                lock (m_messages)
                {
                    m_messages.Enqueue(data);
                }
            }
        }
        catch (Exception e)
        {
            if (m_running && client == m_client)
            {
                Logger.Error("Service connection lost: {0}", e.Message);
                m_state = StateLost;
            }
        }
    }

    /// <summary>
    /// Main thread. Lua starts once the UI root has loaded (Global.Initialize), so until then
    /// nothing is reported; the gateway login and the messages go to Lua from the frame after the
    /// connected state was reported.
    /// </summary>
    public int Process()
    {
        if (!UIHelper.done)
        {
            return StateNone;
        }

        int state = m_state;
        if (m_reported == StateConnected)
        {
            Deliver();
        }
        m_reported = state;
        return state;
    }

    void Deliver()
    {
        if (m_login_pending)
        {
            m_login_pending = false;
            Singleton<LuaManager>.instance.OnLoginGateway();
        }

        while (true)
        {
            byte[] data;
            lock (m_messages)
            {
                if (m_messages.Count == 0)
                {
                    break;
                }
                data = m_messages.Dequeue();
            }
            Singleton<LuaManager>.instance.ProcessCmd(new BufferReader(data));
        }
    }

    /// <summary>
    /// Sends one message in the framing Run reads; without a connection nothing goes out.
    /// </summary>
    public void Send(byte[] data)
    {
        TcpClient client = m_client;
        if (m_state != StateConnected || client == null)
        {
            Logger.Warning("Service: not connected, message not sent");
            return;
        }

        byte[] message = new byte[4 + data.Length];
        BinaryPrimitives.WriteInt32LittleEndian(message, data.Length);
        data.CopyTo(message, 4);
        try
        {
            client.GetStream().Write(message, 0, message.Length);
        }
        catch (Exception e)
        {
            Logger.Error("Service send failed: {0}", e.Message);
        }
    }

    public void Logout()
    {
        Singleton<LuaManager>.instance.SendLogout();
    }

    public void Terminate()
    {
        m_running = false;
        if (m_thread != null)
        {
            m_thread.Join(500);
            m_thread = null;
        }
    }

    public void Close()
    {
        m_running = false;
        if (m_client != null)
        {
            m_client.Close();
            m_client = null;
            Logger.Debug("Service closed");
        }
        m_state = StateNone;
        m_reported = StateNone;
    }

    public void Cleanup()
    {
        lock (m_messages)
        {
            m_messages.Clear();
        }
        m_login_pending = false;
    }
}
