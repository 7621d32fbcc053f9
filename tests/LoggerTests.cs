/*
 * Tests MongoDbLogger and MongoDbStatistic by writing entries through the logger and checking what
 * it and the statistic read back. xUnit builds a new instance for each test, so every test gets
 * fresh objects and its constructor empties the current collection first. The Write helper stores
 * an entry and returns it with the Id the logger set. Ids materializes results as id lists, so
 * Assert.Equal can compare them as ordered sequences.
 */
namespace Logger.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using MongoDB.Bson;
    using Xunit;

    using Logger.Core.Models;

    /// <summary>
    /// The jobs of MongoDbLogger and MongoDbStatistic, on the configured collection, emptied before each test.
    /// </summary>
    public class LoggerTests
    {
        /// <summary>
        /// A fixed local time with no fraction of a second, so the value read back can equal it
        /// exactly.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Local);

        private readonly MongoDbLogger _logger = new MongoDbLogger();
        private readonly MongoDbStatistic _statistic = new MongoDbStatistic();

        public LoggerTests()
        {
            // This clears only the collection the logger is on now; tests that switch collection
            // handle the other collection themselves.
            _logger.Clear();
        }

        [Fact]
        public void WriteSetsIdAndReadLogReturnsEntryInLocalTime()
        {
            var log = Write(Start, Status.Warrning, "127.0.0.1");

            var read = _logger.ReadLog(log.Id);

            // Write sets the generated id on the caller's object.
            Assert.NotEqual(ObjectId.Empty, log.Id);
            // Read-back dates come back in local time, so they compare equal to Start.
            Assert.Equal(DateTimeKind.Local, read.Date.Kind);
            Assert.Equal(Start, read.Date);
            Assert.Equal(Status.Warrning, read.Status);
            Assert.Equal("127.0.0.1", read.Ip);
        }

        [Fact]
        public void ReadLogsByRangeIncludesBothBoundsNewestFirst()
        {
            // The entries one second outside each bound must be excluded. middle is written after
            // last, so the expected order comes from the date sort, not from insertion.
            Write(Start.AddSeconds(-1));
            var first = Write(Start);
            var last = Write(Start.AddHours(2));
            var middle = Write(Start.AddHours(1));
            Write(Start.AddHours(2).AddSeconds(1));

            Assert.Equal(new[] { last.Id, middle.Id, first.Id }, Ids(_logger.ReadLogs(Start, Start.AddHours(2))));
        }

        [Fact]
        public void ReadLogsByRangePagedCountsAllMatchesAndPagesNewestFirst()
        {
            var logs = Enumerable.Range(0, 5).Select(i => Write(Start.AddHours(i))).ToArray();
            // This entry falls outside the range, so count is 5, not 6. Newest first, the range
            // holds logs 4, 3, 2, 1, 0, and arguments 2 and 1 give the second and third of these.
            Write(Start.AddHours(5));

            long count;
            var page = _logger.ReadLogs(Start, Start.AddHours(4), 2, 1, out count);

            Assert.Equal(5, count);
            Assert.Equal(new[] { logs[3].Id, logs[2].Id }, Ids(page));
        }

        [Fact]
        public void ReadLogsByDateMatchesExactTimeOnly()
        {
            // first and second share one instant, while the third, one second later, must not
            // match. Both sides are sorted by id because the order of equal dates is not asserted.
            var now = DateTime.Now;
            var first = Write(now);
            var second = Write(now);
            Write(now.AddSeconds(1));

            long count;
            var page = _logger.ReadLogs(now, 1, 1, out count);

            Assert.Equal(new[] { first.Id, second.Id }.OrderBy(id => id), Ids(_logger.ReadLogs(now)).OrderBy(id => id));
            Assert.Equal(2, count);
            // With arguments 1 and 1 the page holds one of the two matches, while count still
            // reports both.
            Assert.Single(page);
        }

        [Fact]
        public void DeleteLogRemovesThatEntryOnly()
        {
            var deleted = Write(Start);
            var kept = Write(Start);

            _logger.DeleteLog(deleted.Id);

            // A range from Start to Start still matches entries dated exactly Start, because both
            // bounds are inclusive.
            Assert.Equal(new[] { kept.Id }, Ids(_logger.ReadLogs(Start, Start)));
            // An id that is no longer stored reads as null.
            Assert.Null(_logger.ReadLog(deleted.Id));
        }

        [Fact]
        public void SetCollectionWritesThereAndClearEmptiesOnlyTheCurrentOne()
        {
            var configured = Write(Start);

            // Writes, reads and Clear now use "other". SetCollection() with no argument returns to
            // the configured collection, where the last assert finds the first entry untouched by
            // Clear.
            _logger.SetCollection("other");
            var other = Write(Start);
            var inOther = _logger.ReadLogs(Start, Start);
            _logger.Clear();
            var afterClear = _logger.ReadLogs(Start, Start);
            _logger.SetCollection();

            Assert.Equal(new[] { other.Id }, Ids(inOther));
            Assert.Empty(afterClear);
            Assert.Equal(new[] { configured.Id }, Ids(_logger.ReadLogs(Start, Start)));
        }

        [Fact]
        public void CountOperationsAllByRangeByStatusAndByBoth()
        {
            Write(Start, Status.Success);
            Write(Start.AddHours(1), Status.Error);
            Write(Start.AddHours(2), Status.Error);
            Write(Start.AddHours(3), Status.Success);

            Assert.Equal(4, _statistic.CountOperations());
            // Worked example: 11:00 to 12:00 holds the two errors. Success from 10:00 to 12:00
            // matches only the 10:00 entry, because the success at 13:00 is out of range.
            Assert.Equal(2, _statistic.CountOperations(Start.AddHours(1), Start.AddHours(2)));
            Assert.Equal(2, _statistic.CountOperations(Status.Error));
            Assert.Equal(1, _statistic.CountOperations(Status.Success, Start, Start.AddHours(2)));
        }

        [Fact]
        public void CountQueryInSecondCountsIpSuccessesInTheMinuteBeforeTheNewestSuccess()
        {
            // With no Success at all, the result is 0 rather than an exception.
            Assert.Equal(0, _statistic.CountQueryInSecond("x"));

            // The newest Success, of any address, is at 10:00:05.700: the window is 09:59:05 to 10:00:05.700.
            Write(Start.AddSeconds(5.7), Status.Success, "y");
            // Traced against the window: this entry, exactly at its start, counts. The one 0.1 s
            // earlier does not, nor do the Error entry or y's success. The two at +5 and +5.5 s
            // count, giving 3.
            Write(Start.AddSeconds(-55), Status.Success, "x");
            Write(Start.AddSeconds(-55.1), Status.Success, "x");
            Write(Start.AddSeconds(-30), Status.Error, "x");
            Write(Start.AddSeconds(-30), Status.Success, "y");
            Write(Start.AddSeconds(5), Status.Success, "x");
            Write(Start.AddSeconds(5.5), Status.Success, "x");

            Assert.Equal(3, _statistic.CountQueryInSecond("x"));
        }

        [Fact]
        public void GetAgregateOperationsAndCountsGroupEntriesPerDay()
        {
            // Days are taken in UTC, so the 23:00 entry stays on the first day whatever the local
            // zone. The end bound, one second before day 3, excludes the last entry.
            var day = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc);
            var morning = Write(day.AddHours(1));
            var evening = Write(day.AddHours(23));
            var next = Write(day.AddDays(1).AddHours(12));
            Write(day.AddDays(2));

            var operations = _statistic.GetAgregateOperations(day, day.AddDays(2).AddSeconds(-1));
            var counts = _statistic.GetAgregateCounts(day, day.AddDays(2).AddSeconds(-1));

            // Groups come in ascending date order, and each group lists its entries oldest first.
            Assert.Equal(new[] { day.Date, day.AddDays(1).Date }, operations.Select(o => o.Date));
            Assert.Equal(new[] { 2, 1 }, operations.Select(o => o.Count));
            Assert.Equal(new[] { morning.Id, evening.Id }, Ids(operations[0].Logs));
            Assert.Equal(new[] { next.Id }, Ids(operations[1].Logs));
            Assert.Equal(new[] { day.Date, day.AddDays(1).Date }, counts.Select(c => c.Date));
            Assert.Equal(new[] { 2, 1 }, counts.Select(c => c.Count));
        }

        [Fact]
        public void StatisticSetCollectionCountsTheNamedCollection()
        {
            // This entry goes to the configured collection. A count of 2 shows that the statistic
            // reads only "statistic", and the Clear above removed entries left there by earlier
            // runs.
            Write(Start);
            _logger.SetCollection("statistic");
            _logger.Clear();
            Write(Start);
            Write(Start);

            _statistic.SetCollection("statistic");

            Assert.Equal(2, _statistic.CountOperations());
        }

        private Log Write(DateTime date, Status status = Status.Normal, string ip = "127.0.0.1")
        {
            var log = new Log { Date = date, Status = status, Ip = ip, UserName = "user", Message = "message" };
            _logger.Write(log);
            return log;
        }

        private static IEnumerable<ObjectId> Ids(IEnumerable<Log> logs)
        {
            // ToList materializes the ids once, so the Select is not re-run during comparison.
            return logs.Select(l => l.Id).ToList();
        }
    }
}
