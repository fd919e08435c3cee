/*
 * Builds the XML request body that releases a profile lock by its id, using the unlock_profile
 * command at version 1. Unlike the delete and write requests, the lockid element is always
 * written, so a null id produces an empty lockid element.
 */
using SOLLATRA.RepositoryServiceCommunicator.Util;
using System.Text;


namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    internal class CommandUnlockProfile : IRSCommand
    {
        private const int version = 1; 
        private string strLockID;

        internal CommandUnlockProfile(string strLockid)
        {
            this.strLockID = strLockid;
        }

        public string BuildCommandEntityBody()
        {
            StringBuilder entityBody = new StringBuilder();
            entityBody.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            entityBody.AppendLine("<repo_service>");
            entityBody.AppendLine("  <request command=\"unlock_profile\" version=\"" + XmlUtil.Esc(version.ToString()) + "\"/>");
            entityBody.AppendLine("  <data>");
            entityBody.AppendLine("    <lockid>" + XmlUtil.Esc(strLockID) + "</lockid>");
            entityBody.AppendLine("  </data>");
            entityBody.AppendLine("</repo_service>");

            return entityBody.ToString();
        }
    }
}
