/*
 * Turns the group-list XML of a service reply into GroupInformation objects, each holding only a
 * group name. CreateListFromXML appends to a list the caller owns, so entries already in it stay.
 * It returns Error for a null list or for any exception inside, such as XML that does not parse,
 * and logs that exception through the shared file logger; otherwise it returns Success.
 */
using SOLLATRA.SOLLATRALogger;
using System.Collections.Generic;
using System.Xml;


namespace SOLLATRA.RepositoryServiceCommunicator
{
    public class GroupInformation
    {
        private static readonly ISollatraLog logger = LogManager.GetFileLogger(ComponentType.RepoClient);

        private string groupName;

        internal GroupInformation(string name)
        {
            this.groupName = name;
        }

        public string GroupName
        {
            get { return this.groupName; }
        }

        internal static RSResult CreateListFromXML(string xml, List<GroupInformation> groupList)
        {
            if (groupList == null)
            {
                return RSResult.Error;
            }

            try
            {
                XmlDocument groupListDoc = new XmlDocument();
                groupListDoc.LoadXml(xml);

                // A document whose root is not grouplist still gives Success, with nothing added.
                XmlNode topNode = groupListDoc.SelectSingleNode("grouplist");
                if (topNode != null)
                {
                    foreach (XmlNode node in topNode.ChildNodes)
                    {
                        // Only a direct child named GroupName counts, so a child without one, such
                        // as an empty group element, is skipped.
                        XmlNode nameNode = node.SelectSingleNode("GroupName");
                        if (nameNode != null)
                        {
                            groupList.Add(new GroupInformation(nameNode.InnerText));
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                logger.Error("GroupInformation", "CreateListFromXML", "exception", exc);
                return RSResult.Error;
            }

            return RSResult.Success;
        }
    }
}
