/*
 * Builds the XML request body for read_group_profile, naming a target profile and whether the read
 * should take a lock. Both values are fixed at construction and written into the data element on
 * each build.
 */
using System.Text;

using SOLLATRA.RepositoryServiceCommunicator.Util;

namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    class CommandReadGroupProfile : IRSCommand
    {
        private const int version = 1;

        private string target;
        private bool locked;


        internal CommandReadGroupProfile(string profileName, bool needLock)
        {
            this.target = profileName;
            this.locked = needLock;
        }

        #region IRSCommand Members

        public string BuildCommandEntityBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <request command=\"read_group_profile\" version=\"" + XmlUtil.Esc(version.ToString()) + "\"/>");
            sb.AppendLine("  <data>");
            sb.AppendLine("    <target>" + XmlUtil.Esc(target) + "</target>");
            // The flag is written as the literal word Yes or No; for example, needLock true gives
            // <lock>Yes</lock>. These constant words are not passed through XmlUtil.Esc.
            sb.AppendLine("    <lock>" + (locked ? "Yes" : "No") + "</lock>");
            sb.AppendLine("  </data>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }

        #endregion
    }

}
