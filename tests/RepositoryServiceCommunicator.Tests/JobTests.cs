using System;
using System.Collections.Generic;
using System.IO;
using SOLLATRA.RepositoryServiceCommunicator;
using Xunit;

namespace RepositoryServiceCommunicator.Tests
{
    // One test a job, through the public RSCommunicator against the stand-in.
    public class JobTests : IDisposable
    {
        private static readonly byte[] Profile = { 0x3C, 0x70, 0x00, 0xFF, 0xE3, 0x81, 0x82, 0x0A };

        private StandIn standIn = new StandIn();
        private RSCommunicator communicator;
        /// <summary>
        /// A GUID-named folder under the temp path keeps tests and earlier runs from sharing files.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private string profileFile;
        private string readFile;

        public JobTests()
        {
            this.communicator = this.standIn.Communicator();
            Directory.CreateDirectory(this.folder);
            this.profileFile = Path.Combine(this.folder, "profile.dat");
            this.readFile = Path.Combine(this.folder, "read.dat");
            File.WriteAllBytes(this.profileFile, Profile);
        }

        public void Dispose()
        {
            this.standIn.Dispose();
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void CheckServiceState()
        {
            Assert.Equal(RSResult.Success, this.communicator.CheckServiceState());
            // A port that FreePort has just released has no listener, so the state check against
            // it must fail with Error.
            Assert.Equal(RSResult.Error, new RSCommunicator("127.0.0.1", StandIn.FreePort()).CheckServiceState());
        }

        [Fact]
        public void UserProfileIsWrittenThenReadBackByteForByte()
        {
            Assert.Equal(RSResult.Success, this.communicator.WriteUserProfile("hsato", this.profileFile, null));
            // A missing source file gives Error rather than sending anything.
            Assert.Equal(RSResult.Error, this.communicator.WriteUserProfile("hsato", Path.Combine(this.folder, "missing.dat"), null));
            Assert.Equal(RSResult.Success, this.communicator.ReadUserProfile("HSato", this.readFile));
            Assert.Equal(Profile, File.ReadAllBytes(this.readFile));

            // A target that was never written reads as Success_NoProfile, not Error.
            Assert.Equal(RSResult.Success_NoProfile, this.communicator.ReadUserProfile("nobody", this.readFile));
        }

        [Fact]
        public void GroupProfileIsWrittenThenReadBackByteForByte()
        {
            Assert.Equal(RSResult.Success, this.communicator.WriteGroupProfile("Cardiology", this.profileFile, null));
            Assert.Equal(RSResult.Success, this.communicator.ReadGroupProfile("Cardiology", this.readFile));
            Assert.Equal(Profile, File.ReadAllBytes(this.readFile));

            Assert.Equal(RSResult.Success_NoProfile, this.communicator.ReadGroupProfile("Nobody", this.readFile));
        }

        [Fact]
        public void LockedProfileIsWrittenOnlyWithItsLockUntilUnlocked()
        {
            object lockObj;
            object secondLock;
            // Locking a target that has no profile still hands out a lock object and reports
            // Success_NoProfile.
            Assert.Equal(RSResult.Success_NoProfile, this.communicator.ReadUserProfileWithLock("hsato", this.readFile, out lockObj));
            Assert.NotNull(lockObj);
            // A second lock on a target that is already locked fails and leaves its lock object
            // null.
            Assert.Equal(RSResult.Error, this.communicator.ReadUserProfileWithLock("hsato", this.readFile, out secondLock));
            Assert.Null(secondLock);

            // While the lock is held, a write without it is refused and a write with it succeeds.
            Assert.Equal(RSResult.Error, this.communicator.WriteUserProfile("hsato", this.profileFile, null));
            Assert.Equal(RSResult.Success, this.communicator.WriteUserProfile("hsato", this.profileFile, lockObj));
            Assert.Equal(RSResult.Success, this.communicator.UnlockProfile(lockObj));
            Assert.Equal(RSResult.Success, this.communicator.WriteUserProfile("hsato", this.profileFile, null));
            Assert.Equal(RSResult.Success, this.communicator.UnlockProfile(lockObj));

            object groupLock;
            // Group profiles keep locks apart from user profiles but follow the same rules.
            Assert.Equal(RSResult.Success_NoProfile, this.communicator.ReadGroupProfileWithLock("Radiology", this.readFile, out groupLock));
            Assert.Equal(RSResult.Error, this.communicator.ReadGroupProfileWithLock("Radiology", this.readFile, out secondLock));
            Assert.Equal(RSResult.Error, this.communicator.WriteGroupProfile("Radiology", this.profileFile, null));
            Assert.Equal(RSResult.Success, this.communicator.WriteGroupProfile("Radiology", this.profileFile, groupLock));
        }

        [Fact]
        public void DeletedProfilesReadAsNoProfile()
        {
            // Both profiles must exist first, because deleting a target that has no profile is
            // Error, as the last assertion checks.
            this.communicator.WriteUserProfile("hsato", this.profileFile, null);
            this.communicator.WriteGroupProfile("Cardiology", this.profileFile, null);

            Assert.Equal(RSResult.Success, this.communicator.DeleteUserProfile("hsato", null));
            Assert.Equal(RSResult.Success, this.communicator.DeleteGroupProfile("Cardiology", null));
            Assert.Equal(RSResult.Success_NoProfile, this.communicator.ReadUserProfile("hsato", this.readFile));
            Assert.Equal(RSResult.Success_NoProfile, this.communicator.ReadGroupProfile("Cardiology", this.readFile));

            Assert.Equal(RSResult.Error, this.communicator.DeleteUserProfile("nobody", null));
        }

        [Fact]
        public void ListsGroupsOfATypeAndUsersOfATypeAndGroup()
        {
            List<GroupInformation> groups;
            Assert.Equal(RSResult.Success, this.communicator.ListGroupProfiles(UserType.Author, out groups));
            Assert.Equal(new[] { "Cardiology", "Radiology" }, groups.ConvertAll(g => g.GroupName));

            List<UserInformation> users;
            // The user list is filtered by both type and group, and only one user matches both
            // here.
            Assert.Equal(RSResult.Success, this.communicator.ListUserProfiles(UserType.Transcriptionist, "Night Shift", out users));
            UserInformation user = Assert.Single(users);
            // Every field is compared in order, PatchVersion included, which UserInformation reads
            // only for user-list version 2.
            Assert.Equal(
                new[] { "knakamura", "Kenji", "Nakamura", "Kenji Nakamura", "knakamura@example.com", "03-1234-0102", "Medical Records",
                        "Remote", "Night Shift", "Works from home", "3.2", "3.2.1", "2026-12-02 21:30:00" },
                new[] { user.LoginID, user.FirstName, user.LastName, user.FullName, user.EmailAddress, user.PhoneNumber, user.Department,
                        user.NetworkEnvironment, user.GroupName, user.Notes, user.ModuleVersion, user.PatchVersion, user.LastStartedDateTime });
        }

        [Fact]
        public void UpdaterPathIsErrorUntilSet()
        {
            string path;
            Assert.Equal(RSResult.Error, this.communicator.GetUpdaterFullPath(out path));

            Assert.Equal(RSResult.Success, this.communicator.SetUpdaterFullPath(@"\\updates\RepoClient\Updater.exe"));
            Assert.Equal(RSResult.Success, this.communicator.GetUpdaterFullPath(out path));
            Assert.Equal(@"\\updates\RepoClient\Updater.exe", path);
        }

        [Fact]
        public void RedirectSendsLaterRequestsToTheOtherService()
        {
            using (StandIn other = new StandIn())
            {
                Assert.Equal(RSResult.Success, this.communicator.SetRedirect("127.0.0.1", other.Port));
                Assert.Equal(RSResult.Success, this.communicator.WriteUserProfile("hsato", this.profileFile, null));

                Assert.Equal(RSResult.Success, other.Communicator().ReadUserProfile("hsato", this.readFile));
                Assert.Equal(Profile, File.ReadAllBytes(this.readFile));
            }
        }
    }
}
