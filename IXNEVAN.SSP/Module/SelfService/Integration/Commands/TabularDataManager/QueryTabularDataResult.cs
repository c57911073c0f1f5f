/*
 * Returns tabular query rows, each a dictionary from column name to value, with an OK or Error
 * status. The list is stored as given and may be empty.
 */
using System;
using System.Collections.Generic;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager
{  
    public class QueryTabularDataResult
    {
        public QueryTabularDataResult(List<Dictionary<string,object>> queryResult, StatusEnum status)
        {
            QueryResult = queryResult;
            Status = status;

        }
        
        public List<Dictionary<string, Object>> QueryResult { get; set; }
        public StatusEnum Status { get; set; }
        public enum StatusEnum
        {
            OK,
            Error
        };
    }
}
