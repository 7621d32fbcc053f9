/*
 * Number of logs on one day; Date is that day at midnight.
 */
namespace Logger.Core.Models
{
    using System;

    public class AgregateCount
    {
        public DateTime Date { get; set; }

        public int Count { get; set; }
    }
}
