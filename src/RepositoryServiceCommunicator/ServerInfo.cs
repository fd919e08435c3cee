/*
 * Holds a server address and port set once at construction. Both are exposed only through
 * read-only internal properties, so an instance never changes after it is created.
 */
namespace SOLLATRA.RepositoryServiceCommunicator
{
    internal class ServerInfo
    {
        private string address;
        private int port;

        internal ServerInfo(string serverAddress, int serverPort)
        {
            this.address = serverAddress;
            this.port = serverPort;
        }

        internal string Address
        {
            get { return address; }
        }

        internal int Port
        {
            get { return port; }
        }
    }
}
