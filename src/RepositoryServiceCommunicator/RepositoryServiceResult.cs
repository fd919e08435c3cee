/*
 * Result codes whose explicit values keep their integer casts independent of member order.
 */
namespace SOLLATRA.RepositoryServiceCommunicator
{
    public enum RSResult
    {
        Success = 0,
        Success_NoProfile = 100,
        Error = 1000
    }
}
