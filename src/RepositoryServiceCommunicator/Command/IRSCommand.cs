/*
 * Sets out the one operation a command needs: producing its request XML.
 */
namespace SOLLATRA.RepositoryServiceCommunicator.Command
{
    internal interface IRSCommand
    {
        string BuildCommandEntityBody();
    }
}
