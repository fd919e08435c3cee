/*
 * Reads commands from standard input and drives an RSCommunicator opened on the address and port
 * given on the command line, printing each call's result. Main splits each line into words and
 * hands them to Run, which maps the first word to one communicator call. One lock object lasts
 * across commands: reads with lock store it through KeepLock, and write, delete and unlock pass
 * whatever is held. Missing words, bad numbers or unknown type names print the usage text instead
 * of ending the loop.
 */
using System;
using System.Collections.Generic;
using SOLLATRA.RepositoryServiceCommunicator;

namespace SOLLATRA.RepositoryServiceCommunicator.Example
{
    // Runs each job of RSCommunicator against a Repository Service: one command a line on standard input.
    internal static class Program
    {
        /// <summary>
        /// Printed for an unknown command and whenever a command's arguments are missing or can't
        /// be parsed.
        /// </summary>
        private const string Usage =
            "commands: state | read-user NAME FILE | read-user-lock NAME FILE | write-user NAME FILE |\n" +
            "  read-group NAME FILE | read-group-lock NAME FILE | write-group NAME FILE | delete-user NAME |\n" +
            "  delete-group NAME | unlock | list-groups TYPE | list-users TYPE [GROUP] | get-updater |\n" +
            "  set-updater PATH | redirect ADDRESS PORT";

        private static int Main(string[] args)
        {
            int port;
            // Exactly two arguments are needed and the second must parse as an int; "host 8080"
            // gives port 8080, while "host 80x" or a third argument prints the usage and exits
            // with code 2.
            if (args.Length != 2 || !int.TryParse(args[1], out port))
            {
                Console.Error.WriteLine("usage: dotnet run --project example/RSCommunicatorExample -- ADDRESS PORT");
                return 2;
            }

            RSCommunicator communicator = new RSCommunicator(args[0], port);
            // Lock shared by every command for the whole session; it is null until a read with
            // lock returns one, and it is passed by ref so Run can replace it.
            object lockObj = null;
            string line;
            // ReadLine returns null at end of input, which ends the loop, and Main then returns 0.
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries lets runs of spaces separate words, so a blank or all-space
                // line gives zero words and is skipped; tabs are not separators.
                string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                // Only argument errors are caught: IndexOutOfRangeException from a missing word,
                // FormatException from int.Parse, or ArgumentException from Enum.Parse; any other
                // exception ends the program.
                try
                {
                    Run(communicator, words, ref lockObj);
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is FormatException)
                {
                    Console.WriteLine(Usage);
                }
            }
            return 0;
        }

        /// <summary>
        /// Argument words are indexed directly, so a missing one throws IndexOutOfRangeException
        /// back to Main.
        /// </summary>
        private static void Run(RSCommunicator communicator, string[] words, ref object lockObj)
        {
            RSResult result;
            object newLock;
            switch (words[0])
            {
                case "state":
                    Console.WriteLine(communicator.CheckServiceState());
                    break;
                case "read-user":
                    Console.WriteLine(communicator.ReadUserProfile(words[1], words[2]));
                    break;
                case "read-user-lock":
                    // The returned lock is kept only when non-null, so a locking read that gets
                    // none does not drop a lock already held.
                    result = communicator.ReadUserProfileWithLock(words[1], words[2], out newLock);
                    KeepLock(result, newLock, ref lockObj);
                    break;
                case "write-user":
                    // Passes the lock currently held, which is null if no read with lock has
                    // returned one this session.
                    Console.WriteLine(communicator.WriteUserProfile(words[1], words[2], lockObj));
                    break;
                case "read-group":
                    Console.WriteLine(communicator.ReadGroupProfile(words[1], words[2]));
                    break;
                case "read-group-lock":
                    result = communicator.ReadGroupProfileWithLock(words[1], words[2], out newLock);
                    KeepLock(result, newLock, ref lockObj);
                    break;
                case "write-group":
                    Console.WriteLine(communicator.WriteGroupProfile(words[1], words[2], lockObj));
                    break;
                case "delete-user":
                    Console.WriteLine(communicator.DeleteUserProfile(words[1], lockObj));
                    break;
                case "delete-group":
                    Console.WriteLine(communicator.DeleteGroupProfile(words[1], lockObj));
                    break;
                case "unlock":
                    Console.WriteLine(communicator.UnlockProfile(lockObj));
                    break;
                case "list-groups":
                    List<GroupInformation> groups;
                    Console.WriteLine(communicator.ListGroupProfiles(ParseType(words[1]), out groups));
                    foreach (GroupInformation group in groups)
                    {
                        Console.WriteLine("  " + group.GroupName);
                    }
                    break;
                case "list-users":
                    List<UserInformation> users;
                    // Words after the type are rejoined with single spaces, so "list-users TYPE
                    // Sales Team" asks for group "Sales Team"; with no third word the group is
                    // null.
                    string groupName = (words.Length > 2) ? string.Join(" ", words, 2, words.Length - 2) : null;
                    Console.WriteLine(communicator.ListUserProfiles(ParseType(words[1]), groupName, out users));
                    foreach (UserInformation user in users)
                    {
                        Console.WriteLine("  {0} | {1} | {2} | {3} | {4} | {5} | {6} | {7} | {8} | {9} | {10} | {11} | {12}",
                            user.LoginID, user.FirstName, user.LastName, user.FullName, user.EmailAddress, user.PhoneNumber,
                            user.Department, user.NetworkEnvironment, user.GroupName, user.Notes, user.ModuleVersion,
                            user.PatchVersion, user.LastStartedDateTime);
                    }
                    break;
                case "get-updater":
                    string path;
                    result = communicator.GetUpdaterFullPath(out path);
                    // Prints the result and the path on one line, separated by a space.
                    Console.WriteLine("{0} {1}", result, path);
                    break;
                case "set-updater":
                    // All words after the command are rejoined with single spaces, so a path with
                    // spaces survives, though runs of spaces shrink to one; "set-updater" alone
                    // passes an empty string.
                    Console.WriteLine(communicator.SetUpdaterFullPath(string.Join(" ", words, 1, words.Length - 1)));
                    break;
                case "redirect":
                    // A non-numeric port throws FormatException and a missing one
                    // IndexOutOfRangeException, and Main reports either as usage.
                    Console.WriteLine(communicator.SetRedirect(words[1], int.Parse(words[2])));
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }

        // Keeps the lock object that a read with lock returned; a read that got none keeps the one held before.
        private static void KeepLock(RSResult result, object newLock, ref object lockObj)
        {
            if (newLock != null)
            {
                lockObj = newLock;
            }
            // "locked" only says whether this read returned a lock, not whether an earlier one is
            // still held.
            Console.WriteLine("{0} {1}", result, (newLock != null) ? "locked" : "no lock");
        }

        private static UserType ParseType(string word)
        {
            // The name is matched ignoring case; an unknown name throws ArgumentException, which
            // Main reports as usage.
            return (UserType)Enum.Parse(typeof(UserType), word, true);
        }
    }
}
