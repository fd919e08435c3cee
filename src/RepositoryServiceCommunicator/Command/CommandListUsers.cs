/*
 * Builds the XML request body for the list_users command, which names a user type and, optionally,
 * a group. Unlike the other commands here, it sends version 2 and exposes that number through
 * CommandVersion.
 */
using System.Text;

using SOLLATRA.RepositoryServiceCommunicator.Util;

namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    class CommandListUsers : IRSCommand
    {
        private const int version = 2;

        public int CommandVersion { get { return version; } }


        private string group;
        private UserType userType;


        /// <summary>
        /// groupName may be null, in which case no group element is written.
        /// </summary>
        internal CommandListUsers(UserType type, string groupName)
        {
            this.userType = type;
            this.group = groupName;
        }

        #region IRSCommand Members
        public string BuildCommandEntityBody()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <request command=\"list_users\" version=\"" + XmlUtil.Esc(version.ToString()) + "\"/>");
            sb.AppendLine("  <data>");
            sb.AppendLine("    <type>" + XmlUtil.Esc(userType.ToString()) + "</type>");
            // Only null leaves the element out. An empty string is not treated as null and still
            // produces a group element.
            if (group != null)
            {
                sb.AppendLine("    <group>" + XmlUtil.Esc(group) + "</group>");
            }
            sb.AppendLine("  </data>");
            sb.AppendLine("</repo_service>");

            return sb.ToString();
        }
        #endregion
    }
}
