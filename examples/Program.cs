/*
 * Runs the logging library once: it writes five entries through MongoDbLogger, reads them back by
 * id, by date range and by page, deletes one, then asks MongoDbStatistic for counts. The order
 * matters, because ids exist only after Write and the counts are meant to be taken after the
 * delete.
 */
namespace Example
{
    using System;

    using Logger;
    using Logger.Core.Models;

    /// <summary>
    /// Writes a few log entries, reads them back and prints their statistics.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            var logger = new MongoDbLogger();
            var statistic = new MongoDbStatistic();
            var now = DateTime.Now;

            var entries = new[]
            {
                new Log { Date = now.AddDays(-2), Status = Status.Success, Ip = "127.0.0.1", UserName = "ana", Message = "Signed in" },
                new Log { Date = now.AddDays(-1), Status = Status.Warrning, Ip = "127.0.0.2", UserName = "ben", Message = "Slow answer" },
                new Log { Date = now.AddSeconds(-30), Status = Status.Success, Ip = "127.0.0.1", UserName = "ana", Message = "Opened a file", FilePath = "report.txt" },
                new Log { Date = now.AddSeconds(-20), Status = Status.Success, Ip = "127.0.0.1", UserName = "ana", Message = "Saved a file", FilePath = "report.txt" },
                new Log { Date = now, Status = Status.Error, Ip = "127.0.0.2", UserName = "ben", Message = "Access denied" }
            };

            foreach (var log in entries)
            {
                // Write sets each entry's Id, and the read and delete below use those ids.
                logger.Write(log);
            }

            Console.WriteLine("Read by id:");
            Print(logger.ReadLog(entries[0].Id));

            Console.WriteLine("The last three days, newest first:");
            // Both bounds are inclusive, so the entry dated exactly now is listed.
            logger.ReadLogs(now.AddDays(-3), now).ForEach(Print);

            long count;
            // count receives the number of all matches in the range, not just the entries on this
            // page.
            var page = logger.ReadLogs(now.AddDays(-3), now, 2, 2, out count);
            Console.WriteLine("Page 2 of {0} entries, 2 a page:", count);
            page.ForEach(Print);

            logger.DeleteLog(entries[1].Id);
            Console.WriteLine("Deleted {0}", entries[1].Id);

            // On a collection that was empty before the run, this prints 4, 3, 1 and 3. The
            // deleted warning was the entry one day old, so the last day holds the three newest
            // entries.
            Console.WriteLine("Entries: {0}, successes: {1}, errors: {2}, in the last day: {3}",
                              statistic.CountOperations(), statistic.CountOperations(Status.Success),
                              statistic.CountOperations(Status.Error), statistic.CountOperations(now.AddDays(-1), now));
            Console.WriteLine("Successes from 127.0.0.1 in the minute before the last success: {0}", statistic.CountQueryInSecond("127.0.0.1"));

            Console.WriteLine("Entries per day (UTC):");
            foreach (var day in statistic.GetAgregateCounts(now.AddDays(-3), now))
            {
                Console.WriteLine("  {0:yyyy-MM-dd}: {1}", day.Date, day.Count);
            }
        }

        private static void Print(Log log)
        {
            Console.WriteLine("  {0} {1:yyyy-MM-dd HH:mm:ss} {2,-8} {3} {4}: {5}", log.Id, log.Date, log.Status, log.Ip, log.UserName, log.Message);
        }
    }
}
