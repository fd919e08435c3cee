/*
 * Holds one user's record as reported by the repository service and builds lists of such records
 * from the service's userlist XML. CreateListFromXML parses the XML and chooses the field set from
 * the reply's version, 1 or 2, where version 2 adds PatchVersion. It appends one object per child
 * element that has a LoginID. Callers get read-only access because every setter is internal and
 * LoginID has none. The other fields start null except PatchVersion, which starts empty, so
 * version 1 records return an empty string for it.
 */
using SOLLATRA.SOLLATRALogger;
using System.Collections.Generic;
using System.Xml;


namespace SOLLATRA.RepositoryServiceCommunicator
{ 
	public class UserInformation
	{
        private static readonly ISollatraLog logger = LogManager.GetFileLogger(ComponentType.RepoClient);
		
        private string loginID;
        private string firstName;
        private string lastName;
        private string fullName;
        private string emailAddress;
        private string phoneNumber;
        private string department;
        private string networkEnvironment;
        private string groupName;
        private string notes;
        private string moduleVersion;
        private string lastStartedDateTime;
        private string patchVersion = string.Empty;
		
        /// <summary>
        /// Internal, so records are created only inside this assembly, for example by
        /// CreateListFromXML.
        /// </summary>
        internal UserInformation( string id )
		{
            this.loginID = id;
		}
		
        public string LoginID
        {
            get { return loginID; }
        }
		
        public string FirstName 
        { 
            get { return firstName; } 
            internal set { firstName = value; } 
        }

        public string LastName 
        { 
            get { return lastName; } 
            internal set { lastName = value; } 
        }

        public string FullName 
        { 
            get { return fullName; } 
            internal set { fullName = value; } 
        }

        public string EmailAddress 
        { 
            get { return emailAddress; } 
            internal set { emailAddress = value; } 
        }

        public string PhoneNumber 
        { 
            get { return phoneNumber; } 
            internal set { phoneNumber = value; } 
        }

        public string Department 
        { 
            get { return department; } 
            internal set { department = value; } 
        }

        public string NetworkEnvironment 
        { 
            get { return networkEnvironment; } 
            internal set { networkEnvironment = value; } 
        }

        public string GroupName 
        { 
            get { return groupName; } 
            internal set { groupName = value; } 
        }

        public string Notes 
        { 
            get { return notes; } 
            internal set { notes = value; } 
        }

        public string ModuleVersion 
        { 
            get { return moduleVersion; } 
            internal set { moduleVersion = value; } 
        }

        public string LastStartedDateTime 
        { 
            get { return lastStartedDateTime; } 
            internal set { lastStartedDateTime = value; } 
        }

        public string PatchVersion
        {
            get { return patchVersion; }
            internal set { patchVersion = value; }
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it, so existing entries are kept. It
        /// returns Error for a null list, unparsable XML, an unsupported version or a child missing
        /// any expected field. Otherwise it returns Success, including when the XML has no userlist
        /// root.
        /// </summary>
        internal static RSResult CreateListFromXML(string xml, List<UserInformation> userList, int responseVersion)
        {
            // Checked before parsing so that a null list is reported as Error instead of failing
            // later in Add.
            if ( userList == null )
            {
                return RSResult.Error;
            }

            try
            {
                XmlDocument userListDoc = new XmlDocument();
                // LoadXml throws XmlException on malformed text, which the catch below turns into
                // Error.
                userListDoc.LoadXml(xml);
                
                // Finds the root element only if it is named userlist; any other root leaves the
                // list untouched and returns Success without looking at the version.
                XmlNode topNode = userListDoc.SelectSingleNode( "userlist" );
                if (topNode != null)
                {
                    XmlNodeList nodeList = topNode.ChildNodes;
                    if ( nodeList != null )
                    {
                        // The version is checked only after the root has been found. For example,
                        // a version 3 reply with a userlist root logs an error and returns Error,
                        // but without that root it returns Success.
                        if (responseVersion == 1)
                        {
                            foreach (XmlNode node in nodeList)
                            {
                                // Children without a LoginID element are skipped silently rather
                                // than treated as errors.
                                XmlNode idNode = node.SelectSingleNode("LoginID");
                                if (idNode != null)
                                {
                                    string id = idNode.InnerText;
                                    UserInformation info = new UserInformation(id);

                                    // Every other field is required. If one is missing,
                                    // SelectSingleNode returns null, the InnerText access throws,
                                    // and the method returns Error while keeping the records
                                    // already added. For example, three users where the second
                                    // lacks Notes leave one user in the list.
                                    info.FirstName = node.SelectSingleNode("FirstName").InnerText;
                                    info.LastName = node.SelectSingleNode("LastName").InnerText;
                                    info.FullName = node.SelectSingleNode("FullName").InnerText;
                                    info.EmailAddress = node.SelectSingleNode("EmailAddress").InnerText;
                                    info.PhoneNumber = node.SelectSingleNode("PhoneNumber").InnerText;
                                    info.Department = node.SelectSingleNode("Department").InnerText;
                                    info.NetworkEnvironment = node.SelectSingleNode("NetworkEnvironment").InnerText;
                                    // The XML element is named Group, while the property is
                                    // GroupName.
                                    info.GroupName = node.SelectSingleNode("Group").InnerText;
                                    info.Notes = node.SelectSingleNode("Notes").InnerText;
                                    info.ModuleVersion = node.SelectSingleNode("ModuleVersion").InnerText;
                                    info.LastStartedDateTime = node.SelectSingleNode("LastStartedDateTime").InnerText;

                                    userList.Add(info);
                                }
                            }
                        }
                        else if (responseVersion == 2)
                        {
                            // The same as version 1 plus a required PatchVersion element; a
                            // version 2 record without it fails the parse at that record.
                            foreach (XmlNode node in nodeList)
                            {
                                XmlNode idNode = node.SelectSingleNode("LoginID");
                                if (idNode != null)
                                {
                                    string id = idNode.InnerText;
                                    UserInformation info = new UserInformation(id);

                                    info.FirstName = node.SelectSingleNode("FirstName").InnerText;
                                    info.LastName = node.SelectSingleNode("LastName").InnerText;
                                    info.FullName = node.SelectSingleNode("FullName").InnerText;
                                    info.EmailAddress = node.SelectSingleNode("EmailAddress").InnerText;
                                    info.PhoneNumber = node.SelectSingleNode("PhoneNumber").InnerText;
                                    info.Department = node.SelectSingleNode("Department").InnerText;
                                    info.NetworkEnvironment = node.SelectSingleNode("NetworkEnvironment").InnerText;
                                    info.GroupName = node.SelectSingleNode("Group").InnerText;
                                    info.Notes = node.SelectSingleNode("Notes").InnerText;
                                    info.ModuleVersion = node.SelectSingleNode("ModuleVersion").InnerText;
                                    info.PatchVersion = node.SelectSingleNode("PatchVersion").InnerText;
                                    info.LastStartedDateTime = node.SelectSingleNode("LastStartedDateTime").InnerText;

                                    userList.Add(info);
                                }

                            }
                        }
                        else
                        {
                            logger.Error("UserInformation", "CreateListFromXML", "Unsupported responseVersion[{0}]", responseVersion);
                            return RSResult.Error;
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                // Exceptions are logged and reported as Error, never rethrown, so callers see only
                // the RSResult.
                logger.Error("UserInformation", "CreateListFromXML", "exception", exc);
                return RSResult.Error;
            }

            return RSResult.Success;
        }
	}
}
