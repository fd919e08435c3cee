using System.Collections.Generic;
using SOLLATRA.RepositoryServiceCommunicator;
using Xunit;

namespace RepositoryServiceCommunicator.Tests
{
    public class ResponseParsingTests
    {
        /// <summary>
        /// One user with every field filled in, so each version test can tell exactly which fields
        /// were read.
        /// </summary>
        private const string UserList =
            "<userlist><user>" +
            "<LoginID>akato</LoginID><FirstName>Aiko</FirstName><LastName>Kato</LastName><FullName>Aiko Kato</FullName>" +
            "<EmailAddress>akato@example.com</EmailAddress><PhoneNumber>100</PhoneNumber><Department>Surgery</Department>" +
            "<NetworkEnvironment>LAN</NetworkEnvironment><Group>Doctors</Group><Notes>n</Notes>" +
            "<ModuleVersion>5.1</ModuleVersion><PatchVersion>5.1.3</PatchVersion><LastStartedDateTime>2026-01-02</LastStartedDateTime>" +
            "</user></userlist>";

        [Fact]
        public void UserListVersion1ReadsEveryFieldButPatchVersion()
        {
            List<UserInformation> list = new List<UserInformation>();

            Assert.Equal(RSResult.Success, UserInformation.CreateListFromXML(UserList, list, 1));

            UserInformation user = Assert.Single(list);
            Assert.Equal("akato", user.LoginID);
            Assert.Equal("Aiko Kato", user.FullName);
            Assert.Equal("Doctors", user.GroupName);
            Assert.Equal("2026-01-02", user.LastStartedDateTime);
            // Version 1 leaves PatchVersion empty even though the XML supplies one.
            Assert.Equal(string.Empty, user.PatchVersion);
        }

        [Fact]
        public void UserListVersion2ReadsPatchVersion()
        {
            List<UserInformation> list = new List<UserInformation>();

            Assert.Equal(RSResult.Success, UserInformation.CreateListFromXML(UserList, list, 2));

            Assert.Equal("5.1.3", Assert.Single(list).PatchVersion);
        }

        [Fact]
        public void UserListOfUnsupportedVersionIsError()
        {
            List<UserInformation> list = new List<UserInformation>();

            // Version 3 is refused, and nothing is added to the list.
            Assert.Equal(RSResult.Error, UserInformation.CreateListFromXML(UserList, list, 3));
            Assert.Empty(list);
        }

        [Fact]
        public void GroupListReadsEachGroupNameAndRejectsBadInput()
        {
            List<GroupInformation> list = new List<GroupInformation>();
            // The middle group has no GroupName and is skipped, and the other two keep their
            // order.
            string xml = "<grouplist><group><GroupName>Sales</GroupName></group><group/><group><GroupName>Legal</GroupName></group></grouplist>";

            Assert.Equal(RSResult.Success, GroupInformation.CreateListFromXML(xml, list));
            Assert.Equal(new[] { "Sales", "Legal" }, list.ConvertAll(g => g.GroupName));

            // Unclosed XML and a null list both give Error.
            Assert.Equal(RSResult.Error, GroupInformation.CreateListFromXML("<grouplist>", new List<GroupInformation>()));
            Assert.Equal(RSResult.Error, GroupInformation.CreateListFromXML(xml, null));
        }

        [Fact]
        public void CommandResponseReadsCommandVersionResultAndData()
        {
            string body =
                "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                "<repo_service><response command=\"list_users\" version=\"2\"/><result>0</result>" +
                "<data><target>Bob &amp; Co</target>" + UserList + "</data></repo_service>";

            CommandResponse response = new CommandResponse(body);

            Assert.Equal("list_users", response.GetCommandName());
            // Version and result come back as numbers, read from the response attribute and from
            // the result element.
            Assert.Equal(2, response.GetVersion());
            Assert.Equal(0, response.GetResult());
            // GetDataObject gives a text-only element's value unescaped, so &amp; comes back as &.
            // It gives an element with children, such as userlist, as its whole markup, matching
            // the literal exactly. A name that is absent from data gives null.
            Assert.Equal("Bob & Co", response.GetDataObject("target"));
            Assert.Equal(UserList, response.GetDataObject("userlist"));
            Assert.Null(response.GetDataObject("profile"));

            // A body that is not a repo_service envelope must give a result other than 0.
            Assert.NotEqual(0, new CommandResponse("<html>not the repository service</html>").GetResult());
        }
    }
}
