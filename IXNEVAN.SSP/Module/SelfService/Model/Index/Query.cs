/*
 * Fluent builder over an IndexQuery. Each condition method appends one QueryValuePart to the last
 * group in query.Queries, creating a first group if there is none, and returns this so calls can
 * chain. Or appends an empty group for the next conditions to fill. For example, IsEqual("a",
 * 1).Or().IsEqual("b", 2) leaves two groups, [a Equal 1] and [b Equal 2]. Skip and Take overwrite
 * earlier values, DistinctBy appends, and Copy gives a separate builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Model.Index
{
    public class Query<T> where T : class
    {
        /// <summary>
        /// Public and mutable; the builder methods change this instance in place, so take a Copy
        /// before building variants from a shared query.
        /// </summary>
        public IndexQuery query = new IndexQuery();

        public Query() { }

        /// <summary>
        /// Rebuilds each group in order. Adding an empty list first makes
        /// GetQueryValuePartCollection return that list, so each part lands in its matching group
        /// and empty groups are kept. The QueryValuePart objects themselves are shared with the
        /// source and are not cloned.
        /// </summary>
        private Query(IndexQuery indexQuery)
        {
            this.query = new IndexQuery();
            this.query.Skip = indexQuery.Skip;
            this.query.Take = indexQuery.Take;
            // A fresh list, so calling DistinctBy on the copy leaves the source unchanged; a null
            // source list throws here.
            this.query.DistinctByProperty = new List<string>(indexQuery.DistinctByProperty);
            this.query.CountIndexResult = indexQuery.CountIndexResult;

            foreach (var queryValue in indexQuery.Queries)
            {
                this.query.Queries.Add(new List<QueryValuePart>());
                foreach (var queryItem in queryValue)
                {
                    this.GetQueryValuePartCollection().Add(queryItem);
                }
            }
        }

        public Query<T> Copy()
        {
            return new Query<T>(this.query);
        }

        /// <summary>
        /// Returns a new empty builder and leaves this one unchanged.
        /// </summary>
        public Query<T> Clean()
        {
            return new Query<T>();
        }

        public Query<T> IsEqual(string property, Object value)
        {
            this.GetQueryValuePartCollection().Add(new QueryValuePart
            {
                IndexProperty = property,
                Operation = EvaluationOperation.Equal,
                Value = value
            });
            return this;
        }


        public Query<T> IsNotEqual(string property, Object value)
        {
            this.GetQueryValuePartCollection().Add(new QueryValuePart
            {
                IndexProperty = property,
                Operation = EvaluationOperation.NotEqual,
                Value = value
            });
            return this;
        }

        public Query<T> Contains(string property, Object value)
        {
            this.GetQueryValuePartCollection().Add(new QueryValuePart
            {
                IndexProperty = property,
                Operation = EvaluationOperation.Contains,
                Value = value
            });
            return this;
        }

        public Query<T> NotContains(string property, Object value)
        {
            this.GetQueryValuePartCollection().Add(new QueryValuePart
            {
                IndexProperty = property,
                Operation = EvaluationOperation.NotContains,
                Value = value
            });
            return this;
        }

        public Query<T> IsLargerThan(string property, Object value)
        {
            this.GetQueryValuePartCollection().Add(new QueryValuePart
            {
                IndexProperty = property,
                Operation = EvaluationOperation.LargerThan,
                Value = value
            });
            return this;
        }

        public Query<T> IsLargerOrEqual(string property, Object value)
        {
            this.GetQueryValuePartCollection().Add(new QueryValuePart
            {
                IndexProperty = property,
                Operation = EvaluationOperation.LargerOrEqual,
                Value = value
            });
            return this;
        }

        public Query<T> IsSmallerThan(string property, Object value)
        {
            this.GetQueryValuePartCollection().Add(new QueryValuePart
            {
                IndexProperty = property,
                Operation = EvaluationOperation.SmallerThan,
                Value = value
            });
            return this;
        }

        public Query<T> IsSmallerOrEqual(string property, Object value)
        {
            this.GetQueryValuePartCollection().Add(new QueryValuePart
            {
                IndexProperty = property,
                Operation = EvaluationOperation.SmallerOrEqual,
                Value = value
            });
            return this;
        }

        /// <summary>
        /// Calling Or before any condition adds the group that the first condition then uses, so no
        /// extra empty group appears. Calling Or twice in a row after a condition leaves an empty
        /// group between the two filled ones.
        /// </summary>
        public Query<T> Or()
        {
            this.query.Queries.Add(new List<QueryValuePart>());
            return this;
        }

        /// <summary>
        /// Duplicates are kept, so adding the same property twice lists it twice.
        /// </summary>
        public Query<T> DistinctBy(string property)
        {
            this.query.DistinctByProperty.Add(property);
            return this;
        }

        public Query<T> Skip(int skip)
        {
            this.query.Skip = skip;
            return this;
        }

        public Query<T> Take(int take)
        {
            this.query.Take = take;
            return this;
        }

        /// <summary>
        /// Creates the first group on demand so conditions work on a fresh Query; every append goes
        /// to the last group.
        /// </summary>
        private List<QueryValuePart> GetQueryValuePartCollection()
        {
            if (!this.query.Queries.Any())
            {
                this.query.Queries.Add(new List<QueryValuePart>());
            }

            return this.query.Queries.Last();
        }
    }
}
