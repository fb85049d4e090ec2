// Stand-in of the game's server (not the game's own code): the socket server that the client's
// network service connects to; one framed, encrypted JSON message at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace GinRummy.GameServer
{
    /// <summary>One client connection. Send may be called from any thread.</summary>
    public class Session
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly FrameCipher cipher;
        private readonly object writeLock = new object();
        private volatile bool closed;

        public Account Account;

        public Session(TcpClient client, FrameCipher cipher)
        {
            this.client = client;
            this.cipher = cipher;
            stream = client.GetStream();
        }

        public void Send(JsonObject message)
        {
            if (closed)
            {
                return;
            }
            try
            {
                lock (writeLock)
                {
                    cipher.WriteFrame(stream, message.ToJsonString());
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        public string Receive()
        {
            return cipher.ReadFrame(stream);
        }

        public void Close()
        {
            closed = true;
            try
            {
                client.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    public class SocketServer
    {
        private readonly World world;
        private readonly FrameCipher cipher;
        private TcpListener listener;
        private Thread acceptThread;
        private readonly List<Session> sessions = new List<Session>();
        private volatile bool running;

        public SocketServer(World world, FrameCipher cipher)
        {
            this.world = world;
            this.cipher = cipher;
        }

        public int Port { get; private set; }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Name = "GameServer socket accept";
            acceptThread.Start();
        }

        public void Stop()
        {
            running = false;
            if (listener != null)
            {
                listener.Stop();
            }
            lock (sessions)
            {
                foreach (Session session in sessions)
                {
                    session.Close();
                }
                sessions.Clear();
            }
        }

        private void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                Session session = new Session(client, cipher);
                lock (sessions)
                {
                    sessions.Add(session);
                }
                Thread reader = new Thread(() => ReadLoop(session));
                reader.IsBackground = true;
                reader.Name = "GameServer session";
                reader.Start();
            }
        }

        private void ReadLoop(Session session)
        {
            try
            {
                while (running)
                {
                    string json = session.Receive();
                    if (json == null)
                    {
                        break;
                    }
                    JsonObject request;
                    try
                    {
                        request = JsonNode.Parse(json) as JsonObject;
                    }
                    catch (Exception)
                    {
                        world.Log("socket: not JSON: " + json);
                        continue;
                    }
                    if (request != null)
                    {
                        world.Handle(session, request);
                    }
                }
            }
            catch (Exception e)
            {
                if (running)
                {
                    world.Log("socket: connection ended: " + e.Message);
                }
            }
            finally
            {
                session.Close();
                lock (sessions)
                {
                    sessions.Remove(session);
                }
                world.Disconnected(session);
            }
        }
    }
}
