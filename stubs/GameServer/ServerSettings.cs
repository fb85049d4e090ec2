// Stand-in of the game's server (not the game's own code): the settings it reads, all in one place.
using System;

namespace GinRummy.GameServer
{
    /// <summary>
    /// Ports and key of the server stand-in. FromEnvironment reads the settings
    /// GINRUMMY_HTTP_PORT, GINRUMMY_SOCKET_PORT and GINRUMMY_ENCRYPTION_KEY; port 0 asks for a
    /// free port.
    /// </summary>
    public class ServerSettings
    {
        public const string HttpPortVariable = "GINRUMMY_HTTP_PORT";
        public const string SocketPortVariable = "GINRUMMY_SOCKET_PORT";
        public const string EncryptionKeyVariable = "GINRUMMY_ENCRYPTION_KEY";

        public const int DefaultHttpPort = 8080;
        public const int DefaultSocketPort = 9933;

        /// <summary>The key string that the client's root context hands to its cipher.</summary>
        public const string ClientEncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        public int HttpPort = DefaultHttpPort;
        public int SocketPort = DefaultSocketPort;
        public string EncryptionKey = ClientEncryptionKey;

        public static ServerSettings FromEnvironment()
        {
            ServerSettings settings = new ServerSettings();
            settings.HttpPort = ReadPort(HttpPortVariable, DefaultHttpPort);
            settings.SocketPort = ReadPort(SocketPortVariable, DefaultSocketPort);
            string key = Environment.GetEnvironmentVariable(EncryptionKeyVariable);
            if (!string.IsNullOrEmpty(key))
            {
                settings.EncryptionKey = key;
            }
            return settings;
        }

        private static int ReadPort(string variable, int fallback)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(value))
            {
                return fallback;
            }
            int port;
            if (!int.TryParse(value, out port) || port < 0 || port > 65535)
            {
                throw new ArgumentException(variable + " is not a port: " + value);
            }
            return port;
        }
    }
}
