/*
 * Builds the XML request body that asks the repository service to delete one user profile or one
 * group profile, optionally naming a lock held on it. The constructor picks the command name once
 * from the group flag and stores the target and lock id. BuildCommandEntityBody then escapes each
 * value into a fixed repo_service envelope at version 1.
 */
using SOLLATRA.RepositoryServiceCommunicator.Util;
using System.Text;


namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    internal class CommandDeleteProfile : IRSCommand
    {
        private const int version = 1;
        private string strTarget;
        private string strCommand;
        private string strLockID = string.Empty;

        /// <summary>
        /// Passing true selects delete_group_profile and false selects delete_user_profile; no
        /// other command name can be produced.
        /// </summary>
        internal CommandDeleteProfile(bool bIsGroup, string str_target, string lock_id)
        {
            if (bIsGroup)
            {
                this.strCommand = "delete_group_profile";
            }
            else
            {
                this.strCommand = "delete_user_profile";
            }

            this.strTarget = str_target;
            this.strLockID = lock_id;
        }

        public string BuildCommandEntityBody()
        {
            StringBuilder entityBody = new StringBuilder();
            entityBody.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            entityBody.AppendLine("<repo_service>");
            entityBody.AppendLine("  <request command=\"" + XmlUtil.Esc(strCommand)
                                + "\" version=\"" + XmlUtil.Esc(version.ToString())
                                + "\"/>");
            entityBody.AppendLine("  <data>");
            entityBody.AppendLine("    <target>" + XmlUtil.Esc(strTarget) + "</target>");
            // A null or empty lock id drops the lockid element entirely, so no empty lockid is
            // ever sent by this request.
            if (!string.IsNullOrEmpty(strLockID))
            {
                entityBody.AppendLine("    <lockid>" + XmlUtil.Esc(strLockID) + "</lockid>");
            }
            entityBody.AppendLine("  </data>");
            entityBody.AppendLine("</repo_service>");

            return entityBody.ToString();
        }
    }
}
