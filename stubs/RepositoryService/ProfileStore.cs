// Stand-in for SOLLATRA's Repository Service, which can't be had here: the profiles of one kind
// (user or group) kept in memory as bytes, with their locks, keyed by target name without regard to case.
using System;
using System.Collections.Generic;

namespace SOLLATRA.RepositoryService
{
    internal class ProfileStore
    {
        private Dictionary<string, byte[]> profiles = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> locks = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Answers 2 when already locked; else hands out the profile (null when none is stored) and, with needLock, a new lock id.
        internal int Read(string target, bool needLock, out byte[] profile, out string lockID)
        {
            profile = null;
            lockID = null;
            if (needLock)
            {
                if (this.locks.ContainsKey(target))
                {
                    return 2;
                }
                lockID = Guid.NewGuid().ToString();
                this.locks.Add(target, lockID);
            }
            this.profiles.TryGetValue(target, out profile);
            return 0;
        }

        internal int Write(string target, string lockID, byte[] profile)
        {
            if (this.IsLockedAgainst(target, lockID))
            {
                return 2;
            }
            this.profiles[target] = profile;
            return 0;
        }

        internal int Delete(string target, string lockID)
        {
            if (this.IsLockedAgainst(target, lockID))
            {
                return 2;
            }
            if (!this.profiles.Remove(target))
            {
                return 1;
            }
            this.locks.Remove(target);
            return 0;
        }

        internal bool Unlock(string lockID)
        {
            foreach (KeyValuePair<string, string> entry in this.locks)
            {
                if (entry.Value == lockID)
                {
                    this.locks.Remove(entry.Key);
                    return true;
                }
            }
            return false;
        }

        private bool IsLockedAgainst(string target, string lockID)
        {
            string heldID;
            return this.locks.TryGetValue(target, out heldID) && heldID != lockID;
        }
    }
}
