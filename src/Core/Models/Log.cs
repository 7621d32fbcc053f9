/*
 * One stored log entry; Id is its _id, and the logger's read methods convert Date to local time.
 */
namespace Logger.Core.Models
{
    using MongoDB.Bson;
    using System;

    public class Log
    {
        public ObjectId Id { get; set; }
        public DateTime Date { get; set; }
        public Status Status { get; set; }
        public string UserName { get; set; }
        public string Ip { get; set; }
        public string Message { get; set; }
        public string FilePath { get; set; }
    }
}
