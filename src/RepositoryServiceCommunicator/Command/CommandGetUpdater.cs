/*
 * Builds the fixed XML request body for the get_updater_repository command. It takes no arguments,
 * so every call returns the same text with an empty data element.
 */
using System.Text;

using SOLLATRA.RepositoryServiceCommunicator.Util;

namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    class CommandGetUpdater : IRSCommand
    {
        private const int version = 1;

        internal CommandGetUpdater()
        {
        }

        #region IRSCommand Members
        public string BuildCommandEntityBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <request command=\"get_updater_repository\" version=\"" + XmlUtil.Esc(version.ToString()) + "\"/>");
            // The self-closing data element is still written, so the envelope keeps the same shape
            // as commands that carry values.
            sb.AppendLine("  <data/>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }
        #endregion
    }
}
