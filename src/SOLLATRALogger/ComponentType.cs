/*
 * Component names; LogManager turns each name into a log file name.
 */
namespace SOLLATRA.SOLLATRALogger
{
    internal enum ComponentType
    {
        RepoClient
    }
}
