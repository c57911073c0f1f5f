/*
 * Data of one query. Queries is a list of condition groups, and each group is a list of property,
 * operation and value parts. It also holds distinct-by properties, paging values and a count flag.
 * Query<T> builds it, and its Or method starts a new group. The constructor creates both lists
 * empty and leaves Skip, Take and CountIndexResult null.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Model.Index
{
    public class IndexQuery
    {
        public List<List<QueryValuePart>> Queries { get; set; }

        public List<string> DistinctByProperty { get; set; }

        public int? Skip { get; set; }
        public int? Take { get; set; }

        public bool? CountIndexResult { get; set; }

        public IndexQuery()
        {
            Queries = new List<List<QueryValuePart>>();
            DistinctByProperty = new List<string>();
        }

    }

    public class QueryValuePart
    {
        public string IndexProperty { get; set; }
        public EvaluationOperation Operation { get; set; }
        public Object Value { get; set; }
    }
}
