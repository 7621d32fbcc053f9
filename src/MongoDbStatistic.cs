namespace Logger
{
    using Contracts;
    using Core.Base;
    using Core.Models;
    using MongoDB.Driver;
    using MongoDB.Driver.Builders;
    using MongoDB.Driver.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Read-only statistics over the log collection named in LoggerConfig. Range bounds are passed
    /// to the query unchanged, with no local-to-UTC conversion.
    /// </summary>
    public class MongoDbStatistic : LoggerBase, IStatistics
    {
        private readonly MongoDatabase _database;
        private MongoCollection _logCollection;

        public MongoDbStatistic()
        {
            var parameters = GetParameters();

            var client = new MongoClient(parameters["connectionString"]);
            var server = client.GetServer();

            _database = server.GetDatabase(parameters["database"]);
            _logCollection = _database.GetCollection<Log>(parameters["collection"]);
        }

        /// <summary>
        /// Count all operation.
        /// </summary>
        /// <returns>Number all operations.</returns>
        public long CountOperations()
        {
            return _logCollection.Count();
        }

        /// <summary>
        /// Count all operation.
        /// </summary>
        /// <param name="from">Start data range for operation.</param>
        /// <param name="to">End data range for operation.</param>
        /// <returns>Number all operations.</returns>
        public long CountOperations(DateTime from, DateTime to)
        {
            // Both bounds are inclusive.
            return _logCollection.AsQueryable<Log>().Where(l => l.Date >= from && l.Date <= to).LongCount();
        }

        /// <summary>
        /// Count all operation.
        /// </summary>
        /// <param name="status">Status operation.</param>
        /// <returns>Number all operations.</returns>
        public long CountOperations(Status status)
        {
            // Matches the enum value as stored, for example Status.Error matches stored value 3.
            QueryDocument query = new QueryDocument("Status", status);
            return _logCollection.Count(query);
        }

        /// <summary>
        /// Count all operation.
        /// </summary>
        /// <param name="status">Status operation.</param>
        /// <param name="from">Start data range for operation.</param>
        /// <param name="to">End data range for operation.</param>
        /// <returns>Number all operations.</returns>
        public long CountOperations(Status status, DateTime from, DateTime to)
        {
            // Both bounds are inclusive, the same as the status-free overload.
            var query = Query.And(new[] { Query.EQ("Status", status),
                                          Query.GTE("Date", from),
                                          Query.LTE("Date", to) 
            });

            return _logCollection.Count(query);
        }

        /// <summary>
        /// Kolicina soova v sekunda ot edin ip.
        /// </summary>
        public long CountQueryInSecond(string ip)
        {
            // Finds the newest Success entry of any address, not only the one given in ip.
            var query = _logCollection.FindAs<Log>(Query.And(new[] { Query.EQ("Status", Status.Success) }))
                                      .SetSortOrder(SortBy.Descending("Date"))
                                      .SetLimit(1);

            Log last_success_operation = query.FirstOrDefault();

            if (last_success_operation == null)
            {
                return 0;
            }

            // Truncates the newest Success time to whole seconds and steps back one minute for the
            // lower bound; the upper bound is that entry's own time. For example, 12:00:05.700 gives
            // 11:59:05 to 12:00:05.700.
            DateTime min = new DateTime(last_success_operation.Date.Year, last_success_operation.Date.Month,
                                        last_success_operation.Date.Day, last_success_operation.Date.Hour,
                                        last_success_operation.Date.Minute, last_success_operation.Date.Second,
                                        last_success_operation.Date.Kind).AddMinutes(-1);

            DateTime max = last_success_operation.Date;

            var queryDoc = Query.And(new[] { Query.EQ("Ip", ip),
                                             Query.EQ("Status", Status.Success),
                                             Query.GTE("Date", min),
                                             Query.LTE("Date", max)
            });

            return _logCollection.Count(queryDoc);
        }

        /// <summary>
        /// Set collection.
        /// </summary>
        /// <param name="collectionName">Name collection.</param>
        public void SetCollection(string collectionName)
        {
            // Later calls use this collection until it is changed again.
            _logCollection = _database.GetCollection<Log>(collectionName);
        }

        /// <summary>
        /// Get counts operations groupbu day.
        /// </summary>
        /// <param name="from">Start date in range.</param>
        /// <param name="to">End date in range..</param>
        /// <returns>List operations group by days.</returns>
        public List<AgregateOperation> GetAgregateOperations(DateTime from, DateTime to)
        {
            List<AgregateOperation> agregateData = new List<AgregateOperation>();

            // Loads every matching entry into memory, then groups them client-side.
            var logs = _logCollection.AsQueryable<Log>().Where(d => d.Date >= from && d.Date <= to).ToArray();

            var counts = logs
              // group the items by the year-month-day part of the date
              .GroupBy(g => new { g.Date.Year, g.Date.Month, g.Date.Day })
              // generate a projection from each of the groups into an anonymous class
              // with the day key and the records of that day
              .Select(g => new { g.Key, Result = g.ToList() });

            foreach (var item in counts)
            {
                agregateData.Add(new AgregateOperation()
                {
                    Count = item.Result.Count,
                    Date = new DateTime(item.Key.Year, item.Key.Month, item.Key.Day),
                    Logs = item.Result
                });
            }

            return agregateData;
        }

        /// <summary>
        /// Get counts operations groupbu day.
        /// </summary>
        /// <param name="from">Start date in range.</param>
        /// <param name="to">End date in range..</param>
        /// <returns>List operations group by days.</returns>
        public List<AgregateCount> GetAgregateCounts(DateTime from, DateTime to)
        {
            List<AgregateCount> agregateData = new List<AgregateCount>();

            // Loads every matching entry into memory although only counts are returned.
            var logs = _logCollection.AsQueryable<Log>().Where(d => d.Date >= from && d.Date <= to).ToArray();

            var counts = logs
              // group the items by the year-month-day part of the date
              .GroupBy(g => new { g.Date.Year, g.Date.Month, g.Date.Day })
              // generate a projection from each of the groups into an anonymous class
              // with the day key and the record count
              .Select(g => new { g.Key, Result = g.Count() });

            foreach (var item in counts)
            {
                agregateData.Add(new AgregateCount() { Count = item.Result, Date = new DateTime(item.Key.Year, item.Key.Month, item.Key.Day) });
            }

            return agregateData;
        }
    }
}
