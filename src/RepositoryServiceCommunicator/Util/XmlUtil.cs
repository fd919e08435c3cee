/*
 * Escapes the XML special characters in a string so the value can go into element text or
 * attribute values.
 */
using System.Security;

namespace SOLLATRA.RepositoryServiceCommunicator.Util
{
    internal class XmlUtil
    {
        internal static string Esc(string rawStr)
        {
            return SecurityElement.Escape(rawStr);
        }
    }
}
