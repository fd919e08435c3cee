// Stand-in for SOLLATRA's Repository Service, which can't be had here: serves the XML requests that
// the library's Command classes POST to http://127.0.0.1:PORT/RepositoryService/, one at a time.
// Results: 0 done; 1 no such profile or lock; 2 locked under another lock id; 3 unknown or unreadable request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace SOLLATRA.RepositoryService
{
    internal class RepositoryServiceStub
    {
        private HttpListener listener = new HttpListener();
        private object listenerLock = new object();
        private Thread serveThread;
        private XmlDocument users = new XmlDocument();
        private ProfileStore userProfiles = new ProfileStore();
        private ProfileStore groupProfiles = new ProfileStore();
        private string updaterPath = string.Empty;
        private string redirectAddress;
        private string redirectPort;

        internal RepositoryServiceStub(int port, string usersFile)
        {
            this.users.XmlResolver = null;
            this.users.Load(usersFile);
            this.listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/RepositoryService/", port));
        }

        internal void Start()
        {
            this.listener.Start();
            this.serveThread = new Thread(this.Serve);
            this.serveThread.IsBackground = true;
            this.serveThread.Start();
        }

        internal void Stop()
        {
            lock (this.listenerLock)
            {
                this.listener.Close();
            }
            this.serveThread.Join();
        }

        private void Serve()
        {
            while (true)
            {
                // Waiting begins under the lock that Stop() closes with: a wait begun as the listener closes would never end.
                IAsyncResult waiting;
                lock (this.listenerLock)
                {
                    if (!this.listener.IsListening)
                    {
                        return;
                    }
                    waiting = this.listener.BeginGetContext(null, null);
                }

                try
                {
                    HttpListenerContext context = this.listener.EndGetContext(waiting);
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    byte[] reply = Encoding.UTF8.GetBytes(this.Answer(body));
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.ContentLength64 = reply.Length;
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // Stop() ends the wait; a client that went away ends only its own request.
                }
            }
        }

        private string Answer(string body)
        {
            string command = string.Empty;
            string version = "0";
            StringBuilder data = new StringBuilder();
            int result;

            try
            {
                XmlDocument request = new XmlDocument();
                request.XmlResolver = null;
                request.LoadXml(body);
                XmlElement requestNode = (XmlElement)request.SelectSingleNode("repo_service/request");
                command = requestNode.GetAttribute("command");
                version = requestNode.GetAttribute("version");
                XmlNode dataNode = request.SelectSingleNode("repo_service/data");

                if (this.redirectAddress != null && command != "set_redirect_rs")
                {
                    command = "redirect_rs";
                    data.Append(Element("address", this.redirectAddress));
                    data.Append(Element("port", this.redirectPort));
                    result = 0;
                }
                else
                {
                    result = this.Execute(command, dataNode, data);
                }
            }
            catch (Exception)
            {
                data.Clear();
                result = 3;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            sb.AppendLine("<repo_service>");
            sb.AppendLine("  <response command=\"" + SecurityElement.Escape(command) + "\" version=\"" + SecurityElement.Escape(version) + "\"/>");
            sb.AppendLine("  <result>" + result + "</result>");
            sb.AppendLine("  <data>" + data + "</data>");
            sb.AppendLine("</repo_service>");
            return sb.ToString();
        }

        private int Execute(string command, XmlNode dataNode, StringBuilder data)
        {
            switch (command)
            {
                case "get_rs_state":
                    return 0;
                case "read_user_profile":
                    return ReadProfile(this.userProfiles, dataNode, data);
                case "read_group_profile":
                    return ReadProfile(this.groupProfiles, dataNode, data);
                case "write_user_profile":
                    return WriteProfile(this.userProfiles, dataNode);
                case "write_group_profile":
                    return WriteProfile(this.groupProfiles, dataNode);
                case "delete_user_profile":
                    return DeleteProfile(this.userProfiles, dataNode, data);
                case "delete_group_profile":
                    return DeleteProfile(this.groupProfiles, dataNode, data);
                case "unlock_profile":
                    return this.UnlockProfile(dataNode, data);
                case "list_groups":
                    return this.ListGroups(dataNode, data);
                case "list_users":
                    return this.ListUsers(dataNode, data);
                case "get_updater_repository":
                    data.Append(Element("path", this.updaterPath));
                    return 0;
                case "set_updater_repository":
                    this.updaterPath = Text(dataNode, "path");
                    return 0;
                case "set_redirect_rs":
                    this.redirectAddress = Text(dataNode, "address");
                    this.redirectPort = Text(dataNode, "port");
                    return 0;
                default:
                    return 3;
            }
        }

        private static int ReadProfile(ProfileStore store, XmlNode dataNode, StringBuilder data)
        {
            byte[] profile;
            string lockID;
            int result = store.Read(Text(dataNode, "target"), Text(dataNode, "lock") == "Yes", out profile, out lockID);
            if (result == 0)
            {
                data.Append(Element("profile", (profile != null) ? Convert.ToBase64String(profile) : string.Empty));
                if (lockID != null)
                {
                    data.Append(Element("lockid", lockID));
                }
            }
            return result;
        }

        private static int WriteProfile(ProfileStore store, XmlNode dataNode)
        {
            byte[] profile = Convert.FromBase64String(Text(dataNode, "profile"));
            return store.Write(Text(dataNode, "target"), Text(dataNode, "lockid"), profile);
        }

        private static int DeleteProfile(ProfileStore store, XmlNode dataNode, StringBuilder data)
        {
            string target = Text(dataNode, "target");
            int result = store.Delete(target, Text(dataNode, "lockid"));
            if (result == 0)
            {
                data.Append(Element("target", target));
            }
            return result;
        }

        private int UnlockProfile(XmlNode dataNode, StringBuilder data)
        {
            string lockID = Text(dataNode, "lockid");
            if (!this.userProfiles.Unlock(lockID) && !this.groupProfiles.Unlock(lockID))
            {
                return 1;
            }
            data.Append(Element("lockid", lockID));
            return 0;
        }

        private int ListGroups(XmlNode dataNode, StringBuilder data)
        {
            HashSet<string> listed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            data.Append("<grouplist>");
            foreach (XmlElement user in this.UsersOf(Text(dataNode, "type"), null))
            {
                string group = Text(user, "Group");
                if (listed.Add(group))
                {
                    data.Append("<group>" + Element("GroupName", group) + "</group>");
                }
            }
            data.Append("</grouplist>");
            return 0;
        }

        private int ListUsers(XmlNode dataNode, StringBuilder data)
        {
            data.Append("<userlist>");
            foreach (XmlElement user in this.UsersOf(Text(dataNode, "type"), Text(dataNode, "group")))
            {
                data.Append(user.OuterXml);
            }
            data.Append("</userlist>");
            return 0;
        }

        // The users file's users of a type, and of a group when one is given.
        private List<XmlElement> UsersOf(string type, string group)
        {
            List<XmlElement> found = new List<XmlElement>();
            foreach (XmlElement user in this.users.SelectNodes("userlist/user"))
            {
                if (string.Equals(user.GetAttribute("type"), type, StringComparison.OrdinalIgnoreCase) &&
                    (group == null || string.Equals(Text(user, "Group"), group, StringComparison.OrdinalIgnoreCase)))
                {
                    found.Add(user);
                }
            }
            return found;
        }

        private static string Text(XmlNode parent, string name)
        {
            XmlNode node = parent.SelectSingleNode(name);
            return (node != null) ? node.InnerText : null;
        }

        private static string Element(string name, string value)
        {
            return "<" + name + ">" + SecurityElement.Escape(value) + "</" + name + ">";
        }
    }
}
