/*
 * Builds the XML request body for the list_groups command, which asks for the groups of one user
 * type. The type given to the constructor is stored and written as its ToString text inside the
 * data element each time the body is built.
 */
using System.Text;

using SOLLATRA.RepositoryServiceCommunicator.Util;

namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    class CommandListGroups : IRSCommand
    {
        private const int version = 1;

        private UserType userType;

        internal CommandListGroups(UserType type)
        {
            this.userType = type;
        }

        #region IRSCommand Members
        public string BuildCommandEntityBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <request command=\"list_groups\" version=\"" + XmlUtil.Esc(version.ToString()) + "\"/>");
            sb.AppendLine("  <data>");
            // The type text is passed through XmlUtil.Esc before it goes between the tags, the
            // same way the version is.
            sb.AppendLine("    <type>" + XmlUtil.Esc(userType.ToString()) + "</type>");
            sb.AppendLine("  </data>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }
        #endregion
    }
}
