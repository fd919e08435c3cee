/*
 * Sends a command as an HTTP POST of UTF-8 XML to a fixed path on the given host and port.
 * SendRequest keeps the request object, so GetWebResponse must be called afterwards on the same
 * instance to read the reply.
 */
using System.Text;
using System.Net;
using System.IO;

using SOLLATRA.RepositoryServiceCommunicator.Command;


namespace SOLLATRA.RepositoryServiceCommunicator.HTTP
{
    internal class RSSender
    {
        /// <summary>
        /// Set only by SendRequest; GetWebResponse dereferences it.
        /// </summary>
        private HttpWebRequest request;
        private string rsAddress;
        private int rsPort;


        internal RSSender(string address, int port)
        {
            this.rsAddress = address;
            this.rsPort = port;
        }
        
        internal RSResult SendRequest(IRSCommand command)
        {
            this.request = (HttpWebRequest)WebRequest.Create(BuildUri());
            this.request.Method = "POST";
            this.request.ContentType = "text/xml";
            this.request.KeepAlive = false;

            string requestStr = command.BuildCommandEntityBody();
            Encoding encoding = Encoding.UTF8;
            byte[] byteBuffer = encoding.GetBytes(requestStr);
            
            // The length is the UTF-8 byte count, which differs from the character count for
            // non-ASCII text.
            this.request.ContentLength = byteBuffer.Length;
            // 5 * 1000 ms is 5 seconds.
            this.request.Timeout = 5 * 1000; //5 secs

            Stream stream = this.request.GetRequestStream();
            stream.Write(byteBuffer, 0, byteBuffer.Length);
            stream.Close();
            
            return RSResult.Success;
        }

        private string BuildUri()
        {
            return string.Format("http://{0}:{1}/RepositoryService/",
                this.rsAddress, this.rsPort);
        }

        internal HttpWebResponse GetWebResponse()
        {
            return (HttpWebResponse)request.GetResponse();
        }
    }
}
