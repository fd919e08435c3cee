/*
 * Each StandIn hosts the stub in the test process on its own loopback port, using the users.xml
 * copied beside the test binaries. Communicator returns a new RSCommunicator aimed at that port.
 * Dispose stops the stub and waits for its serving thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SOLLATRA.RepositoryService;
using SOLLATRA.RepositoryServiceCommunicator;

namespace RepositoryServiceCommunicator.Tests
{
    // The Repository Service stand-in, run in-process on a free loopback port with stubs/RepositoryService/users.xml.
    internal sealed class StandIn : IDisposable
    {
        private RepositoryServiceStub service;

        internal StandIn()
        {
            this.Port = FreePort();
            this.service = new RepositoryServiceStub(this.Port, Path.Combine(AppContext.BaseDirectory, "users.xml"));
            this.service.Start();
        }

        internal int Port { get; private set; }

        internal RSCommunicator Communicator()
        {
            return new RSCommunicator("127.0.0.1", this.Port);
        }

        public void Dispose()
        {
            this.service.Stop();
        }

        internal static int FreePort()
        {
            // Binding port 0 lets the system pick a free port. It is read and released at once, so
            // it is only known to be free at that moment, before the stub binds it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
