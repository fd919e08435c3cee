/*
 * Builds the XML request body for set_redirect_rs, carrying an address and a port taken at
 * construction. The port is kept as an int and turned into text only when the body is built.
 */
using System.Text;

using SOLLATRA.RepositoryServiceCommunicator.Util;

namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    class CommandSetRedirect : IRSCommand
    {
        private const int version = 1;


        private string redirectAddress;
        private int redirectPort;

        internal CommandSetRedirect(string address, int port)
        {
            this.redirectAddress = address;
            this.redirectPort = port;
        }

        #region IRSCommand Members
        public string BuildCommandEntityBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <request command=\"set_redirect_rs\" version=\"" + XmlUtil.Esc(version.ToString()) + "\"/>");
            sb.AppendLine("  <data>");
            sb.AppendLine("    <address>" + XmlUtil.Esc(redirectAddress) + "</address>");
            // The int is converted with ToString before escaping, so port 8080 is written as
            // <port>8080</port>. No range check is made on the value here.
            sb.AppendLine("    <port>" + XmlUtil.Esc(redirectPort.ToString()) + "</port>");
            sb.AppendLine("  </data>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }
        #endregion
    }
}
