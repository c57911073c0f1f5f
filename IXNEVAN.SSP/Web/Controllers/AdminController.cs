using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Data.Interfaces;
using IXNEVAN.SSP.Common.Logging;
using Newtonsoft.Json.Linq;
using IXNEVAN.SSP.Data.Context;

namespace IXNEVAN.SSP.Web.Controllers
{
    /// <summary>
    /// Every action here requires the Admin role.
    /// </summary>
    [AuthorizeAttribute(Roles = "Admin")]
    public class AdminController : ApiController
    {
        private readonly IDbContext _dbContext;

        public AdminController(IDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// View logs
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage Log()
        {
            var log = FileHelper.ReadFromFileWithPattern(LogHelper.FileName, "");

            log.Reverse();

            return Request.CreateResponse(HttpStatusCode.OK, log);
        }

        /// <summary>
        /// Clear logs
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage ClearLog()
        {
            // A false result from the delete is returned as 500.
            var response = FileHelper.DeleteFile(LogHelper.FileName);

            return Request.CreateResponse(response ? HttpStatusCode.OK : HttpStatusCode.InternalServerError);
        }

        [HttpGet]
        public HttpResponseMessage Version()
        {
            dynamic apiVersion = new JObject();
            apiVersion.version = GetType().Assembly.GetName().Version.ToString();

            // spa is always sent as an empty object.
            dynamic spaVersion = new JObject();

            dynamic dbVersion = new JObject();
            // Entity Framework migration ids begin with a timestamp, so descending order gives the
            // latest applied migration. The value is null when the table is empty.
            dbVersion.version = _dbContext.SqlQuery<string>("SELECT TOP 1 MigrationId FROM [__MigrationHistory] ORDER BY MigrationId DESC").FirstOrDefault();

            dynamic versionResponse = new JObject();
            versionResponse.api = apiVersion;
            versionResponse.spa = spaVersion;
            versionResponse.db = dbVersion;

            // The cast is needed because with a dynamic argument the call binds at runtime, and
            // the CreateResponse extension method is not found then.
            return Request.CreateResponse(HttpStatusCode.OK, (object)versionResponse);
        }
    }
}
