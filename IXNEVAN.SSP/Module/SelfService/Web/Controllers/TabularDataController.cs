/*
 * Serves a tabular data collection over HTTP GET. LoadData waits for the tabular data manager
 * actor to answer a query for the named collection, then orders the returned rows by their "id"
 * value, highest first, using sortDict. An "id" may be a boxed int or text that parses as an int.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager;
using IXNEVAN.SSP.Model.Models;
using System.Web;

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
	public class TabularDataController : ApiController
	{
		/// <summary>
		/// A row with no "id" key counts as 0. An "id" that is null or unparsable stays null and
		/// sorts below every numbered row.
		/// </summary>
		int sortDict(Dictionary<string, object> a, Dictionary<string, object> b)
		{
			int? ia = 0;
			int? ib = 0;
			if (a != null && a.ContainsKey("id"))
			{ 
				ia = a["id"] as int?;
				if (!ia.HasValue)
				{
					int id;
					if (a["id"] != null && int.TryParse(a["id"].ToString(), out id))
					{
						ia = id;
					}
				}
			}
			if (b != null && b.ContainsKey("id"))
			{ 
				ib = b["id"] as int?;
				if (!ib.HasValue)
				{
					int id;
					if (b["id"] != null && int.TryParse(b["id"].ToString(), out id))
					{
						ib = id;
					}
				}
			}
			
			// Example: ids 5, "3" and "x" compare as 5, 3 and null, so "x" sorts lowest.
			if (ia.HasValue && ib.HasValue)
				return ia.Value.CompareTo(ib.Value);
			else if (ia.HasValue)
				return 1;
			else if (ib.HasValue)
				return -1;
			else return 0;
		}

		[HttpGet]
		public System.Web.Http.Results.JsonResult<object> LoadData(string collectionName)
		{
			var result = AkkaHelper.StaticAkkaHelper.AskSync<QueryTabularDataResult>(ActorSystemRefs.TabularDataManager,
							new QueryTabularDataCmd(collectionName, null));


			// Sort is ascending, so Reverse yields descending ids. Unparsable ids end up last.
			if (result.Status == QueryTabularDataResult.StatusEnum.OK)
			{
				((List<Dictionary<string, object>>)result.QueryResult).Sort((Dictionary<string , object> a ,Dictionary<string, object> b )=> sortDict(a,b));
				((List<Dictionary<string, object>>)result.QueryResult).Reverse();

				return Json((object)result.QueryResult);
			}
			// Any status other than OK returns the string "done".
			return Json((object)"done");
		}
		
	}
}
