/*
 * Severity of a log entry; CountQueryInSecond counts only Success entries.
 */
namespace Logger.Core.Models
{
    public enum Status : byte
    {
        Success = 0,
        Normal = 1,
        Warrning = 2,
        Error = 3
    }
}
