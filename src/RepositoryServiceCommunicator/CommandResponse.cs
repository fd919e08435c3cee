/*
 * Parses a repository-service XML reply into its command name, version, result code and a
 * name-to-value map of the children of its data element. The constructor does all the parsing at
 * once. If any step throws, the result becomes -1, and fields already parsed before the failure
 * keep their values.
 */
using System.Collections.Generic;
using System.Xml;


namespace SOLLATRA.RepositoryServiceCommunicator
{
    internal class CommandResponse
    {
        private string entityBody;

        private string commandName = null;
        private int version;
        private int result;

        private Dictionary<string, string> data = new Dictionary<string, string>();

        /// <summary>
        /// The constructor never throws on bad input; callers detect failure through GetResult()
        /// returning -1.
        /// </summary>
        internal CommandResponse(string body)
        {
            this.entityBody = body;

            try
            {
                this.Parse();
            }
            catch
            {
                this.result = -1;
            }
        }

        private RSResult Parse()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the parser from fetching external resources that the reply
            // refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(entityBody);
            
            this.commandName = ParseCommand(xmlDoc);
            this.version = ParseVersion(xmlDoc);
            // If the reply has no result element, item is null and the dereference throws; the
            // constructor then sets result to -1.
            this.result = ParseResult(xmlDoc);
            this.ParseData(xmlDoc);

            return RSResult.Success;
        }


        internal string GetCommandName()
        {
            return commandName;
        }

        internal int GetVersion()
        {
            return this.version;
        }

        internal int GetResult()
        {
            return this.result;
        }

        /// <summary>
        /// Returns null both for an absent key and for a key whose stored value is null.
        /// </summary>
        internal string GetDataObject(string key)
        {
            string value = null;
            if (data.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }


        private string ParseCommand(XmlDocument xmlDoc)
        {
            // The command name and version are attributes of the response element, but result is a
            // sibling element directly under repo_service.
            XmlNode item = xmlDoc.SelectSingleNode("repo_service/response/@command");
            return item.InnerText;
        }

        private int ParseVersion(XmlDocument xmlDoc)
        {
            XmlNode item = xmlDoc.SelectSingleNode("repo_service/response/@version");
            return int.Parse(item.InnerText);
        }

        private int ParseResult(XmlDocument xmlDoc)
        {
            XmlNode item = xmlDoc.SelectSingleNode("repo_service/result");
            return int.Parse(item.InnerText);
        }

        /// <summary>
        /// Reads each direct child of data. Keys are the element names as written, looked up
        /// case-sensitively. A repeated name makes Add throw, which the constructor turns into
        /// result -1.
        /// </summary>
        private void ParseData(XmlDocument xmlDoc)
        {
            XmlNode dataNode = xmlDoc.SelectSingleNode("repo_service/data");


            if (dataNode != null)
            {
                XmlNodeList items = dataNode.ChildNodes;
                if (items != null)
                {
                    foreach (XmlNode item in items)
                    {
                        string nodeName = item.Name;
                        // For userlist or grouplist, compared case-insensitively, the element's
                        // full markup is stored so its nested entries survive; other elements keep
                        // only their text.
                        if (string.Compare(nodeName, "userlist", true) == 0 ||
                            string.Compare(nodeName, "grouplist", true) == 0)
                        {
                            XmlDocument listDoc = new XmlDocument();
                            listDoc.XmlResolver = null;
                            listDoc.LoadXml(item.OuterXml);

                            this.data.Add(item.Name, item.OuterXml);
                        }
                        else
                        {
                            this.data.Add(item.Name, item.InnerText);
                        }
                    }
                }
            }
        }
    }
}
