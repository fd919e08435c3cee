/*
 * Builds the XML request body for set_updater_repository, sending the single path given at
 * construction inside a path element. It uses the same envelope as the other commands, with one
 * data value.
 */
using System.Text;

using SOLLATRA.RepositoryServiceCommunicator.Util;

namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    class CommandSetUpdater : IRSCommand
    {
        private const int version = 1;

        private string updaterPath;

        internal CommandSetUpdater(string path)
        {
            this.updaterPath = path;
        }

        #region IRSCommand Members
        public string BuildCommandEntityBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <request command=\"set_updater_repository\" version=\"" + XmlUtil.Esc(version.ToString()) + "\"/>");
            sb.AppendLine("  <data>");
            // The stored path is passed through XmlUtil.Esc as it is. It is not checked or changed
            // here.
            sb.AppendLine("    <path>" + XmlUtil.Esc(updaterPath) + "</path>");
            sb.AppendLine("  </data>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }
        #endregion
    }
}
