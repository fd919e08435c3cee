/*
 * Turns the HTTP response obtained from the paired sender into a parsed command response. Only a
 * 200 OK reply has its body read to the end and wrapped; any other status yields null. The
 * response is closed in both cases.
 */
using System.Net;
using System.IO;

namespace SOLLATRA.RepositoryServiceCommunicator.HTTP
{
    internal class RSReceiver
    {
        private HttpWebResponse response;
        private RSSender sender;

        internal RSReceiver(RSSender s)
        {
            this.sender = s;
        }

        internal CommandResponse ReceiveResponse()
        {
            CommandResponse commandResponse = null;

            response = sender.GetWebResponse();

            if(response.StatusCode == HttpStatusCode.OK)
            {
                Stream responseStream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream);
                string responseBody = streamReader.ReadToEnd();
                streamReader.Close();
                responseStream.Close();

                commandResponse = new CommandResponse(responseBody);
            }

            response.Close();

            // Null here means the status was not OK, so callers must check before using the
            // result.
            return commandResponse;
        }
    }
}
