// In-memory stand-in for the MongoDB C# driver's legacy API and a MongoDB server.
namespace MongoDB.Driver
{
    using MongoDB.Bson;

    public interface IMongoQuery
    {
    }

    public interface IMongoSortBy
    {
    }

    /// <summary>
    /// A query as a BSON document, such as { Status : 3 }.
    /// </summary>
    public class QueryDocument : BsonDocument, IMongoQuery
    {
        public QueryDocument(string name, BsonValue value)
            : base(name, value)
        {
        }
    }

    internal class SortByDocument : BsonDocument, IMongoSortBy
    {
        public SortByDocument(string name, BsonValue value)
            : base(name, value)
        {
        }
    }
}

namespace MongoDB.Driver.Builders
{
    using System.Linq;

    using MongoDB.Bson;

    /// <summary>
    /// Builds query documents.
    /// </summary>
    public static class Query
    {
        public static IMongoQuery EQ(string name, BsonValue value)
        {
            return new QueryDocument(name, value);
        }

        public static IMongoQuery GTE(string name, BsonValue value)
        {
            return new QueryDocument(name, new BsonDocument("$gte", value));
        }

        public static IMongoQuery LTE(string name, BsonValue value)
        {
            return new QueryDocument(name, new BsonDocument("$lte", value));
        }

        public static IMongoQuery And(params IMongoQuery[] queries)
        {
            return new QueryDocument("$and", new BsonArray(queries.Cast<BsonDocument>()));
        }
    }

    public static class SortBy
    {
        /// <summary>
        /// Takes one key, whereas the driver's SortBy.Descending takes any number of keys and
        /// returns a SortByBuilder.
        /// </summary>
        public static IMongoSortBy Descending(string key)
        {
            return new SortByDocument(key, -1);
        }
    }
}
