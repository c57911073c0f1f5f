/*
 * An empty Web API controller class that declares no actions.
 */
using IXNEVAN.SSP.Model.Models;
using System.Net.Http;
using System.Web.Http;

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
	public class SharePointController :ApiController
	{
	}
}
