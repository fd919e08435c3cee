/*
 * Holds a lock identifier string given at construction and exposes it read-only through LockID.
 */
namespace SOLLATRA.RepositoryServiceCommunicator
{
    class ProfileLockInfo
    {
        private string lockID;

        internal ProfileLockInfo(string id)
        {
            this.lockID = id;
        }

        internal string LockID
        {
            get { return this.lockID; }
        }


    }
}
