/*
 * Runs a command synchronously. It sends the command, reads the reply, and follows "redirect_rs"
 * replies by switching server and sending the command again. The switch persists in this executor
 * for later calls.
 */
using SOLLATRA.RepositoryServiceCommunicator.Command;
using SOLLATRA.RepositoryServiceCommunicator.HTTP;


namespace SOLLATRA.RepositoryServiceCommunicator
{
    public enum UserType
    {
        Author = 1,
        Transcriptionist = 2
    }


    internal class SyncExecutor
    {
        private ServerInfo serverInfo;


        internal SyncExecutor(ServerInfo targetServerInfo)
        {
            this.serverInfo = targetServerInfo;
        }

        internal CommandResponse Execute(IRSCommand command)
        {
            RSSender sender = new RSSender(serverInfo.Address, serverInfo.Port);
            sender.SendRequest(command);

            RSReceiver receiver = new RSReceiver(sender);
            CommandResponse response = receiver.ReceiveResponse();


            // The redirect command name is matched case-insensitively.
            if (string.Compare(response.GetCommandName(), "redirect_rs", true) == 0)
            {
                string redirAddress = response.GetDataObject("address");
                int redirPort = 0;
                // If the port is not an integer, the redirect reply itself is returned to the
                // caller.
                if (!int.TryParse(response.GetDataObject("port"), out redirPort))
                {
                    return response;
                }

                ServerInfo redirServerInfo = new ServerInfo(redirAddress, redirPort);

                this.Redirect(redirServerInfo);
                // Each redirect adds one recursive call, resending the same command object to the
                // new server.
                return this.Execute(command);
            }
            else
            {
                return response;
            }
            
        }

        private void Redirect(ServerInfo newServer)
        {
            serverInfo = newServer;
        }
    }
}
