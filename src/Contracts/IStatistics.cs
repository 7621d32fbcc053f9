namespace Logger.Contracts
{
    using System;

    using Core.Models;
    using System.Collections.Generic;

    /// <summary>
    /// Counts and per-day summaries over the log collection. Range bounds are inclusive and are not
    /// converted to UTC.
    /// </summary>
    public interface IStatistics
    {
        /// <summary>
        /// Count all operation.
        /// </summary>
        /// <returns>Number all operations.</returns>
        long CountOperations();


        /// <summary>
        /// Count all operation.
        /// </summary>
        /// <param name="from">Start data range for operation.</param>
        /// <param name="to">End data range for operation.</param>
        /// <returns>Number all operations.</returns>
        long CountOperations(DateTime from, DateTime to);

        /// <summary>
        /// Count all operation.
        /// </summary>
        /// <param name="status">Status operation.</param>
        /// <returns>Number all operations.</returns>
        long CountOperations(Status status);

        /// <summary>
        /// Count all operation.
        /// </summary>
        /// <param name="status">Status operation.</param>
        /// <param name="from">Start data range for operation.</param>
        /// <param name="to">End data range for operation.</param>
        /// <returns>Number all operations.</returns>
        long CountOperations(Status status, DateTime from, DateTime to);

        /// <summary>
        /// Kolicina soova v sekunda ot edin ip.
        /// </summary>
        long CountQueryInSecond(string ip);

        /// <summary>
        /// Set collection.
        /// </summary>
        /// <param name="collectionName">Name collection.</param>
        void SetCollection(string collectionName);
        
        /// <summary>
        /// Get counts operations groupbu day.
        /// </summary>
        /// <param name="from">Start date in range.</param>
        /// <param name="to">End date in range..</param>
        /// <returns>List operations group by days.</returns>
        List<AgregateOperation> GetAgregateOperations(DateTime from, DateTime to);

        /// <summary>
        /// Get counts operations groupbu day.
        /// </summary>
        /// <param name="from">Start date in range.</param>
        /// <param name="to">End date in range..</param>
        /// <returns>List operations group by days.</returns>
        List<AgregateCount> GetAgregateCounts(DateTime from, DateTime to);
    }
}
