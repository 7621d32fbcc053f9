namespace Logger.Contracts
{
    using System;
    using System.Collections.Generic;

    using MongoDB.Bson;
    using Logger.Core.Models;

    /// <summary>
    /// Storage operations on log entries. Date arguments are local times; the returned entries
    /// carry local times.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Returns the entry with this id, with its Date converted to local time.
        /// </summary>
        Log ReadLog(ObjectId id);

        /// <summary>
        /// Read logs by date wihtout pagging.
        /// </summary>
        /// <param name="start">Date start.</param>
        /// <param name="end">Date end.</param>
        /// <returns>Logs by date criteria.</returns>
        List<Log> ReadLogs(DateTime start, DateTime end);

        /// <summary>
        /// Read logs by date wiht pagging.
        /// </summary>
        /// <param name="start">Date start.</param>
        /// <param name="end">Date end.</param>
        /// <param name="take">Take</param>
        /// <param name="skip">Skip</param>
        /// <returns>Logs by date criteria.</returns>
        List<Log> ReadLogs(DateTime start, DateTime end, int take, int skip, out long count);

        /// <summary>
        /// Read logs by date wihtout pagging.
        /// </summary>
        /// <param name="date">Date.</param>
        /// <returns>Logs by date criteria.</returns>
        List<Log> ReadLogs(DateTime date);

        /// <summary>
        /// Read logs by date wiht pagging.
        /// </summary>
        /// <param name="date">Date.</param>
        /// <param name="take">Take</param>
        /// <param name="skip">Skip</param>
        /// <returns>Logs by date criteria.</returns>
        List<Log> ReadLogs(DateTime date, int take, int skip, out long count);

        /// <summary>
        /// Write log in db.
        /// </summary>
        /// <param name="log">Log data.</param>
        void Write(Log log);

        /// <summary>
        /// Delete log by id.
        /// </summary>
        /// <param name="id">Id of a log.</param>
        void DeleteLog(ObjectId id);

        /// <summary>
        /// Set collection.
        /// </summary>
        /// <param name="collectionName">Name collection.</param>
        void SetCollection(string collectionName);

        /// <summary>
        /// Switches back to the collection named in the configuration.
        /// </summary>
        void SetCollection();

        /// <summary>
        /// Removes every entry from the current collection.
        /// </summary>
        void Clear();
    }
}
