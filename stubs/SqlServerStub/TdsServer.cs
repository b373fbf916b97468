// Stand-in for SQL Server written for this project: listens on 127.0.0.1 and gives every client
// connection a TdsSession with its own SQLite connection on the server's database file.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStub
{
    /// <summary>
    /// TDS listener on the loopback address
    /// </summary>
    public sealed class TdsServer : IDisposable
    {
        private readonly string m_strDatabase;
        private readonly List<TcpClient> m_aClients = new List<TcpClient>();
        private TcpListener m_listener;

        /// <summary>
        /// A server on the SQLite database file strDatabase (made when missing)
        /// </summary>
        public TdsServer(string strDatabase)
        {
            m_strDatabase = strDatabase;
        }

        /// <summary>
        /// Starts listening on nPort (0 for a free one) and returns the port
        /// </summary>
        public int Start(int nPort)
        {
            m_listener = new TcpListener(IPAddress.Loopback, nPort);
            m_listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();

            return ((IPEndPoint)m_listener.LocalEndpoint).Port;
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    lock (m_aClients)
                    {
                        m_aClients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (TdsSession session = new TdsSession(client.GetStream(), m_strDatabase))
                {
                    session.Run();
                }
            }
            catch (Exception)
            {
                // The client went away or the server was stopped.
            }
        }

        /// <summary>
        /// Stops listening and closes the open connections
        /// </summary>
        public void Dispose()
        {
            m_listener.Stop();
            lock (m_aClients)
            {
                foreach (TcpClient client in m_aClients)
                {
                    client.Close();
                }
            }
        }
    }
}
