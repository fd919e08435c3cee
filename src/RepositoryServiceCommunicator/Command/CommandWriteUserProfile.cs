/*
 * Builds the XML request body that uploads a user profile: the target name, the Base64-encoded
 * profile text and an optional lock id. These are escaped into the repo_service envelope under
 * write_user_profile at version 1. Apart from the command name, the layout matches the group write
 * request.
 */
using SOLLATRA.RepositoryServiceCommunicator.Util;
using System.Text;


namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    internal class CommandWriteUserProfile : IRSCommand
    {
        private const int version = 1; 
        private string target;
        private string b64Profile;
        private string lockID;

        internal CommandWriteUserProfile(string profileName, string profileData, string id)
        {
            this.target = profileName;
            this.b64Profile = profileData;
            this.lockID = id;
        }

        public string BuildCommandEntityBody()
        {
            StringBuilder entityBody = new StringBuilder();
            entityBody.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            entityBody.AppendLine("<repo_service>");
            entityBody.AppendLine("  <request command=\"write_user_profile\" version=\"" + XmlUtil.Esc(version.ToString()) + "\"/>");
            entityBody.AppendLine("  <data>");
            entityBody.AppendLine("    <target>" + XmlUtil.Esc(target) + "</target>");
            // With a null or empty lock id the lockid element is left out, so the write goes out
            // without naming any lock.
            if (!string.IsNullOrEmpty(lockID))
            {
                entityBody.AppendLine("    <lockid>" + XmlUtil.Esc(lockID) + "</lockid>");
            }
            entityBody.AppendLine("    <profile>" + XmlUtil.Esc(b64Profile) + "</profile>");
            entityBody.AppendLine("  </data>");
            entityBody.AppendLine("</repo_service>");

            return entityBody.ToString();
        }
    }
}
