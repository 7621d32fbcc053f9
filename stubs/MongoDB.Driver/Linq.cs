// In-memory stand-in for the MongoDB C# driver's legacy API and a MongoDB server.
namespace MongoDB.Driver.Linq
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    using MongoDB.Bson;
    using MongoDB.Bson.Serialization;

    public static class LinqExtensionMethods
    {
        /// <summary>
        /// Runs LINQ on the collection's documents, deserialized, as LINQ to Objects.
        /// </summary>
        public static IQueryable<T> AsQueryable<T>(this MongoCollection collection)
        {
            var documents = collection.Documents.Select(d => BsonSerializer.Deserialize<T>(d)).ToList().AsQueryable();

            return new ServerQuery<T>(documents.Provider, documents.Expression);
        }
    }

    /// <summary>
    /// Before a query runs, each captured DateTime that it compares with is put in the form a server
    /// compares: converted to UTC and cut to whole milliseconds, as BsonDateTime stores it.
    /// </summary>
    internal class ServerQuery<T> : System.Linq.Expressions.ExpressionVisitor, IOrderedQueryable<T>, IQueryProvider
    {
        private readonly IQueryProvider _objects;

        public ServerQuery(IQueryProvider objects, Expression expression)
        {
            _objects = objects;
            Expression = expression;
        }

        public Type ElementType => typeof(T);

        public Expression Expression { get; }

        public IQueryProvider Provider => this;

        public IQueryable CreateQuery(Expression expression)
        {
            throw new NotSupportedException();
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new ServerQuery<TElement>(_objects, expression);
        }

        public object Execute(Expression expression)
        {
            return _objects.Execute(Visit(expression));
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return _objects.Execute<TResult>(Visit(expression));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _objects.CreateQuery<T>(Visit(Expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Type == typeof(DateTime) && node.Expression is ConstantExpression closure && node.Member is FieldInfo field)
            {
                return Expression.Constant(new BsonDateTime((DateTime)field.GetValue(closure.Value)).ToUniversalTime());
            }

            return base.VisitMember(node);
        }
    }
}
