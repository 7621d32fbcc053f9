/*
 * One day's logs with their number; Count equals the size of Logs.
 */
namespace Logger.Core.Models
{
    using System;
    using System.Collections.Generic;

    public class AgregateOperation
    {
        public DateTime Date { get; set; }

        public int Count { get; set; }

        public List<Log> Logs { get; set; }
    }
}
