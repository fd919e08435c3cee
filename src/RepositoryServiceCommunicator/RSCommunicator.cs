/*
 * Gives callers one method per repository service operation: checking service state, reading,
 * writing, listing, deleting and unlocking profiles, and getting or setting the updater path and
 * the redirect. Each method builds the matching command object and hands it to the single executor
 * created in the constructor. It then maps the reply's result code, where zero means success, to
 * an RSResult. Exceptions raised inside each operation's try block are logged and become
 * RSResult.Error. Lock-aware reads return an opaque lock object that writes, deletes and
 * UnlockProfile accept; anything that is not a ProfileLockInfo counts as no lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SOLLATRA.RepositoryServiceCommunicator.Command;
using SOLLATRA.SOLLATRALogger;

namespace SOLLATRA.RepositoryServiceCommunicator
{
	public class RSCommunicator
	{
        /// <summary>
        /// Shared by every call on this instance; it is assigned only in the constructor, so all
        /// requests go to the server given there.
        /// </summary>
        private SyncExecutor executor;
		private static readonly ISollatraLog logger = LogManager.GetFileLogger(ComponentType.RepoClient);

		/// <param name="address">address</param>
		/// <param name="port">port</param>
        public RSCommunicator(string address, int port)
		{
            logger.Info("RSCommunicator", ".ctor", "address:{0}  port:{1}", address, port);

            // The address and port are fixed here for the life of this object; no member of this
            // class changes the executor later.
            ServerInfo serverInfo = new ServerInfo(address, port); 
            executor = new SyncExecutor(serverInfo);
		}


        public RSResult CheckServiceState()
        {
            RSResult returnValue = RSResult.Success;
            try
            {
                CommandCheckServiceState command = new CommandCheckServiceState();
                CommandResponse response = executor.Execute(command);

                // Any non-zero result code, whatever its value, is reported as Error, and the code
                // is written to the log.
                if (response.GetResult() == 0)
                {
                    returnValue = RSResult.Success;
                }
                else
                {
                    logger.Error("RSCommunicator", "CheckServiceState", "Response = {0}", response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "CheckServiceState", "exception", e);
                returnValue = RSResult.Error;
            }
            
            return returnValue;
        }


		/// <param name="profileName">profileName</param>
		/// <param name="downloadFilePath">downloadFilePath</param>
		/// <returns>RSResult</returns>
        public RSResult ReadUserProfile(string profileName, string downloadFilePath)
        {
            RSResult returnValue = RSResult.Success;
			try
			{
				// This differs from ReadUserProfileWithLock only in this flag: there it is true,
				// and the reply's lockid is read afterwards.
				CommandReadUserProfile command = new CommandReadUserProfile(profileName, false);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0 )
                {
                    string s_profile = response.GetDataObject("profile");
                    // An empty profile string decodes to zero bytes, so the download file is still
                    // created or truncated to empty and the method returns Success_NoProfile.
                    // Malformed Base64 throws FormatException before the file is opened, which
                    // ends as Error with the file untouched.
                    byte[] b_profile = Convert.FromBase64String(s_profile);
                    // FileMode.Create replaces any existing file at this path with the downloaded
                    // bytes.
                    FileStream fs = new FileStream(downloadFilePath, FileMode.Create, FileAccess.Write);
                    fs.Write(b_profile, 0, b_profile.Length);
                    fs.Close();

                    if (string.IsNullOrEmpty(s_profile))
                    {
                        returnValue = RSResult.Success_NoProfile;
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "ReadUserProfile", "[Fail] ProfileName:{0} result:{1}", profileName, response.GetResult());
                    returnValue = RSResult.Error;
                }
			}
            catch (System.Exception e)
			{
                logger.Error("RSCommunicator", "ReadUserProfile", "exception", e);
                returnValue = RSResult.Error;
			}
            return returnValue;
        }

        /// <param name="profileName">profileName</param>
        /// <param name="downloadFilePath">downloadFilePath</param>
        /// <param name="lockObj">lockObj</param>
        /// <returns>RSResult</returns>
        public RSResult ReadUserProfileWithLock(string profileName, string downloadFilePath, out object lockObj)
        {
            RSResult returnValue = RSResult.Success;
            // Assigned first so that the out parameter is null on every failure path, including
            // exceptions caught below.
            lockObj = null;

            try
            {
                CommandReadUserProfile command = new CommandReadUserProfile(profileName, true);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    string s_profile = response.GetDataObject("profile");
                    byte[] b_profile = Convert.FromBase64String(s_profile);
                    FileStream fs = new FileStream(downloadFilePath, FileMode.Create, FileAccess.Write);
                    fs.Write(b_profile, 0, b_profile.Length);
                    fs.Close();

                    // The lock object is built only after the file has been written, so a decoding
                    // or write failure returns Error together with a null lock object.
                    lockObj = new ProfileLockInfo(response.GetDataObject("lockid"));

                    // A lock object is returned alongside Success_NoProfile as well, so an empty
                    // profile still hands the caller a lock.
                    if (string.IsNullOrEmpty(s_profile))
                    {
                        returnValue = RSResult.Success_NoProfile;
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "ReadUserProfileWithLock", "[Fail] ProfileName:{0} result:{1}", profileName, response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "ReadUserProfileWithLock", "exception", e);
                returnValue = RSResult.Error;
            }
            return returnValue;
        }

		/// <param name="profileName">profileName</param>
        /// <param name="localFilePath">localFilePath</param>
        /// <param name="lockObj">lockObj</param>
		/// <returns>RSResult</returns>
        public RSResult WriteUserProfile(string profileName, string localFilePath, object lockObj)
        {
            RSResult returnValue = RSResult.Error;

			try
			{
				// The file is read and encoded before the request is built, so any exception from
				// reading it skips the request entirely and ends as Error.
				string base64 = UtilBase64.FileToBase64(localFilePath);

                // A null or foreign lock object becomes a null lock id, and the write request then
                // omits the lockid element.
                ProfileLockInfo lockInfo = lockObj as ProfileLockInfo;
                string lockID = (lockInfo != null) ? lockInfo.LockID : null;

                CommandWriteUserProfile command = new CommandWriteUserProfile(profileName, base64, lockID);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0 )
                {
                    returnValue = RSResult.Success;
                }
                else
                {
                    logger.Error("RSCommunicator", "WriteUserProfile", "[Fail] ProfileName:{0} result:{1}", profileName, response.GetResult());
                    returnValue = RSResult.Error;
                }
			}
			catch (System.Exception e)
			{
                logger.Error("RSCommunicator", "WriteUserProfile", "exception", e);
                returnValue = RSResult.Error;
			}
            return returnValue;
        }
	
        /// <param name="type">type</param>
        /// <param name="list">list</param>
		/// <returns>RSResult</returns>
        public RSResult ListGroupProfiles(UserType type, out List<GroupInformation> list)
        {
            RSResult returnValue = RSResult.Success;
            // The out list is created before the try, so callers always receive a non-null list
            // that is empty on an error reply or an exception.
            list = new List<GroupInformation>();

			try
			{
                CommandListGroups command = new CommandListGroups(type);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    // The grouplist value is itself XML text; GroupInformation parses it and
                    // appends its entries to the out list.
                    string s_list = response.GetDataObject("grouplist");
                    returnValue = RSResult.Success;
                    // An empty or absent grouplist is a successful empty result; otherwise the
                    // parser's own RSResult becomes the return value.
                    if (!string.IsNullOrEmpty(s_list))
                    {
                        returnValue = GroupInformation.CreateListFromXML(s_list, list);
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "ListGroupProfiles", "[Fail] Type:{0} result:{1}", type.ToString(), response.GetResult());
                    returnValue = RSResult.Error;
                }
			}
			catch (System.Exception e)
			{
                logger.Error("RSCommunicator", "ListGroupProfiles", "exception", e);
                returnValue = RSResult.Error;
			}

			return returnValue;
		}

		/// <param name="type">type</param>
		/// <param name="groupName">groupName</param>
        /// <param name="list">list</param>
		/// <returns>RSResult</returns>
        public RSResult ListUserProfiles(UserType type, string groupName, out List<UserInformation> list)
        {
            RSResult returnValue = RSResult.Success;
            // The out list is never null; it stays empty on an error reply or when the reply
            // carries no user list.
            list = new List<UserInformation>();

			try
			{
                CommandListUsers command = new CommandListUsers(type, groupName);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    string s_list = response.GetDataObject("userlist");
                    // An empty user list leaves the result at Success with an empty list, and the
                    // version comparison below is skipped.
                    if (!string.IsNullOrEmpty(s_list))
                    {
                        // The version reported in the reply, not the one the command sent, decides
                        // which fields the parser reads; for example, version 2 also reads
                        // PatchVersion.
                        int responseVersion = response.GetVersion();

                        returnValue = UserInformation.CreateListFromXML(s_list, list, responseVersion);

                        // A mismatch with the sent command version is only logged as a warning
                        // after parsing and never changes the returned result.
                        if(command.CommandVersion != responseVersion)
                        {
                            string msg = string.Format("コマンドバージョンが違います 送信コマンド:[{0}] RS応答バージョン:[{1}]", command.CommandVersion, responseVersion);
                            logger.Warn("RSCommunicator", "ListUserProfiles", msg);
                        }
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "ListUserProfiles", "[Fail] Type:{0} GroupName:{1} result:{2}", type.ToString(), groupName, response.GetResult());
                    returnValue = RSResult.Error;
                }
			}
			catch (System.Exception e)
			{
                logger.Error("RSCommunicator", "ListUserProfiles", "exception", e);
                returnValue = RSResult.Error;
			}

			return returnValue;
		}

		/// <param name="profileName">profileName</param>
        /// <param name="downloadFilePath">downloadFilePath</param>
		/// <returns>RSResult</returns>
        public RSResult ReadGroupProfile(string profileName, string downloadFilePath)
        {
            RSResult returnValue = RSResult.Success;
			try
			{
				CommandReadGroupProfile command = new CommandReadGroupProfile(profileName, false);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    string s_profile = response.GetDataObject("profile");
                    // As in ReadUserProfile, an empty profile produces an empty file and
                    // Success_NoProfile, and an existing file at the path is overwritten either
                    // way.
                    byte[] b_profile = Convert.FromBase64String(s_profile);
                    FileStream fs = new FileStream(downloadFilePath, FileMode.Create, FileAccess.Write);
                    fs.Write(b_profile, 0, b_profile.Length);
                    fs.Close();

                    if (string.IsNullOrEmpty(s_profile))
                    {
                        returnValue = RSResult.Success_NoProfile;
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "ReadGroupProfile", "[Fail] ProfileName:{0} result:{1}", profileName, response.GetResult());
                    returnValue = RSResult.Error;
                }
			}
			catch (System.Exception e)
			{
                logger.Error("RSCommunicator", "ReadGroupProfile", "exception", e);
                returnValue = RSResult.Error;
			}

            return returnValue;
        }

        /// <param name="profileName">profileName</param>
        /// <param name="downloadFilePath">downloadFilePath</param>
        /// <param name="lockObj">lockObj</param>
        /// <returns>RSResult</returns>
        public RSResult ReadGroupProfileWithLock(string profileName, string downloadFilePath, out object lockObj)
        {
            RSResult returnValue = RSResult.Success;
            lockObj = null;

            try
            {
                // True asks for the read with a lock. The reply's lockid is wrapped only after the
                // file is saved, and lockObj stays null on any failure.
                CommandReadGroupProfile command = new CommandReadGroupProfile(profileName, true);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    string s_profile = response.GetDataObject("profile");
                    byte[] b_profile = Convert.FromBase64String(s_profile);
                    FileStream fs = new FileStream(downloadFilePath, FileMode.Create, FileAccess.Write);
                    fs.Write(b_profile, 0, b_profile.Length);
                    fs.Close();

                    lockObj = new ProfileLockInfo(response.GetDataObject("lockid"));

                    if (string.IsNullOrEmpty(s_profile))
                    {
                        returnValue = RSResult.Success_NoProfile;
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "ReadGroupProfileWithLock", "[Fail] ProfileName:{0} result:{1}", profileName, response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "ReadGroupProfileWithLock", "exception", e);
                returnValue = RSResult.Error;
            }

            return returnValue;
        }

		/// <param name="profileName">profileName</param>
        /// <param name="localFilePath">localFilePath</param>
        /// <param name="lockObj">lockObj</param>
        /// <returns>RSResult</returns>
        public RSResult WriteGroupProfile(string profileName, string localFilePath, object lockObj)
        {
            RSResult returnValue = RSResult.Success;

            try
            {
                // This follows the same flow as WriteUserProfile: a null or foreign lock object
                // sends no lockid, and a file read failure ends as Error before any request is
                // sent.
                ProfileLockInfo lockInfo = lockObj as ProfileLockInfo;
                string lockID = (lockInfo != null) ? lockInfo.LockID : null;

                string base64 = UtilBase64.FileToBase64(localFilePath);

                CommandWriteGroupProfile command = new CommandWriteGroupProfile(profileName, base64, lockID);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    returnValue = RSResult.Success;
                }
                else
                {
                    logger.Error("RSCommunicator", "WriteGroupProfile", "[Fail] ProfileName:{0} result:{1}", profileName, response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "WriteGroupProfile", "exception", e);
                returnValue = RSResult.Error;
            }

            return returnValue;
		}

        /// <param name="strTargetName">strTargetName</param>
        /// <param name="lockObj">lockObj</param>
        /// <returns>RSResult</returns>        
        public RSResult DeleteUserProfile(string strTargetName, object lockObj)
        {
            RSResult returnValue = RSResult.Success;

            // Resolved outside the try; the as cast cannot throw, and a missing lock only drops
            // the lockid element from the delete request.
            ProfileLockInfo lockInfo = lockObj as ProfileLockInfo;
            string lockID = (lockInfo != null) ? lockInfo.LockID : null;

            try
            {
                CommandDeleteProfile command = new CommandDeleteProfile(false, strTargetName, lockID);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    // The service echoes the deleted target. With result 0, a null or empty echo
                    // turns the outcome into Error, while any non-empty echo, whether it matches
                    // the name or not, leaves Success.
                    string s = response.GetDataObject("target");
                    if (string.IsNullOrEmpty(s))
                    {
                        returnValue = RSResult.Error;
                    }
                    else if (string.Compare(s, strTargetName, true) != 0)
                    {
                        returnValue = RSResult.Success;
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "DeleteUserProfile", "[Fail] Target:{0} result:{1}", strTargetName, response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "DeleteUserProfile", "exception", e);
                returnValue = RSResult.Error;
            }

            return returnValue;

        }

        /// <param name="strTargetName">strTargetName</param>
        /// <param name="lockObj">lockObj</param>
        /// <returns>RSResult</returns>        
        public RSResult DeleteGroupProfile(string strTargetName, object lockObj)
        {
            RSResult returnValue = RSResult.Success;

            ProfileLockInfo lockInfo = lockObj as ProfileLockInfo;
            string lockID = (lockInfo != null) ? lockInfo.LockID : null;

            try
            {
                // True selects delete_group_profile; otherwise this mirrors DeleteUserProfile,
                // including treating only an empty echoed target as Error.
                CommandDeleteProfile command = new CommandDeleteProfile(true, strTargetName, lockID);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    string s = response.GetDataObject("target");
                    if (string.IsNullOrEmpty(s))
                    {
                        returnValue = RSResult.Error;
                    }
                    else if (string.Compare(s, strTargetName, true) != 0)
                    {
                        returnValue = RSResult.Success;
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "DeleteGroupProfile", "[Fail] Target:{0} result:{1}", strTargetName, response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "DeleteGroupProfile", "exception", e);
                returnValue = RSResult.Error;
            }

            return returnValue;
        }

        /// <returns>RSResult</returns>
        public RSResult UnlockProfile(object lockObj)
        {
            RSResult returnValue = RSResult.Success;

            ProfileLockInfo lockInfo = lockObj as ProfileLockInfo;
            // A null or foreign lock object still sends a request, carrying an empty lockid
            // element.
            string lockID = (lockInfo != null) ? lockInfo.LockID : null;

            try
            {
                CommandUnlockProfile command = new CommandUnlockProfile(lockID);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    // With result 0, a null or empty echoed lock id gives Error; any non-empty
                    // echo leaves Success.
                    string s = response.GetDataObject("lockid");
                    if (string.IsNullOrEmpty(s))
                    {
                        returnValue = RSResult.Error;
                    }
                    else if (string.Compare(s, lockID, true) != 0)
                    {
                        returnValue = RSResult.Success;
                    }
                }
                else if (response.GetResult() == 1)
                {
                    // Result code 1 is also accepted as success here, which no other method in
                    // this class does, and the echoed lock id is not checked for it.
                    return RSResult.Success;
                }
                else
                {
                    logger.Error("RSCommunicator", "UnlockProfile", "[Fail] result:{0}", response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "UnlockProfile", "exception", e);
                returnValue = RSResult.Error;
            }

            return returnValue;
        }

        /// <param name="strUpdaterFullPath">strUpdaterFullPath</param>
        /// <returns>RSResult</returns>
        public RSResult GetUpdaterFullPath(out string strUpdaterFullPath)
        {
            RSResult returnValue = RSResult.Success;
            // Callers get an empty string on error replies and exceptions. A zero-result reply
            // without a path instead leaves whatever null or empty value the reply returned, with
            // Error.
            strUpdaterFullPath = string.Empty;

            try
            {
                CommandGetUpdater command = new CommandGetUpdater();
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    strUpdaterFullPath = response.GetDataObject("path");

                    if (string.IsNullOrEmpty(strUpdaterFullPath))
                    {
                        returnValue = RSResult.Error;
                    }
                }
                else
                {
                    logger.Error("RSCommunicator", "GetUpdaterFullPath", "[Fail] result:{0}", response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "GetUpdaterFullPath", "exception", e);
                returnValue = RSResult.Error;
            }

            return returnValue;
        }

        /// <param name="updaterRepository">updaterRepository</param>
        /// <returns>RSResult</returns>
        public RSResult SetUpdaterFullPath(string updaterRepository)
        {
            RSResult returnValue = RSResult.Success;

            try
            {
                CommandSetUpdater command = new CommandSetUpdater(updaterRepository);
                CommandResponse response = executor.Execute(command);

                // Only the result code matters here; no data is read back from the reply.
                if (response.GetResult() == 0)
                {
                    logger.Info("RSCommunicator", "SetUpdaterFullPath", "[Success] UpdaterPath:{0}", updaterRepository);
                }
                else
                {
                    logger.Error("RSCommunicator", "SetUpdaterFullPath", "[Fail] UpdaterPath:{0}  result:{1}", updaterRepository, response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "SetUpdaterFullPath", "exception", e);
                returnValue = RSResult.Error;
            }

            return returnValue;
        }

        public RSResult SetRedirect(string address, int port)
        {
            RSResult returnValue = RSResult.Success;

            try
            {
                // Sends the new address and port to the service; this communicator keeps using the
                // server passed to its own constructor.
                CommandSetRedirect command = new CommandSetRedirect(address, port);
                CommandResponse response = executor.Execute(command);

                if (response.GetResult() == 0)
                {
                    logger.Info("RSCommunicator", "SetRedirect", "[Success] address:{0}  port:{1}", address, port);
                }
                else
                {
                    logger.Error("RSCommunicator", "SetRedirect", "[Fail] address:{0}  port:{1}  result:{2}", address, port, response.GetResult());
                    returnValue = RSResult.Error;
                }
            }
            catch (System.Exception e)
            {
                logger.Error("RSCommunicator", "SetRedirect", "exception", e);
                returnValue = RSResult.Error;
            }

            return returnValue;
        }
	}
}
