// Stand-in for SOLLATRA's Repository Service, which can't be had here: starts RepositoryServiceStub
// on http://127.0.0.1:PORT/RepositoryService/ until Enter or end of input.
using System;
using System.IO;

namespace SOLLATRA.RepositoryService
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs/RepositoryService -- PORT [USERS_FILE]");
                return 2;
            }
            string usersFile = (args.Length > 1) ? args[1] : Path.Combine(AppContext.BaseDirectory, "users.xml");

            RepositoryServiceStub service = new RepositoryServiceStub(port, usersFile);
            service.Start();
            Console.WriteLine("Repository Service stand-in listening on http://127.0.0.1:{0}/RepositoryService/ with users from {1}", port, usersFile);
            Console.WriteLine("Enter or end of input stops it.");

            Console.ReadLine();
            service.Stop();
            return 0;
        }
    }
}
