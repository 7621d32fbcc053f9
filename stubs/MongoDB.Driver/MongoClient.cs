// In-memory stand-in for the MongoDB C# driver's legacy API and a MongoDB server.
namespace MongoDB.Driver
{
    using System;
    using System.Collections.Generic;

    using MongoDB.Bson;

    /// <summary>
    /// Opens the in-memory server of a connection string.
    /// </summary>
    public class MongoClient
    {
        private readonly string _connectionString;

        public MongoClient(string connectionString)
        {
            _connectionString = connectionString;
        }

        public MongoServer GetServer()
        {
            return new MongoServer(_connectionString);
        }
    }

    public class MongoServer
    {
        private readonly string _connectionString;

        internal MongoServer(string connectionString)
        {
            _connectionString = connectionString;
        }

        public MongoDatabase GetDatabase(string databaseName)
        {
            return new MongoDatabase(_connectionString, databaseName);
        }
    }

    /// <summary>
    /// Keeps the documents of each collection in memory for the life of the process, one store per
    /// connection string, database and collection name.
    /// </summary>
    public class MongoDatabase
    {
        private static readonly Dictionary<Tuple<string, string, string>, List<BsonDocument>> Stores =
            new Dictionary<Tuple<string, string, string>, List<BsonDocument>>();

        private readonly string _connectionString;
        private readonly string _name;

        internal MongoDatabase(string connectionString, string name)
        {
            _connectionString = connectionString;
            _name = name;
        }

        public MongoCollection<TDefaultDocument> GetCollection<TDefaultDocument>(string collectionName)
        {
            var key = Tuple.Create(_connectionString, _name, collectionName);

            if (!Stores.TryGetValue(key, out var documents))
            {
                documents = new List<BsonDocument>();
                Stores.Add(key, documents);
            }

            return new MongoCollection<TDefaultDocument>(documents);
        }
    }
}
