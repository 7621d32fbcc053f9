// In-memory stand-in for the MongoDB C# driver's legacy API and a MongoDB server.
namespace MongoDB.Driver
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using MongoDB.Bson;
    using MongoDB.Bson.Serialization;

    /// <summary>
    /// A collection of stored BSON documents. Queries run on the stored values, as on a server.
    /// </summary>
    public class MongoCollection
    {
        internal readonly List<BsonDocument> Documents;

        internal MongoCollection(List<BsonDocument> documents)
        {
            Documents = documents;
        }

        /// <summary>
        /// Stores the document as MongoDB.Bson serializes it. An empty id is first replaced by a new
        /// one, which is set on the caller's object.
        /// </summary>
        public void Insert<TNominalType>(TNominalType document)
        {
            if (BsonSerializer.LookupSerializer<TNominalType>() is IBsonIdProvider idProvider
                && idProvider.GetDocumentId(document, out var id, out _, out var idGenerator)
                && idGenerator != null && idGenerator.IsEmpty(id))
            {
                idProvider.SetDocumentId(document, idGenerator.GenerateId(this, document));
            }

            Documents.Add(document.ToBsonDocument());
        }

        public TDocument FindOneByIdAs<TDocument>(BsonValue id)
        {
            var document = Documents.FirstOrDefault(d => d["_id"].Equals(id));

            return document == null ? default(TDocument) : BsonSerializer.Deserialize<TDocument>(document);
        }

        public MongoCursor<TDocument> FindAs<TDocument>(IMongoQuery query)
        {
            return new MongoCursor<TDocument>(Documents.Where(d => Matches(d, (BsonDocument)query)));
        }

        public long Count()
        {
            return Documents.Count;
        }

        public long Count(IMongoQuery query)
        {
            return Documents.Count(d => Matches(d, (BsonDocument)query));
        }

        public void Remove(IMongoQuery query)
        {
            Documents.RemoveAll(d => Matches(d, (BsonDocument)query));
        }

        public void RemoveAll()
        {
            Documents.Clear();
        }

        /// <summary>
        /// Every element of the query must hold: "$and" holds when all its queries do; a field
        /// holds when its value equals the given one, or meets each of "$gte" and "$lte".
        /// </summary>
        private static bool Matches(BsonDocument document, BsonDocument query)
        {
            return query.All(element => element.Name == "$and"
                ? element.Value.AsBsonArray.All(q => Matches(document, q.AsBsonDocument))
                : Holds(document.GetValue(element.Name, BsonNull.Value), element.Value));
        }

        private static bool Holds(BsonValue value, BsonValue condition)
        {
            if (!(condition is BsonDocument operators))
            {
                return value.Equals(condition);
            }

            return operators.All(o => o.Name == "$gte" ? value.CompareTo(o.Value) >= 0 : value.CompareTo(o.Value) <= 0);
        }
    }

    public class MongoCollection<TDefaultDocument> : MongoCollection
    {
        internal MongoCollection(List<BsonDocument> documents)
            : base(documents)
        {
        }
    }

    /// <summary>
    /// The documents a query found, sorted and limited when enumerated.
    /// </summary>
    public class MongoCursor<TDocument> : IEnumerable<TDocument>
    {
        private readonly IEnumerable<BsonDocument> _documents;
        private BsonDocument _sortBy;
        private int _limit = int.MaxValue;

        internal MongoCursor(IEnumerable<BsonDocument> documents)
        {
            _documents = documents;
        }

        public MongoCursor<TDocument> SetSortOrder(IMongoSortBy sortBy)
        {
            _sortBy = (BsonDocument)sortBy;
            return this;
        }

        public MongoCursor<TDocument> SetLimit(int limit)
        {
            _limit = limit;
            return this;
        }

        public IEnumerator<TDocument> GetEnumerator()
        {
            var documents = _documents;

            // SortBy.Descending is the only sort order built: one key, descending.
            if (_sortBy != null)
            {
                documents = documents.OrderByDescending(d => d.GetValue(_sortBy.GetElement(0).Name, BsonNull.Value));
            }

            return documents.Take(_limit).Select(d => BsonSerializer.Deserialize<TDocument>(d)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
