namespace Logger
{
    #region Using statement

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using MongoDB.Bson;
    using MongoDB.Driver;
    using MongoDB.Driver.Linq;

    using Contracts;
    using Core.Base;
    using Core.Models;
    using MongoDB.Driver.Builders;

    #endregion

    /// <summary>
    /// Reads and writes log entries. Callers pass local times; these are converted to UTC for
    /// queries and converted back to local time on the returned entries.
    /// </summary>
    public class MongoDbLogger : LoggerBase, ILogger
    {
        private readonly MongoDatabase _database;
        private MongoCollection _logCollection;

        public MongoDbLogger()
        {
            var parameters = GetParameters();

            var client = new MongoClient(parameters["connectionString"]);
            var server = client.GetServer();

            _database = server.GetDatabase(parameters["database"]);
            _logCollection = _database.GetCollection<Log>(parameters["collection"]);
        }

        /// <summary>
        /// Read log by ObjectId.
        /// </summary>
        /// <param name="id">Id of a log</param>
        public Log ReadLog(ObjectId id)
        {
            // Returns null when no entry has this id.
            var log = _logCollection.FindOneByIdAs<Log>(id);

            if (log != null)
            {
                log.Date = log.Date.ToLocalTime();
            }

            return log;
        }

        /// <summary>
        /// Read logs by date.
        /// </summary>
        /// <param name="start">Start date.</param>
        /// <param name="end">End date.</param>
        /// <returns>Logs by date criteria.</returns>
        public List<Log> ReadLogs(DateTime start, DateTime end)
        {
            start = start.ToUniversalTime();
            end = end.ToUniversalTime();

            // Sorted newest first. Both bounds are inclusive.
            var logs = _logCollection.AsQueryable<Log>().OrderByDescending(l => l.Date).Where(l => l.Date >= start && l.Date <= end);

            List<Log> response = new List<Log>();

            foreach (var log in logs)
            {
                log.Date = log.Date.ToLocalTime();
                response.Add(log);
            }

            return response;
        }

        /// <summary>
        /// Read logs by date.
        /// </summary>
        /// <param name="start">Date start.</param>
        /// <param name="end">Date end.</param>
        /// <param name="take">Take</param>
        /// <param name="skip">Skip</param>
        /// <returns>Logs by date criteria.</returns>
        public List<Log> ReadLogs(DateTime start, DateTime end, int take, int skip, out long count)
        {
            start = start.ToUniversalTime();
            end = end.ToUniversalTime();

            // count is the total number of matches before paging, so callers can compute the page
            // count. For example, 45 matches with take 20 gives 3 pages.
            count = _logCollection.AsQueryable<Log>().Count(l => l.Date >= start && l.Date <= end);

            // The filter and sort must come before Skip and Take, so that pages are taken from the
            // sorted matches.
            var logs = _logCollection.AsQueryable<Log>().Where(l => l.Date >= start && l.Date <= end).OrderByDescending(l => l.Date).Skip(skip).Take(take);

            List<Log> response = new List<Log>();

            foreach (var log in logs)
            {
                log.Date = log.Date.ToLocalTime();
                response.Add(log);
            }

            return response;
        }

        /// <summary>
        /// Read logs by date.
        /// </summary>
        /// <param name="date">Date.</param>
        /// <returns>Logs by date criteria.</returns>
        public List<Log> ReadLogs(DateTime date)
        {
            date = date.ToUniversalTime();

            // Matches only entries whose time equals date exactly, not all entries on that
            // calendar day.
            var logs = _logCollection.AsQueryable<Log>().OrderByDescending(l => l.Date).Where(l => l.Date == date);

            List<Log> response = new List<Log>();

            foreach (var log in logs)
            {
                log.Date = log.Date.ToLocalTime();
                response.Add(log);
            }

            return response;
        }

        /// <summary>
        /// Read logs by date.
        /// </summary>
        /// <param name="date">date.</param>
        /// <param name="take">Take</param>
        /// <param name="skip">Skip</param>
        /// <returns>Logs by date criteria.</returns>
        public List<Log> ReadLogs(DateTime date, int take, int skip, out long count)
        {
            date = date.ToUniversalTime();

            // Total number of exact-time matches before paging.
            count = _logCollection.AsQueryable<Log>().Count(l => l.Date == date);

            var logs = _logCollection.AsQueryable<Log>().Where(l => l.Date == date).OrderByDescending(l => l.Date).Skip(skip).Take(take);

            List<Log> response = new List<Log>();

            foreach (var log in logs)
            {
                log.Date = log.Date.ToLocalTime();
                response.Add(log);
            }

            return response;
        }

        /// <summary>
        /// Write log in db.
        /// </summary>
        /// <param name="log">Log data.</param>
        public void Write(Log log)
        {
            // Stores Date as given. The driver stores DateTime values as UTC.
            _logCollection.Insert(log);
        }

        /// <summary>
        /// Delete log by id.
        /// </summary>
        /// <param name="id">Id of a log.</param>
        public void DeleteLog(ObjectId id)
        {
            _logCollection.Remove(Query.EQ("_id", id));
        }

        /// <summary>
        /// Set collection.
        /// </summary>
        /// <param name="collectionName">Name collection.</param>
        public void SetCollection(string collectionName)
        {
            this._logCollection = _database.GetCollection<Log>(collectionName);
        }

        /// <summary>
        /// Restores the collection named in LoggerConfig. This re-reads and re-validates the
        /// configuration.
        /// </summary>
        public void SetCollection()
        {
            var parameters = GetParameters();

            this._logCollection = _database.GetCollection<Log>(parameters["collection"]);
        }

        /// <summary>
        /// For test.
        /// </summary>
        public void Clear()
        {
            // Deletes every entry in the current collection. After SetCollection this may not be
            // the configured collection.
            _logCollection.RemoveAll();
        }
    }
}
