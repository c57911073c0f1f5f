/*
 * Serves user-profile, group and search data to a web client, along with a set of maintenance
 * endpoints that message the ticket, task, permission, workflow, file, log and tabular-data
 * actors. GetUser gets a profile JSON string from a configured HTTP endpoint, or from embedded
 * samples when no URL is set. It runs the string through a fixed chain of text rewrites, appends a
 * "groups" property and deserializes the result for output. The group list comes from
 * GetGroupsForUser, which merges configured directory groups, debug groups, the static Group
 * tables and the id itself, and on every call sends that list to the user manager actor. Endpoints
 * that use Tell return "done" once the message is sent, not when the actor has acted on it; only
 * AskSync and Futures.Ask with Wait read a reply.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Http.Results;
using Akka.Actor;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AkkaHelper;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.AzureSearchManager;
using System.Web;

using IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.UserManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Services.MsgInOut;
using IXNEVAN.SSP.Module.SelfService.Services.Workflow;
using IXNEVAN.SSP.Module.SelfService.Services.Mail;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager;
using System.IO;
using IXNEVAN.SSP.Model.Requests;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Data.Interfaces;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Common.Logging;
using Logger = IXNEVAN.SSP.Common.Logging.Logger;
using IXNEVAN.SSP.Module.SelfService.Services.Import;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager;

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
	/// <summary>
	/// Settings are read once per controller instance in the constructor, and every directory
	/// lookup below passes the domain field.
	/// </summary>
	public class UserDetailsController : ApiController
	{
		private readonly ITaskService _taskService;
		private readonly ITicketService _ticketService;
        
		/// <summary>
		/// The initial value is always overwritten by the Domain app setting, which is null when
		/// that setting is absent.
		/// </summary>
		private string domain="IXNEVAN";
		/// <summary>
		/// Holds the directory groups tested for each user in GetGroupsForUser; it must be non-null
		/// by the time that method loops over it.
		/// </summary>
		private string[] adgroups = null;
		/// <summary>
		/// Extra groups added only for the single user named by adgroupsDebugUser; both stay null
		/// unless configured.
		/// </summary>
		private string[] adgroupsDebug = null;
		private string adgroupsDebugUser = null;
		/// <summary>
		/// Account added as a group for the ids listed in GetUser, and used as the querying user
		/// when tasks are fetched for all tickets.
		/// </summary>
		private string _admin="";

		/// <summary>
		/// ADGroups is required and must hold a JSON string array such as ["GroupA","GroupB"].
		/// Unlike the two debug settings, it is parsed without a presence check, and JsonConvert
		/// rejects a null input.
		/// </summary>
		public UserDetailsController(ITaskService taskService, ITicketService ticketService)
		{
			this._taskService = taskService;
			this._ticketService = ticketService;
			_admin = ConfigurationManager.AppSettings["AdminUsername"];
			domain = ConfigurationManager.AppSettings["Domain"];

			string adgroupsSetting = ConfigurationManager.AppSettings["ADGroups"];
			adgroups = JsonConvert.DeserializeObject<string[]>(adgroupsSetting);

			string adgroupsDebugSetting = ConfigurationManager.AppSettings["ADGroupsDebug"];
			if(!string.IsNullOrEmpty(adgroupsDebugSetting)){
				adgroupsDebug = JsonConvert.DeserializeObject<string[]>(adgroupsDebugSetting);
			}

			if(!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ADGroupsDebugUser"])){
				adgroupsDebugUser=ConfigurationManager.AppSettings["ADGroupsDebugUser"];
			}
		}

		/// <summary>
		/// Turns the quoted booleans "False"/"True" of leaderLevel into JSON booleans, for example
		/// "leaderLevel":"True" becomes "leaderLevel":true. Local temp resources, and any payload
		/// containing either listed id in any case, are returned untouched.
		/// </summary>
		private string checkLeaderLevel(string json,bool isLocalTemp){
			if(isLocalTemp){
				return json;
			}

			if(!string.IsNullOrEmpty(json)
			   && json.ToLower().Contains("t0001")){
				return json; // hard coded
			}
			else if(!string.IsNullOrEmpty(json)
			   && json.ToLower().Contains("t0023")){
				return json; // hard coded
			}
			else{
				if(!string.IsNullOrEmpty(json)){
					// Plain text matching: only the compact form without a space after the colon
					// is rewritten, so "leaderLevel": "False" stays a string.
					json = json.Replace("\"leaderLevel\":\"False\"","\"leaderLevel\":false");
					json = json.Replace("\"leaderLevel\":\"false\"","\"leaderLevel\":false");

					json = json.Replace("\"leaderLevel\":\"True\"","\"leaderLevel\":true");
					json = json.Replace("\"leaderLevel\":\"true\"","\"leaderLevel\":true");
				}
			}

			return json;
		}

		private string checkCompanyName(string json){ // temp for adm. project name change from IXNEVAN Integration AB to IXNEVAN Sweden AB
			// The replacement applies to every occurrence anywhere in the payload, not only to the
			// companyName value.
			json = json.Replace("IXNEVAN Integration AB","IXNEVAN Sweden AB");

			return json;
		}


		private string makeL5(string json){
			return json;
		}

		private string checkEmail(string json){
			// Removes a single space before any @ in the whole payload, so "a.b @host" becomes
			// "a.b@host"; two spaces would leave one behind.
			json = json.Replace(" @","@");
			return json;
		}

		/// <summary>
		/// Inserts the temp-resource properties before every closing brace. A flat object such as
		/// {"a":1} becomes {"a":1,IsLocalTemp:true,LocalTemp:""}. The property names are written
		/// without quotes, and a nested object would receive its own copy.
		/// </summary>
		private string checkTempResource(string json,bool isLocalTemp){
			if(isLocalTemp){
				string localtemp="IsLocalTemp:true,LocalTemp:\""+""+"\"";
				json = json.Replace("}","," + localtemp + "}");
				return json;
			}
			else
				return json;
		}

		/// <summary>
		/// Appends the prepared groups property the same way, turning {"a":1} and "groups":["x"]
		/// into {"a":1,"groups":["x"]}. A payload with no brace, such as the literal null, passes
		/// through unchanged.
		/// </summary>
		private string addGroups(string json,string groups){
			json = json.Replace("}","," + groups + "}");
			return json;
		}
			
		/// <summary>
		/// Fills a blank or single-space L3 leader. The first block applies only when the exact
		/// comma-separated unit chain appears without spaces. Because it replaces the blanks first,
		/// the generic temp-resource values in the second block apply only to profiles that did not
		/// match. Only an empty email is replaced; a single-space email is left as is.
		/// </summary>
		private string checkIOSEnterprise(string json)
		{
			if(!string.IsNullOrEmpty(json))
			{
				if(json.Contains("IOS Enterprise,IOS,BA Sweden"))
				{
					json = json.Replace("nameL3Leader\":\" \"","nameL3Leader\":\"IXNEVAN Staffing\"");
					json = json.Replace("nameL3Leader\":\"\"","nameL3Leader\":\"IXNEVAN Staffing\"");
					json = json.Replace("emailL3Leader\":\"\"","emailL3Leader\":\"staffing@company.example\"");
				}

				json = json.Replace("nameL3Leader\":\" \"","nameL3Leader\":\"IXNEVAN Temp Resource\"");
				json = json.Replace("nameL3Leader\":\"\"","nameL3Leader\":\"IXNEVAN Temp Resource\"");
				json = json.Replace("emailL3Leader\":\"\"","emailL3Leader\":\"tempresource@company.example\"");
			}

			return json;
		}

		/// <summary>
		/// Matches only a body that is exactly the four characters null, which is what the endpoint
		/// sends for an unknown user. The fallback template carries nameL3Leader " " and an empty
		/// emailL3Leader so that checkIOSEnterprise, which runs next, fills them. Its leaderLevel
		/// stays the string "False" because checkLeaderLevel has already run.
		/// </summary>
		private string setEmpty(string json,string id)
		{
			if(json.Equals("null"))
			{
				string jsonCopy="{ \"userId\":\"_USERNAME_\",\"firstName\":\"\",\"lastName\":\"\",\"unitId\":\"\",\"unitName\":\"\",\"associationNo\":\"\",\"socialSecurityNo\":\"\",\"gender\":\"\",\"leaderLevel\":\"False\",\"locationName\":\"\",\"companyName\":\"\",\"country_Code\":\"\",\"countryName\":\"\",\"startDateConcern\":\"\",\"email\":\"\",\"mobilePhone\":\"\",\"parentUnit\":\"\",\"employmentCategory\":\"\",\"employmentType\":\"\",\"billable\":\"\",\"resultAreaId\":\"\",\"costCenter\":\"\",\"endDate\":\"\",\"nameLeader\":\"\",\"mobilePhoneLeader\":\"\",\"emailLeader\":\"\",\"nameL3Leader\":\" \",\"emailL3Leader\":\"\"}";
				jsonCopy = jsonCopy.Replace("_USERNAME_", id);
				return jsonCopy;
			}
			return json;
		}

		/// <summary>
		/// The id must not be null, since the substring tests below call ToLower on it. Any id that
		/// merely contains one of the four listed values, in any case, also receives the admin
		/// group.
		/// </summary>
		public JsonResult<object> GetUser(string id)
		{
			// Computing groups first also upserts the user in the user manager, even when the
			// profile lookup later fails.
			var groups=GetGroupsForUser(id);
			if(id.ToLower().Contains("u0009")
				|| id.ToLower().Contains("u0010")
				|| id.ToLower().Contains("t0001")
				|| id.ToLower().Contains("t0023")){
				groups.Add(_admin);
			}
			// Produces a JSON fragment with no surrounding braces, for example ["a","b"] becomes
			// "groups":["a","b"], ready for addGroups.
			string strGroups = "\"groups\":" + JsonConvert.SerializeObject(groups.ToArray());
	

			string url = ConfigurationManager.AppSettings["UserDetails_APIURL"];
			// A missing or empty URL setting selects the offline branch with the two embedded
			// sample profiles.
			if(string.IsNullOrEmpty(url))
			{
				// Starting from the text null means an id matching neither sample passes through
				// every rewrite unchanged and deserializes to null, so the response body is null.
				string x = "null";
				if(id.ToLower().Contains("testuser1"))
					x = tolshed;
				if (id.ToLower().Contains("testuser2"))
					x = e603394;

				x=checkEmail(x);
				// The offline branch always flags the profile as a local temp resource and skips
				// checkLeaderLevel, setEmpty and checkIOSEnterprise.
				x=checkTempResource(x,true);
				x=checkCompanyName(x);
				x=addGroups(x,strGroups);

				var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
				dynamic ob2 = serializer.Deserialize<object>(x);

				return Json((object)ob2);

			}
			else
			{
				using(System.Net.WebClient wc = new System.Net.WebClient())
				{
					bool isLocalTemp = false;
					// Exact match against the upper-cased id, so "t0005" matches "T0005", but an
					// id that only contains a listed value does not. This differs from the
					// Contains tests used elsewhere.
					foreach(var tempResource in TRlist) {
						if(id != null && id.ToUpper().Equals(tempResource)) {
							isLocalTemp=true;
							break;
						}
					}

					wc.Encoding = System.Text.Encoding.UTF8;
					// The id is appended to the configured URL as is, so the setting has to end
					// exactly where the id belongs.
					var s = url + id;
					// A failed HTTP request surfaces as a WebException from DownloadString and is
					// not caught here.
					string x = wc.DownloadString(s);
					// The order matters. Leader level runs before setEmpty so the template's
					// "False" survives. setEmpty sees the raw null body before addGroups could
					// alter it. The IOS fill-in runs after setEmpty so the template's blank L3
					// fields get values, and groups are appended last.
					x = checkLeaderLevel(x,isLocalTemp);
					x = checkEmail(x);
					x = checkTempResource(x,isLocalTemp);
					x = makeL5(x);
					x = checkCompanyName(x);
					x = setEmpty(x,id);
					x = checkIOSEnterprise(x);
					x = addGroups(x,strGroups);


					// JavaScriptSerializer turns the object into nested dictionaries, which the
					// Json result then serializes again for the response.
					var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
					dynamic ob2 = serializer.Deserialize<object>(x);


					return Json((object)ob2);
				}
			}
		}

		/// <summary>
		/// Account name used as the user in the synthetic headers and permission grants of the
		/// import and test endpoints.
		/// </summary>
		public static string nefabadminuser="nefabadmin6";


		/// <summary>
		/// Maps member ids to one shared role name, held in username, which GetStaticRolesForUser
		/// adds for each member.
		/// </summary>
		private class Group
		{
			public string[] Users { get; set; }
			public string username{ get; set; }
		}

		private static Group maconomy = new Group()
		{
			username = "maconomy.staff@company.example"
			,Users = new string[]{"U0001"
				,"U0002"
				,"U0003"
				,"U0004"
				,"U0005"
			}
		};

		private static Group GDresources = new Group()
		{
			username = "resources@company.example"
			,Users = new string[]{"U0006"
				, "U0007"
			}
		};

		private static Group staffing = new Group()
		{
			username = "staffing@company.example",
			Users = new string[]{"U0006"
				, "U0007"
				, "T0022"
			}
		};

		private static Group it = new Group()
		{
			username = "support@company.example",
			Users = new string[]{"U0008"
				, "U0009"
			}
		};

		/// <summary>
		/// Consulted in declaration order by GetStaticRolesForUser. A user listed in several
		/// groups, like the two ids shared by the second and third entries, receives every matching
		/// role name. GetGroupsForUser declares a local list with the same name, which hides this
		/// field inside that method only.
		/// </summary>
		private static Group[] groups = new Group[] { 
			maconomy
			,GDresources
			,staffing
			,it
		};

		/// <summary>
		/// Ids treated as local temp resources by GetUser. Entries must be upper case, because they
		/// are compared with Equals against the upper-cased id.
		/// </summary>
		public static string[] TRlist = new string[] {
			"T0001"
			,"T0002"
			,"T0003"
			,"T0004"
			,"T0005"
			,"T0006"
			,"T0007"
			,"T0008"
			,"T0009"
			,"T0010"
			,"T0011"
			,"T0012"
			,"T0013"
			,"T0014"
			,"T0015"
			,"T0016"
			,"T0017"
			,"T0018"
			,"T0019"
			,"T0020"
			,"T0021"
			, "T0022"
		};

		/// <summary>
		/// Sample profile used by the offline branch of GetUser for ids containing testuser2. It
		/// has no L3 leader fields, and its companyName is one that checkCompanyName rewrites.
		/// </summary>
		public static string e603394 = @"{""userId"":""TESTUSER2"",""firstName"":""Anna"",""lastName"":""Example"",""unitId"":""900248"",""unitName"":"""",""associationNo"":""5560000000"",""socialSecurityNo"":""800101-0000"",""gender"":""M"",""leaderLevel"":""False"",""locationName"":"""",""companyName"":""IXNEVAN Integration AB"",""country_Code"":""SE"",""countryName"":""Sweden"",""startDateConcern"":""01.08.2016 00:00"",""email"":""Anna.Example@company.example"",""mobilePhone"":null,""parentUnit"":""g2,f2,e2,d2,c2,b2,a2"",""employmentCategory"":""INTERNAL"",""employmentType"":""FAST"",""billable"":""Billable - Direct"",""resultAreaId"":""900248"",""endDate"":"""",""nameLeader"":""Erik Sample"",""mobilePhoneLeader"":""+46 700000001"",""emailLeader"":""erik.sample@company.example""}";

		/// <summary>
		/// Sample profile returned offline for ids containing testuser1; same shape as the one
		/// above.
		/// </summary>
		public static string tolshed = @"{""userId"":""testuser1"",""firstName"":""Test"",""lastName"":""User"",""unitId"":""900309"",""unitName"":"""",""associationNo"":""5560000000"",""socialSecurityNo"":""800101-0001"",""gender"":""M"",""leaderLevel"":""False"",""locationName"":""Example Street 1"",""companyName"":""IXNEVAN Integration AB"",""country_Code"":""SE"",""countryName"":""Sweden"",""startDateConcern"":""01.01.2016 00:00"",""email"":""Test.User@company.example"",""mobilePhone"":""+46 700000002"",""parentUnit"":""g1,f1,e1,d1,c1,b1,a1"",""employmentCategory"":""Intern (lønnes)"",""employmentType"":""FAST"",""billable"":""Billable - Indirect"",""resultAreaId"":""900309"",""endDate"":"""",""nameLeader"":""Lena Sample"",""mobilePhoneLeader"":""+46 700000003"",""emailLeader"":""Lena.Sample@company.example""}";


		/// <summary>
		/// Static list returned by GetManagers; several entries share an id, so the id field is not
		/// unique.
		/// </summary>
		public static string managers = @" [
        { ""id"": ""testuser1"", ""name"": ""Martin River"" },
        { ""id"": ""testuser1"", ""name"": ""Jenae Mccaskill"" },
        { ""id"": ""TESTUSER2"", ""name"": ""Shelba Fluitt"" },
        { ""id"": ""TESTUSER2"", ""name"": ""Georgann Haycock"" },
        { ""id"": ""TESTUSER2"", ""name"": ""Margery Goodspeed"" },
        { ""id"": ""TESTUSER2"", ""name"": ""Jeni Dubin"" },
        { ""id"": ""testuser1"", ""name"": ""Elisabeth Doud"" },
        { ""id"": ""testuser1"", ""name"": ""Shanti Napoli"" },
        { ""id"": ""testuser1"", ""name"": ""Deeann Googe"" },
        { ""id"": ""testuser1"", ""name"": ""Laurence Montes"" },
        { ""id"": ""testuser1"", ""name"": ""Karleen Domino"" },
        { ""id"": ""testuser1"", ""name"": ""Franchesca Weitz"" },
        { ""id"": ""testuser1"", ""name"": ""Ariel Mauger"" },
        { ""id"": ""testuser1"", ""name"": ""Crysta Odwyer"" },
        { ""id"": ""testuser1"", ""name"": ""Winona Showers"" },
        { ""id"": ""testuser1"", ""name"": ""Deedra Frenette"" },
        { ""id"": ""testuser1"", ""name"": ""Rico August"" },
        { ""id"": ""testuser1"", ""name"": ""Ludivina Littlefield"" },
        { ""id"": ""testuser1"", ""name"": ""Roland Hilty"" },
        { ""id"": ""testuser1"", ""name"": ""Lanora Noakes"" },
        { ""id"": ""testuser1"", ""name"": ""Augustine Villareal"" },
        { ""id"": ""testuser1"", ""name"": ""Josefina Cumberbatch"" },
        { ""id"": ""testuser1"", ""name"": ""Cathy Goupil"" },
        { ""id"": ""testuser1"", ""name"": ""Santana Rafter"" },
        { ""id"": ""testuser1"", ""name"": ""Dong Broadbent"" },
        { ""id"": ""testuser1"", ""name"": ""Tanesha Pardo"" },
        { ""id"": ""testuser1"", ""name"": ""Nohemi Ballweg"" },
        { ""id"": ""testuser1"", ""name"": ""Harriet Wiechmann"" },
        { ""id"": ""testuser1"", ""name"": ""Raul Kersten"" },
        { ""id"": ""testuser1"", ""name"": ""Ronny Able"" },
        { ""id"": ""testuser1"", ""name"": ""Carmelo Labriola"" },
        { ""id"": ""testuser1"", ""name"": ""Deangelo Overby"" },
        { ""id"": ""testuser1"", ""name"": ""Guillermo Nitti"" },
        { ""id"": ""testuser1"", ""name"": ""China Heintzelman"" },
        { ""id"": ""testuser1"", ""name"": ""Katherin Lepore"" },
        { ""id"": ""testuser1"", ""name"": ""Man Goshorn"" },
        { ""id"": ""testuser1"", ""name"": ""Allena Solar"" },
        { ""id"": ""testuser1"", ""name"": ""Garrett Core"" },
        { ""id"": ""testuser1"", ""name"": ""Aurora Mcghie"" },
        { ""id"": ""testuser1"", ""name"": ""Abram Macias"" },
        { ""id"": ""testuser1"", ""name"": ""Wilton Laub"" },
        { ""id"": ""testuser1"", ""name"": ""Shaniqua Lindon"" },
        { ""id"": ""testuser1"", ""name"": ""Melissa Mule"" },
        { ""id"": ""testuser1"", ""name"": ""Emmie Roling"" },
        { ""id"": ""testuser1"", ""name"": ""Tamara Norton"" },
        { ""id"": ""testuser1"", ""name"": ""Elma Loehr"" },
        { ""id"": ""testuser1"", ""name"": ""Narcisa Gregoire"" },
        { ""id"": ""testuser1"", ""name"": ""Forrest Holcomb"" },
        { ""id"": ""testuser1"", ""name"": ""Milton Rubel"" },
        { ""id"": ""testuser1"", ""name"": ""Desirae Laughton"" },
        { ""id"": ""testuser1"", ""name"": ""Salvatore Waldner"" },
        { ""id"": ""testuser1"", ""name"": ""Rico Tarango"" },
        { ""id"": ""testuser1"", ""name"": ""Ilona Lok"" },
        { ""id"": ""testuser1"", ""name"": ""Yuriko Perry"" },
        { ""id"": ""testuser1"", ""name"": ""Genaro Concannon"" },
        { ""id"": ""testuser1"", ""name"": ""Dorethea Vanallen"" },
        { ""id"": ""testuser1"", ""name"": ""Armand Ridgley"" },
        { ""id"": ""testuser1"", ""name"": ""Paris Ochs"" },
        { ""id"": ""testuser1"", ""name"": ""Melonie Rustin"" },
        { ""id"": ""testuser1"", ""name"": ""Astrid Harding"" },
        { ""id"": ""testuser1"", ""name"": ""Emil Baisley"" },
        { ""id"": ""testuser1"", ""name"": ""Edmundo Loehr"" },
        { ""id"": ""testuser1"", ""name"": ""Elicia Dials"" },
        { ""id"": ""testuser1"", ""name"": ""Esta Hager"" },
        { ""id"": ""testuser1"", ""name"": ""Jerry Dominguez"" },
        { ""id"": ""testuser1"", ""name"": ""Georgie Lamarca"" },
        { ""id"": ""testuser1"", ""name"": ""Tobi Oberg"" },
        { ""id"": ""testuser1"", ""name"": ""Maryland Imperato"" },
        { ""id"": ""testuser1"", ""name"": ""Danyell Soder"" },
        { ""id"": ""testuser1"", ""name"": ""Julietta Oppenheimer"" },
        { ""id"": ""testuser1"", ""name"": ""Elnora Drake"" },
        { ""id"": ""testuser1"", ""name"": ""Jerlene Atterberry"" },
        { ""id"": ""testuser1"", ""name"": ""Bridgett Edelman"" },
        { ""id"": ""testuser1"", ""name"": ""Takako Lesure"" },
        { ""id"": ""testuser1"", ""name"": ""Ellan Cypert"" },
        { ""id"": ""testuser1"", ""name"": ""Natalia Dover"" },
        { ""id"": ""testuser1"", ""name"": ""Royal Rostad"" },
        { ""id"": ""testuser1"", ""name"": ""India Boles"" },
        { ""id"": ""testuser1"", ""name"": ""Genie Stivers"" },
        { ""id"": ""testuser1"", ""name"": ""Tona Rakowski"" },
        { ""id"": ""testuser1"", ""name"": ""Sau Tebo"" },
        { ""id"": ""testuser1"", ""name"": ""Gricelda Clower"" },
        { ""id"": ""testuser1"", ""name"": ""Wanita Neece"" },
        { ""id"": ""testuser1"", ""name"": ""Mai Grijalva"" },
        { ""id"": ""testuser1"", ""name"": ""Valencia Haig"" },
        { ""id"": ""testuser1"", ""name"": ""Eustolia Odell"" },
        { ""id"": ""testuser1"", ""name"": ""Sybil Dunworth"" },
        { ""id"": ""testuser1"", ""name"": ""Conception Tregre"" },
        { ""id"": ""testuser1"", ""name"": ""Leticia Diebold"" },
        { ""id"": ""testuser1"", ""name"": ""Alissa Fernando"" },
        { ""id"": ""testuser1"", ""name"": ""Delbert Ohlson"" },
        { ""id"": ""testuser1"", ""name"": ""Esperanza Haring"" },
        { ""id"": ""testuser1"", ""name"": ""Laci Scates"" },
        { ""id"": ""testuser1"", ""name"": ""Jospeh Turman"" },
        { ""id"": ""testuser1"", ""name"": ""Tonette Shipley"" },
        { ""id"": ""testuser1"", ""name"": ""Georgetta Trieu"" },
        { ""id"": ""testuser1"", ""name"": ""Leeanne Jantz"" },
        { ""id"": ""testuser1"", ""name"": ""Bess Mier"" },
        { ""id"": ""testuser1"", ""name"": ""Fay Forrester"" },
        { ""id"": ""testuser1"", ""name"": ""Cindy Blackston"" }
        ]";
		public static string Marjo = "\n{\"userId\":\"T0021\",\"firstName\":\"Maria\",\"lastName\":\"Sample\",\"unitId\":\"S503\",\"unitName\":\"Service Support Management\",\"associationNo\":\"5560000001\",\"socialSecurityNo\":\"800101-0002\",\"gender\":\"K\",\"leaderLevel\":\"False\",\"locationName\":\"Example Road 7\",\"companyName\":\"IXNEVAN AB\",\"country_Code\":\"SE\",\"countryName\":\"Sweden\",\"startDateConcern\":\"12.05.2008 00:00\",\"email\":\"Maria.Sample @company.example\",\"mobilePhone\":\"+46 700000004\",\"parentUnit\":\"Service Integration & Support, IOS Enterprise, IOS, BA Sweden\",\"employmentCategory\":\"INTERNAL\",\"employmentType\":\"FAST\",\"billable\":\"Billable - Indirect\",\"resultAreaId\":\"S503\",\"costCenter\":\"S503\",\"endDate\":\"\",\"nameLeader\":\"Per Example\",\"mobilePhoneLeader\":\"+46 700000005\",\"emailLeader\":\"per.example @company.example\",\"nameL3Leader\":\" \",\"emailL3Leader\":\"\"}\n";
		/// <summary>
		/// The id argument is ignored; every call parses and returns the full static list.
		/// </summary>
		public JsonResult<object> GetManagers(string id)
		{
			var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			dynamic ob2 = serializer.Deserialize<object>(managers);
			return Json((object)ob2);
		}

		/// <summary>
		/// Reduces a user reference to a bare account name. Some fixed values are mapped first, and
		/// "fakeUser" or null yields def. Spaces and apostrophes are then removed, a backslash form
		/// keeps only its second segment, and an email is resolved through the directory. For
		/// example, "'DOM\ab c'" becomes "DOM\abc" and then "abc". An empty string is returned as
		/// empty rather than as def. The fakeUser test runs before space removal, so " fakeUser" is
		/// not matched.
		/// </summary>
		private string fixUser(string s,string def=""){
			if(s=="u0012") return "u0013";
			if(s=="fakeUser") return def;
			if(s==null) return def;
			s = s.Replace(" ","");
			s = s.Replace("'","");
			if(s.Contains("\\"))
			{
				string[] toks= s.Split('\\');
				// Only the second segment survives, so "a\b\c" yields "b".
				s = toks[1];
			}

			if(s.Contains("@"))
			{
				s=getUsername(s);
			}

			return s;
		}

		/// <summary>
		/// One literal email pattern is rewritten before the lookup. When the directory has no
		/// match, or the match has a blank account name, the email itself is returned, so callers
		/// may still receive an address.
		/// </summary>
		private string getUsername(string email){
			if(email.ToLower().Contains("jane.dow"))
			{
				email="Jane.Doe@customer.example";
			}

			ActiveDirectoryUser user=ActiveDirectoryHelper.GetUserByEmail(domain,email);
			if(user!=null && !string.IsNullOrEmpty(user.SamAccountName)){
				return user.SamAccountName;
			}
			else
				return email;
		}


		/// <summary>
		/// Sends the given event to the ticket processor with an empty third argument. The response
		/// does not wait for the processor.
		/// </summary>
		[HttpGet]
		public JsonResult<object> Restart(long ticketId,string ticketEvent)
		{
			// -------------
			// Initiate flow
			// -------------
			string dummy = "";
			ActorSystemRefs.TicketProcessor.Tell(new Integration.Commands.Tickets.TicketEventCommand(ticketId,ticketEvent,dummy), ActorRefs.NoSender);
			return Json((object)("done"));
		}

		/// <summary>
		/// The two messages go to different actors, so nothing orders the task opening relative to
		/// the permission grant.
		/// </summary>
		[HttpGet]
		public JsonResult<object> OpenTask(int taskId,string username)
		{
			ActorSystemRefs.TaskManager.Tell(new OpenTaskCmd(taskId), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",taskId, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			return Json((object)("done"));
		}

		/// <summary>
		/// Repairs permissions for every task that is neither approved nor completed. Each assignee
		/// gets write access to the task and its ticket if missing, and each ticket is sent the ids
		/// of its remaining tasks. Finally, every ticket manager is granted write access to their
		/// ticket.
		/// </summary>
		[HttpGet]
		public JsonResult<object> FindOpenTasks()
		{
			string[] users=new string[]{_admin};
			var tasks = StaticAkkaHelper.AskSync<QueryTaskResult>(ActorSystemRefs.TaskManager, new QueryTaskCmd(null, users)).QueryResult.Where(t=>t.Status!=Model.Enums.TaskStatusEnum.Approved).ToList();
			tasks = tasks.Where(t=>t.Status!=Model.Enums.TaskStatusEnum.Completed).ToList();

			#region update tasks
			Dictionary<long,List<long>> dictTicketId2TaskId = new Dictionary<long, List<long>>();
			foreach(var task in tasks)
			{
				// Groups task ids by ticket. For example, tasks 5 and 9 on ticket 2 produce the
				// entry 2 → [5, 9].
				if(!dictTicketId2TaskId.ContainsKey(task.TickeId))
				{
					dictTicketId2TaskId.Add(task.TickeId,new List<long>());
				}

				dictTicketId2TaskId[task.TickeId].Add(task.Id.Value);

				string users2 = task.AssignedTo;
				// AssignedTo holds semicolon-separated users, either account names or emails.
				var toks=users2.Split(';');
				foreach(var assignedUser in toks) {

					#region not already updated
					var u=assignedUser;
					if(u.Contains("@"))
					{
						// Emails are resolved to account names; an unresolved email is kept and
						// then lower-cased like the rest.
						var u0 = ActiveDirectoryHelper.GetUserByEmail(domain,assignedUser);
						if(u0!=null)
						{
							u=u0.SamAccountName;
						}
					}
					u=u.ToLower();
					#endregion

					#region skip
					// Only an unresolved address can equal this literal. Reaching it ends the loop
					// over this task's assignees, so entries after it in the list are not
					// examined.
					if(u.Equals("script@customer.example"))
					{
						break;
					}
					#endregion

					// Permissions are queried once per assignee, not once per task, so a task with
					// three assignees is queried three times.
					var p = StaticAkkaHelper.AskSync<QueryPermissionsOnObjectResult>(ActorSystemRefs.PermissionsManager, new QueryPermissionsOnObjectCmd("task", task.Id.Value));
					if(p.Status==QueryPermissionsOnObjectResult.StatusEnum.OK)
					{
						bool exists=false;
						foreach(Tuple<string,int> t in p.QueryResult)
						{
							// Item1 holds the user of an existing grant; the match ignores case.
							if(t.Item1.Equals(u,StringComparison.CurrentCultureIgnoreCase))
							{
								exists=true;
								break;
							}
						}

						// Grants are only added when the permissions query succeeded; a failed
						// query adds nothing for that assignee.
						if(!exists)
						{
							ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(u,"task",task.Id.Value,Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write));
							ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(u,"ticket",(task.TickeId),Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write));
						}
					}
				}
			}

			// Only tickets that still have a task not yet approved or completed appear as keys, so
			// other tickets receive no update message.
			foreach(var ticketId in dictTicketId2TaskId.Keys) {
				var taskIds = dictTicketId2TaskId[ticketId];
				ActorSystemRefs.TicketManager.Tell(new UpdateTaskIdArray(ticketId,taskIds), ActorRefs.NoSender);
			}

			#endregion

			// Queries all tickets as the user "admin". The manager is stripped of its username
			// prefix before being granted write access.
			var queryResult = StaticAkkaHelper.AskSync<QueryTicketResult>(ActorSystemRefs.TicketManager, new QueryTicketCmd(new string[]{"admin"}, null, 0));
			foreach(var ticket in queryResult.QueryResult)
			{
				if(!string.IsNullOrEmpty(ticket.Manager))
				{
					var m = ActiveDirectoryHelper.RemoveUsernamePrefix(ticket.Manager);
					ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(m, "ticket",ticket.Id.Value, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write));
				}
			}

			var j=Json((object)("done"));

			return j;
		}

		[HttpGet]
		public JsonResult<object> CloseTask(int taskId)
		{
			ActorSystemRefs.TaskManager.Tell(new CloseTaskCmd(taskId), ActorRefs.NoSender);
			return Json((object)("done"));
		}

		/// <summary>
		/// Loads the ticket's tasks through the task service with synthetic headers and sends a
		/// close command for each task whose status is Open. Convert.ToInt32 throws
		/// OverflowException for an id above int.MaxValue.
		/// </summary>
		[HttpGet]
		public JsonResult<object> CloseAllOpenTasks(int ticketId)
		{
			SharePointHeadersModel headers = new SharePointHeadersModel();
			headers.Username="tradmin";
			headers.Email="fake@fake.se";
			headers.Title="fakeTitle";
			List<Task> tasks = _taskService.GetByTicketId(headers,ticketId);
			if(tasks.Count>0)
			{
				foreach(Task task in tasks) {
					if(task.Status==Model.Enums.TaskStatusEnum.Open) {
						ActorSystemRefs.TaskManager.Tell(new CloseTaskCmd(Convert.ToInt32(task.Id.Value)), ActorRefs.NoSender);
					}
				}
			}
			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> OpenTicket(int ticketId,string username)
		{
			ActorSystemRefs.TicketManager.Tell(new OpenTicketCmd(ticketId), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "ticket",ticketId, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> RestartDalle(int id)
		{
			// The service is resolved from the container on each call, and message id receives
			// status 2.
			IMsgInOutService _MsgInOutService = AutofacHelper.Container.Resolve<IMsgInOutService>();
			_MsgInOutService.UpdateMsgInStatus(id, 2);
			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> TestInformIXNEVAN(int id)
		{
			string message = "Ticket Monitoring failed";
			// The same fixed message goes to both helpers; the id argument is not used.
			ServiceDeskHelper.InformServiceDesk(message);
			ServiceDeskHelper.InformIXNEVAN(message);

			return Json((object)("done"));
		}

		/// <summary>
		/// Grants write access on both the task and the ticket, as two independent messages.
		/// </summary>
		[HttpGet]
		public JsonResult<object> AddPermission(string username, long ticketId, long taskId)
		{
			ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(username, "task",taskId, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(username, "ticket",ticketId, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			return Json((object)("done"));
		}

		/// <summary>
		/// Rewrites every non-draft, non-test ticket except three skipped ids. Sender fields in the
		/// ticket JSON and the row audit fields are normalized with fixUser, and display names are
		/// resolved from the directory. Each ticket is saved with its task id list and the set of
		/// involved users, and each task is saved with its assignee array. The ticket's mail logs
		/// are replayed into the log manager. The services are resolved locally, and these locals
		/// hide the controller fields of the same names.
		/// </summary>
		[HttpGet]
		public JsonResult<object> Migrate1(string id)
		{
			IRepository<Ticket> ticketRepository = AutofacHelper.Container.Resolve<IRepository<Ticket>>();
			IRepository<Task> taskRepository =AutofacHelper.Container.Resolve<IRepository<Task>>();
			IRepository<MailLog> maillogRepository =AutofacHelper.Container.Resolve<IRepository<MailLog>>();
			ITicketService _ticketService = AutofacHelper.Container.Resolve<ITicketService>();
			ITaskService _taskService = AutofacHelper.Container.Resolve<ITaskService>();
			IMailLogService _mailLogService = AutofacHelper.Container.Resolve<IMailLogService>();

			List<string> allusers=new List<string>();
			// TableNoTracking plus ToList loads all matching tickets into memory before the loop
			// starts.
			List<Ticket> tickets = ticketRepository.TableNoTracking.Where(x=>x.testMode==0 && x.Status != Model.Enums.TicketStatusEnum.Draft).ToList();

			foreach(Ticket ticket in tickets) {
				if(ticket != null) {

					if(ticket.Id==343){
						continue;
					}
					if(ticket.Id==344){
						continue;
					}
					if(ticket.Id==347){
						continue;
					}

					SharePointHeadersModel headers = new SharePointHeadersModel();
					headers.Users = new List<string>();
					string sender = null;
					List<long> taskIds = new List<long>();

					#region hr-sender
					dynamic json = JObject.Parse(ticket.Json);
					// Null when the property is absent; the raw value is passed through fixUser
					// next.
					string senderStr = (json.sender != null) ? json["sender"].ToString() : null;
					string senderHRStr = (json.hrSender != null) ? json["hrSender"].ToString() : null;

					senderStr = fixUser(senderStr);
					senderHRStr = fixUser(senderHRStr);

					// A non-empty HR sender takes precedence over the plain sender and is written
					// back with its key and display name.
					if(!string.IsNullOrEmpty(senderHRStr))
					{
						senderStr = senderHRStr;
						json.hrSender=senderHRStr;
						json.hrSenderKey=senderHRStr;
						json.hrSenderStr=ActiveDirectoryHelper.getNiceName(domain,senderHRStr);
					}

					#endregion

					#region single sender or manager
					if(!string.IsNullOrEmpty(ticket.RowCreatedBy))
					{
						// Passing senderStr as default means a "fakeUser" or null value is
						// replaced by the JSON sender. For example, RowCreatedBy "fakeUser" with
						// senderStr "abc" becomes "abc".
						sender=fixUser(ticket.RowCreatedBy,senderStr);
						ticket.RowCreatedBy=sender;
						ticket.RowCreatedByStr = ActiveDirectoryHelper.getNiceName(domain,sender);
						headers.Users.Add(sender);
					}
					else
					{
						ticket.RowCreatedBy=senderStr;
						ticket.RowCreatedByStr = ActiveDirectoryHelper.getNiceName(domain,senderStr);
					}

					// Overwrites sender, so when both audit fields are set, the updated-by value
					// is the one carried forward.
					if(!string.IsNullOrEmpty(ticket.RowUpdatedBy))
					{
						sender=fixUser(ticket.RowUpdatedBy,senderStr);
						ticket.RowUpdatedBy=sender;
						ticket.RowUpdatedByStr = ActiveDirectoryHelper.getNiceName(domain,sender);
						headers.Users.Add(sender);
					}
					else
					{
						ticket.RowUpdatedBy=senderStr;
						ticket.RowUpdatedByStr = ActiveDirectoryHelper.getNiceName(domain,senderStr);
					}

					if(!string.IsNullOrEmpty(ticket.Manager))
					{
						var x=fixUser(ticket.Manager);
						ticket.Manager=x;
						ticket.ManagerStr = ActiveDirectoryHelper.getNiceName(domain,x);
						headers.Users.Add(x);
						// The manager becomes the sender only when neither audit field produced
						// one.
						if(string.IsNullOrEmpty(sender))
						{
							sender=x;
						}
					}
					#endregion

					#region maybe single sender only
					// Without a JSON sender, the computed sender is written into the JSON.
					// Otherwise the JSON sender wins and replaces the local sender, so the display
					// name below always describes the sender the JSON now holds.
					if(string.IsNullOrEmpty(senderStr))
					{
						json.sender=sender;
						json.senderKey=sender;
					}
					else
					{
						sender=senderStr;
					}

					json.senderStr= ActiveDirectoryHelper.getNiceName(domain,sender);
					#endregion

					// Saved as compact JSON, replacing the stored text.
					ticket.Json = json.ToString(Newtonsoft.Json.Formatting.None);
					List<Task> tasks = taskRepository.TableNoTracking.Where(x=>x.TickeId==ticket.Id).ToList();

					foreach(Task task in tasks) {
						if(!string.IsNullOrEmpty(task.AssignedTo))
						{
							string[] ooo = task.AssignedTo.Split(';');
							foreach(string o in ooo) {
								// A trailing semicolon yields an empty entry, which fixUser
								// returns as an empty string.
								headers.Users.Add(fixUser(o));
							}
						}
						taskIds.Add(task.Id.Value);
					}

					// Distinct runs first, so the single Remove call drops the only remaining
					// "fakeUser" entry, if any.
					headers.Users = headers.Users.Distinct().ToList();
					headers.Users.Remove("fakeUser");

					allusers.AddRange(headers.Users);
					ticket.TaskIdArray=taskIds.ToArray();

					// Saved with headers listing every user gathered above, including assignees of
					// all tasks.
					_ticketService.SaveTicket(headers, ticket);

					foreach(Task ts in tasks) {
						List<string> users=new List<string>();
						// Unlike the loop above, a null AssignedTo is tolerated here and produces
						// an empty assignee array.
						string[] ooo = ts.AssignedTo?.Split(';') ?? new string[0];
						foreach(string o in ooo) {
							users.Add(fixUser(o));
						}
						ts.AssignedToArray=users.Distinct().ToArray();
						_taskService.SaveTask(ts);
					}

					List<MailLog> maillogs = maillogRepository.TableNoTracking.Where(x=>x.TickeId==ticket.Id).ToList();
					foreach(var maillog in maillogs) {
						// Each stored mail log is re-emitted as a "mail" log entry carrying all
						// its fields.
						ActorSystemRefs.LogManager.Tell(new InsertLogCmd((long)maillog.TickeId,new Integration.Commands.LogManager.LogItem("mail",null,new {
							description="Mail sent",
							from=maillog.From,
							to=maillog.To,
							cc=maillog.Cc,
							rowCreatedBy=maillog.RowCreatedBy,
							rowCreatedDtUtc=maillog.RowCreatedDtUtc,
							rowUpdatedBy=maillog.RowUpdatedBy,
							rowUpdatedDtUtc=maillog.RowUpdatedDtUtc,
							subject=maillog.Subject,
							htmlBody=maillog.HtmlBody,
							textBody=maillog.TextBody,
							status=maillog.Status
						})));
					}
				}
			}


			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> FixSender(string id)
		{
			// Sends SetCreatedAndUpdated for each ticket whose updated-by display name is empty.
			var queryResult = StaticAkkaHelper.AskSync<QueryTicketResult>(ActorSystemRefs.TicketManager, new QueryTicketCmd(new string[]{"admin"}, null, 0));
			foreach(var ticket in queryResult.QueryResult)
			{
				if(string.IsNullOrEmpty(ticket.RowUpdatedByStr))
				{
					ActorSystemRefs.TicketManager.Tell(new SetCreatedAndUpdated((long)ticket.Id));
				}
			}
			return Json((object)("done"));
		}
		[HttpGet]
		public JsonResult<object> FixSender2(string id)
		{
			var queryResult = StaticAkkaHelper.AskSync<QueryTicketResult>(ActorSystemRefs.TicketManager, new QueryTicketCmd(new string[]{"admin"}, null, 0));
			foreach(var ticket in queryResult.QueryResult)
			{
				// Half-open range: ids 634 through 663 are included, and 664 is not.
				if(ticket.Id>=634 && ticket.Id<664)
				{
					ActorSystemRefs.TicketManager.Tell(new SetCreatedAndUpdated((long)ticket.Id));
				}
			}
			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> FixLocalHR(string id)
		{
			// Grants write on each ticket to the localHr user named in its JSON, when that value
			// is non-empty.
			var queryResult = StaticAkkaHelper.AskSync<QueryTicketResult>(ActorSystemRefs.TicketManager, new QueryTicketCmd(new string[]{"admin"}, null, 0));
			foreach(var ticket in queryResult.QueryResult)
			{
                    dynamic json = JObject.Parse(ticket.Json);
                    string localHr = DynamicHelper.GetString(json, "localHr");
                    if(!string.IsNullOrEmpty(localHr))
                    {
                        ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(localHr,"ticket",ticket.Id.Value, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
                    }
            }
			return Json((object)("done"));
		}


		[HttpGet]
		public JsonResult<object> RestartTicket(long ticketId)
		{
			// -------------
			// Initiate flow
			// -------------
			string dummy = "";
			// Same as Restart, but always sends the event "manager_done".
			ActorSystemRefs.TicketProcessor.Tell(new Integration.Commands.Tickets.TicketEventCommand(ticketId,"manager_done",dummy), ActorRefs.NoSender);
			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> RunTest1(string id)
		{
			// Inserts a test ticket and two tasks and grants write on each, then runs queries
			// whose results are read but not returned. Each Wait blocks the request thread until
			// the actor replies.
			Ticket tc = new Ticket(){Json="{\"a\":10}",Title="hejsan"};
			Task tk = new Task(){Description="djjdhdjhd"};

            string username = "u0009";

			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "ticket",4, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);

			var task = Futures.Ask(ActorSystemRefs.TicketManager,new InsertTicketCmd(tc));
			task.Wait();
			// The as cast yields null if the reply has another type, and the Id access on the next
			// call then throws.
			var r = task.Result as InsertTicketResult;

			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "ticket",r.Id, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);

			var task1 = Futures.Ask(ActorSystemRefs.TaskManager,new InsertTaskCmd(tk));
			task1.Wait();
			var r1 = task1.Result as InsertTaskResult;

			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",r1.Id, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);

			var task2 = Futures.Ask(ActorSystemRefs.TaskManager,new InsertTaskCmd(new Task(){Description=tk.Description}));
			task2.Wait();
			var r2 = task2.Result as InsertTaskResult;

			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",r2.Id, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);

			var task4 = Futures.Ask(ActorSystemRefs.TicketManager,new QueryTicketCmd(null,"kjk",1));
			task4.Wait();
			var r4 = task4.Result as QueryTicketResult;

			var task5 = Futures.Ask(ActorSystemRefs.TaskManager,new QueryTaskCmd("kjk",null,1));
			task5.Wait();
			var r5 = task5.Result as QueryTaskResult;

			var task6 = Futures.Ask(ActorSystemRefs.LogManager,new QueryLogCmd(1,null));
			task6.Wait();
			var r6 = task6.Result as QueryLogResult;


			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> RunTest2(string id)
		{
			string type="ticket";
			// Queries ticket permissions for one fixed user; the result is not returned.
			var task6 = Futures.Ask(ActorSystemRefs.PermissionsManager,new QueryPermissionsForUserCmd(type, new string[]{"u0009"}));
			task6.Wait();
			var r6 = task6.Result as QueryPermissionsForUserResult;


			return Json((object)("done"));
		}

		/// <summary>
		/// Returns JavaScript source text inside a JSON string. It declares three objects and sets
		/// a flag for each completed, approved or rejected task, keyed by title and, when present,
		/// by task key. For a completed task titled Review with key k1, it appends
		/// taskDone['Review'] = true; and taskDone['k1'] = true;. Tasks in any other status add
		/// only the two comment lines.
		/// </summary>
		[HttpGet]
		public JsonResult<object> GetTaskStatusTicket(int id)
		{
			
			StringBuilder x=new StringBuilder();
			x.AppendLine("var taskDone = {};");
			x.AppendLine("var taskApproved = {};");
			x.AppendLine("var taskRejected = {};");

			string[] user=new string[]{_admin};
			QueryTaskResult res=StaticAkkaHelper.AskSync<QueryTaskResult>(ActorSystemRefs.TaskManager, new QueryTaskCmd(null,user,id));
			if(res!=null && res.QueryResult!=null){
				foreach(Task tk in res.QueryResult){
					// Titles and keys are inserted between single quotes as is.
					x.AppendLine("// " + tk.Title + " has status " + tk.Status);

					if(tk.TaskKey!=null){
						x.AppendLine("// " + tk.TaskKey + " has status " + tk.Status);
					}


					string key=tk.TaskKey;
					string title=tk.Title;

					if(tk.Status==Model.Enums.TaskStatusEnum.Completed){

						x.AppendLine("taskDone['" + title + "'] = true;");
						if(key!=null){
							x.AppendLine("taskDone['" + key + "'] = true;");
						}
					}

					if(tk.Status==Model.Enums.TaskStatusEnum.Approved){

						x.AppendLine("taskApproved['" + title + "'] = true;");
						if(key!=null){
							x.AppendLine("taskApproved['" + key + "'] = true;");
						}
					}

					if(tk.Status==Model.Enums.TaskStatusEnum.Rejected){

						x.AppendLine("taskRejected['" + title + "'] = true;");
						if(key!=null){
							x.AppendLine("taskRejected['" + key + "'] = true;");
						}
					}
				}
			}
			x.AppendLine("");

			var result = Json((object)(x.ToString()));
			return result;
		}

		/// <summary>
		/// Looks up a directory user by email and returns whatever the helper returns.
		/// </summary>
		[HttpGet]
		public JsonResult<ActiveDirectoryUser> FindByEmail(string email)
		{
			ActiveDirectoryUser user=ActiveDirectoryHelper.GetUserByEmail(domain,email);
			return Json(user);
		}

		[HttpGet]
		public JsonResult<ActiveDirectoryUser> FindByUsername(string username)
		{
			// Same as above, by account name.
			ActiveDirectoryUser user=ActiveDirectoryHelper.GetUser(domain,username);
			return Json(user);
		}
		[HttpGet]
		public JsonResult<ActiveDirectoryUser> FindByDN(string dn)
		{
			// Same as above, by distinguished name.
			ActiveDirectoryUser user=ActiveDirectoryHelper.GetUserByDn(domain,dn);
			return Json(user);
		}

		[HttpGet]
		public JsonResult<object> RunTest3(string id)
		{
            string type = "ticketManager";

			// Queries key/value entries of type "ticketManager"; the reply is not returned.
			QueryKeyValueResult ress = StaticAkkaHelper.AskSync<QueryKeyValueResult>(ActorSystemRefs.KeyValueManager,new QueryKeyValueCmd(type));

			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> FixMAEN(string id)
		{
			// Grants one fixed account write access to a fixed list of task ids, one message per
			// task.
			string username="U0011";
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",630, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",639, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",651, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",691, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",760, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",764, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",856, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",912, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			ActorSystemRefs.PermissionsManager.Tell(new IXNEVAN.SSP.Module.SelfService.Integration.Commands.PermissionsManager.AddPermissionCmd(username, "task",766, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write), ActorRefs.NoSender);
			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> QueryTestFile(string id)
		{
            // Queries a fixed file path through the file manager; the result is discarded.
            string name="/selfservice/DocumentsToAttach/mail/InformationAditro.pdf";
            var cmd = new QueryFileCmd(name, true);
            var result = StaticAkkaHelper.AskSync<QueryFileResult>(ActorSystemRefs.FileManager, cmd);

			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> PublishForm(string id,string tenantKey,long t)
		{
            // Publishes the form through a fresh WorkflowService2 after logging the id and tenant
            // key; t is not used.
            WorkflowService2 wfs = new WorkflowService2();
            Logger.Info("PublishForm: " + id + "tenatKey:" + tenantKey);
            wfs.PublishForm(id, tenantKey);
			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> PublishDashboard(string id,long t,string tenantKey)
		{
            // Same pattern for dashboards.
            WorkflowService2 wfs = new WorkflowService2();
            Logger.Info("PublishDashboard: " + id + "tenatKey:"+tenantKey);
            wfs.PublishDashboard(id, tenantKey);

			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> PublishView(string id,string tenantKey,long t)
		{
            // Same pattern for views; the log text says PublishProcess.
            WorkflowService2 wfs = new WorkflowService2();
		    Logger.Info("PublishProcess: " + id + "tenatKey:" + tenantKey);
            wfs.PublishView(id, tenantKey);
			return Json((object)("done"));
		}

		[HttpGet]
		public HttpResponseMessage GetForm(string form, string id)
		{
			// The response is a script that assigns the form to window.<id>. When the query is not
			// OK, the body is only "window.<id> = " with nothing after it.
			string jsonpcallback = "window." + id + " = ";
            var result = AkkaHelper.StaticAkkaHelper.AskSync<QueryFormResult>(ActorSystemRefs.WorkflowManager, new QueryFormCmd(form));
            if (result.Status == QueryFormResult.StatusEnum.OK)
            {
                string s=result.FormString;
                // Removing a quote together with the adjacent marker unwraps marked string values
                // into raw script. For example, {"f":"¤¤¤fn¤¤¤"} becomes {"f":fn}.
                s = s.Replace("\"¤¤¤", "");
                s = s.Replace("¤¤¤\"", "");
                jsonpcallback += s + ";";
            }

            HttpResponseMessage res = new HttpResponseMessage
            {
                Content = new StringContent(jsonpcallback, Encoding.UTF8, "application/x-javascript")
            };
            return res;
		}

		[HttpGet]
		public HttpResponseMessage GetView(string view, string id)
		{
			string jsonpcallback = "window." + id + " = ";
            var result = AkkaHelper.StaticAkkaHelper.AskSync<QueryViewResult>(ActorSystemRefs.WorkflowManager, new QueryViewCmd(view));
            if (result.Status == QueryViewResult.StatusEnum.OK)
            {
                string s=result.ViewString;
                s = s.Replace("\"¤¤¤", "");
                s = s.Replace("¤¤¤\"", "");
                jsonpcallback += s + ";";
            }

            HttpResponseMessage res = new HttpResponseMessage
            {
                Content = new StringContent(jsonpcallback, Encoding.UTF8, "application/x-javascript")
            };
            return res;
		}

		/// <summary>
		/// Loads the dashboard array, and for each entry with a non-empty formGuid fetches that
		/// form and copies its "tabs" into the entry's form object. The result is returned as a
		/// window.&lt;id&gt; assignment. Any exception is caught, and the body then becomes the
		/// last form string fetched followed by the exception text.
		/// </summary>
		[HttpGet]
		public HttpResponseMessage GetDashboard(string dashboard, string id)
		{
			string formString = "";
			try{
				string jsonpcallback = "window." + id + " = ";
				var result = AkkaHelper.StaticAkkaHelper.AskSync<QueryDashboardResult>(ActorSystemRefs.WorkflowManager, new QueryDashboardCmd(dashboard));
				if(result.Status == QueryDashboardResult.StatusEnum.OK)
				{
					var dashboards = JArray.Parse(result.DashboardString);
					// The cast requires every array element to be an object; anything else throws
					// and ends in the catch block.
					foreach(JObject o in dashboards) {
						var formGuid = o["formGuid"];
						if(formGuid!=null){
							var formGuidStr = formGuid.ToString();
							if(!string.IsNullOrEmpty(formGuidStr)){
								var fr = AkkaHelper.StaticAkkaHelper.AskSync<QueryFormResult>(ActorSystemRefs.WorkflowManager, new QueryFormCmd(formGuidStr));
								if(fr.Status==QueryFormResult.StatusEnum.OK){
									formString=fr.FormString;

									var jsonForm=JObject.Parse(fr.FormString);
									// Requires the dashboard entry to already contain a "form"
									// object; if it is missing, the indexer returns null and the
									// assignment throws.
									o["form"]["tabs"]=jsonForm["tabs"];

								}
							}
						}
					}



					var s = (dashboards).ToString(Newtonsoft.Json.Formatting.Indented);
					s = s.Replace("\"¤¤¤", "");
					s = s.Replace("¤¤¤\"", "");
					jsonpcallback += s + ";";
				}
				HttpResponseMessage res = new HttpResponseMessage
				{
					Content = new StringContent(jsonpcallback, Encoding.UTF8, "application/x-javascript")
				};
				return res;
			}
			catch(System.Exception ex){
				HttpResponseMessage res2 = new HttpResponseMessage
				{
					Content = new StringContent(formString+ex.ToString(), Encoding.UTF8, "application/x-javascript")
				};
				return res2;
			}
		}

		[HttpGet]
		public JsonResult<object> Blob()
		{
			// Returns the blobstorage setting exactly as configured.
			string s = ConfigurationManager.AppSettings["blobstorage"];

			return Json((object)(s));
		}



		/// <summary>
		/// Sends one fixed test mail. On failure, it returns the exception text and reports only
		/// whether the SMTP username and password are set ("set" or empty), not their values,
		/// together with the service's help field.
		/// </summary>
		[HttpGet]
		public JsonResult<object> SendEmailTest()
		{
			SmtpSendMailService2 _ = new SmtpSendMailService2();
			try{

				string[] to=new string[]{"developer@mail.example"};
				_.Send("dev.user@company.example", to, "test av mail", "!!!!",0);
				return Json((object)("done"));
			}
			catch(System.Exception ex)
			{
				MyData o=new MyData();
				o.error=ex.ToString();
				o.u= string.IsNullOrEmpty(_.smtpUsername) ? "" : "set";
				o.p= string.IsNullOrEmpty(_.smtpPassword) ? "" : "set";
				o.help=_.help;
				return Json((object)(o));
			}
		}

		[HttpGet]
		public JsonResult<object> CreateTestFile(string id)
		{
            string name="InformationAditro.pdf";
            string type="pdf";
            string blobpath="https://portal.example/selfservice/DocumentsToAttach/InformationAditro.pdf";
			// Reads the whole file from a fixed local path into memory and stores it through the
			// file manager under a fixed name and blob path.
			byte[] bytes= File.ReadAllBytes(@"C:\BrisavikSelfServiceData\InformationAditro.pdf");


            var cmd = new InsertFileCmd(null,name,type,bytes,blobpath);

            var result = StaticAkkaHelper.AskSync<InsertFileResult>(ActorSystemRefs.FileManager, cmd);

			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> PublishProcess(string id,long t,string tenantKey)
		{
			// Publishes through the static WorkflowService rather than WorkflowService2; t is not
			// used.
			WorkflowService.PublishProcess(id,tenantKey);
			return Json((object)("done"));
		}

		/// <summary>
		/// Only one directory group has an alias, matched exactly and case-sensitively; every other
		/// group maps to null.
		/// </summary>
		private string getGroupMapping(string groupName){
			if(groupName.Equals(@"SP Selfservice IT")){
				return "servicedesk";
			}
			return null;
		}

		[HttpGet]
		public JsonResult<object> CharlesDelete(long id)
		{
			// The ask is not awaited, so the tabular row delete below may run before, after or
			// alongside the ticket delete.
			Futures.Ask(ActorSystemRefs.TicketManager,new DeleteTicketCmd(id));

			ActorSystemRefs.TabularDataManager.Tell(new DeleteTabularDataCmd("demandes",(object)id));

			return Json((object)("done"));
		}
		/// <summary>
		/// POST form of the delete above, taking the id from the JSON body.
		/// </summary>
		[HttpPost]
		public JsonResult<object> CharlesDelete2([FromBody]JsonIdRequest jsonRequest)
		{
			Futures.Ask(ActorSystemRefs.TicketManager,new DeleteTicketCmd(jsonRequest.id));

			ActorSystemRefs.TabularDataManager.Tell(new DeleteTabularDataCmd("demandes",(object)jsonRequest.id));

			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> LoadCharles(string id)
		{
            // Queries the whole "demandes" table; the result is discarded.
            QueryTabularDataResult res = StaticAkkaHelper.AskSync<QueryTabularDataResult>(ActorSystemRefs.TabularDataManager, new QueryTabularDataCmd("demandes", null));

			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> TestCharles(string id)
		{
            SharePointHeadersModel headers = new SharePointHeadersModel();
            headers.Username = nefabadminuser;
            headers.Email = "fake@fake.se";
            headers.Title = "fakeTitle";
            long ticketId=3953;
            string wfGuid="02a571c6-e112-4f95-a35d-025bda17e8c1";
            string taskId="83af90b313b6";
            string eventType = "run";
            // Sends a "run" event for fixed ticket, task and workflow ids under the admin account
            // named by nefabadminuser.
            _ticketService.SendTicketEvent(headers,ticketId,eventType,taskId,0,wfGuid);

			return Json((object)("done"));
		}

		/// <summary>
		/// Clears the "demandes" table, saves each imported row as a ticket with a placeholder
		/// document and grants the admin account write on it, then commits the table. An exception
		/// returns its text, and the commit is then not sent.
		/// </summary>
		[HttpGet]
		public JsonResult<object> ImportCharles(string id)
		{
            try
            {
                SharePointHeadersModel headers = new SharePointHeadersModel();
                headers.Username = nefabadminuser;
                headers.Email = "fake@fake.se";
                headers.Title = "fakeTitle";

                JObject dummyParameter = new JObject();
                dummyParameter["TaskId"] = "" + 0;
                dummyParameter["EventType"] = "";
                dummyParameter["Type"] = "demandes";
                dummyParameter["Username"] = UserDetailsController.nefabadminuser;
                dummyParameter["Email"] = "";
                dummyParameter["WorkflowGuid"] = "";
                dummyParameter["Name"] = "";
                dummyParameter["Title"] = "";

				JArray a = BralarixImport.import();
				int counter=0;

				// Clear, inserts and commit go to the same actor in this order through Tell.
				ActorSystemRefs.TabularDataManager.Tell(new ClearTabularDataCmd("demandes"));
				foreach(JObject o in a) {
					// Rows past the first 50,000 are skipped, while the counter keeps counting
					// them.
					if(counter<50000)
					{
						string ThreadId = "xxx";
						// The ticket service is resolved again for every row, and this local hides
						// the controller field.
						var _ticketService = AutofacHelper.Container.Resolve<ITicketService>();

						JsonRequest document=new JsonRequest();
						document.testMode=0;
						document.Username = UserDetailsController.nefabadminuser;
						document.Entity = o.ToString(Formatting.None);
						document.Document=dummyParameter.ToString(Formatting.None);

						Ticket ticket = _ticketService.SaveTicket(document,headers,ThreadId);

						ActorSystemRefs.PermissionsManager.Tell(new AddPermissionCmd(UserDetailsController.nefabadminuser, "ticket",(long)ticket.Id, Integration.Commands.PermissionsManager.Permission.PermissionEnum.Write));
						// One second per row, so 1,000 rows take about 17 minutes while the
						// request waits.
						System.Threading.Thread.Sleep(1000);
						Console.WriteLine("added id " +ticket.Id + " counter " +counter);
					}
					counter++;
				}
				ActorSystemRefs.TabularDataManager.Tell(new CommitTabularDataCmd("demandes"));

				return Json((object)("done"));
			}
			catch(System.Exception o1)
			{
                return Json((object)(o1.ToString()));
            }
		}

		/// <summary>
		/// Returns the username followed by the role name of every static group listing it,
		/// ignoring case. For example, "u0006" yields ["u0006", the resources role, the staffing
		/// role].
		/// </summary>
		private string[] GetStaticRolesForUser(string username)
		{
			var result = new List<string>();
			result.Add(username);
			foreach (var group in groups)
				if (group.Users.Contains(username, StringComparer.OrdinalIgnoreCase))
					result.Add(group.username);
			return result.ToArray();
		}


		/// <summary>
		/// Builds the group list in a fixed order: debug groups, matching directory groups with
		/// their aliases, static roles, then the id. Distinct keeps each value at its first
		/// position. The debug user match is exact and case-sensitive.
		/// </summary>
		private List<string> GetGroupsForUser(string id){
			var groups = new List<string>();

			if(adgroupsDebug!=null){
				if(id.Equals(adgroupsDebugUser)){
					groups.AddRange(adgroupsDebug);
				}
			}

			foreach(var ss in adgroups)
			{
				// Tests each configured group separately, so the number of directory calls grows
				// with the length of ADGroups.
				if(ActiveDirectoryHelper.IsUserInGroup(domain,id,ss,0))
				{
					groups.Add(ss);
					string g2=getGroupMapping(ss);
					if(!string.IsNullOrEmpty(g2)){
						groups.Add(g2);
					}
				}
			}

			// Add static groups
			groups.AddRange(GetStaticRolesForUser(id));

			// Add user to groups list
			groups.Add(id);

			
			// Remove duplicates
			groups=groups.Distinct().ToList();

			// Update user in UserManager
			ActorSystemRefs.UserManager.Tell(new UpsertUserCmd(id,new { groups = groups.ToArray() }));

			return groups;
		}

		/// <summary>
		/// Response shape for GetUserInfo; managerKey and managerStr stay empty unless a manager is
		/// found.
		/// </summary>
		private class userInfoResult {
			public string[] groups{ get; set; }
			public string managerKey{ get; set; }
			public string managerStr{ get; set; }

			public string FirstName{ get; set; }
			public string LastName{ get; set; }
			public string Name{ get; set; }
			public string DisplayName{ get; set; }
			public string Email{ get; set; }
			public string ManagerDN{ get; set; }
		}
		/// <summary>
		/// Returns the directory user with the computed groups and, when found, the manager's
		/// account and display name. When the directory returns no user, it returns a fixed
		/// development profile with the same groups.
		/// </summary>
		public JsonResult<object> GetUserInfo(string id){
			List<string> groups = GetGroupsForUser(id);
			ActiveDirectoryUser manager=null;

			ActiveDirectoryUser user=ActiveDirectoryHelper.GetUser(domain,id);
			if(user!=null){

				if(!string.IsNullOrEmpty(user.ManagerDN))
				{
					// The manager is looked up by passing ManagerDN to GetUser.
					manager=ActiveDirectoryHelper.GetUser(domain,user.ManagerDN);
				}

				userInfoResult u = new userInfoResult(){
					groups=groups.ToArray(),
					managerKey="",
					managerStr="",
					FirstName=user.FirstName,
					LastName=user.LastName,
					Name=user.Name,
					DisplayName=user.DisplayName,
					Email=user.Email,
					ManagerDN=user.ManagerDN
				};
				if(manager!=null){
					u.managerKey=manager.SamAccountName;
					u.managerStr=manager.DisplayName;
				}

				return Json((object)u);
			}
			else
			{
				userInfoResult userInfo = new userInfoResult(){
					groups=groups.ToArray(),
					managerKey="",
					managerStr="",
					FirstName="Dev",
					LastName="User",
					Name="Dev User",
					DisplayName="Dev User",
					Email="dev.user@company.example",
					ManagerDN=""
				};
				return Json((object)userInfo);
			}
		}

		/// <summary>
		/// Sends one index command per "demandes" row, carrying its id and whichever of the three
		/// fields exist. Every row must have an id key, or the indexer throws KeyNotFoundException.
		/// </summary>
		[HttpGet]
		public JsonResult<object> ReindexDemandes() {
			string type="demandes";
			string secondaryType = "ticket";
			var queryResult = AkkaHelper.StaticAkkaHelper.AskSync<QueryTabularDataResult>(ActorSystemRefs.TabularDataManager,
				new QueryTabularDataCmd("demandes", null));
			if(queryResult.Status == QueryTabularDataResult.StatusEnum.OK){
				foreach(Dictionary<string,object> q in queryResult.QueryResult){
					List<Tuple<string,string>> keyValue=new List<Tuple<string, string>>();
					var id=q["id"].ToString();


					if(q.ContainsKey("norvevoSite")){
						keyValue.Add(new Tuple<string, string>("norvevoSite",q["norvevoSite"].ToString()));
					}

					if(q.ContainsKey("prescriber")){
						keyValue.Add(new Tuple<string, string>("prescriber",q["prescriber"].ToString()));
					}

					if(q.ContainsKey("supplier")){
						keyValue.Add(new Tuple<string, string>("supplier",q["supplier"].ToString()));
					}

					ActorSystemRefs.AzureSearchManager.Tell(new AzureIndexCmd(type,secondaryType, id,keyValue), ActorRefs.NoSender);
				}
			}

			return Json((object)("done"));
		}

		[HttpGet]
		public JsonResult<object> AzureSearch(string search) 
		{
			string type="demandes";
			string secondaryType = "ticket";
			// Sends a title search and returns "done" without reading any result.
			ActorSystemRefs.AzureSearchManager.Tell(new AzureSearchCmd(type,secondaryType,"title", search), ActorRefs.NoSender);
			return Json((object)("done"));
		}

		/// <summary>
		/// Id/title pair returned by the autocomplete endpoints.
		/// </summary>
		public class SearchEntry{
			public string id{ get; set; }
			public string title{ get; set; }
		}

		/// <summary>
		/// search names the field whose distinct values are listed, not a text to match. Values are
		/// trimmed, blanks are skipped, and repeats keep only the first row's id. For example,
		/// supplier values " A ", "A" and "B" yield A and B. For prescriber, integers and two fixed
		/// literal values are also skipped.
		/// </summary>
		[HttpGet]
		public JsonResult<SearchEntry[]> Autocomplete(string search)
		{
			string orgsearch=search;

			var queryResult = StaticAkkaHelper.AskSync<QueryTabularDataResult>(ActorSystemRefs.TabularDataManager,
				new QueryTabularDataCmd("demandes", null));

			if (queryResult.Status == QueryTabularDataResult.StatusEnum.OK)
			{
				List<SearchEntry> r=new List<SearchEntry>();
				List<string> used=new List<string>();

				foreach(Dictionary<string,object> q in queryResult.QueryResult){
					var id=q["id"].ToString();

					if(q.ContainsKey("norvevoSite") && orgsearch=="norvevoSite"){
						var ts=q["norvevoSite"].ToString().Trim();

						// used is a list, so each duplicate check scans every value kept so far.
						if(used.Contains(ts)){
							continue;
						}
						if(string.IsNullOrEmpty(ts)){
							continue;
						}

						r.Add(new SearchEntry(){
							id=id,
							title=ts
						});
						used.Add(ts);
					}
					if(q.ContainsKey("prescriber") && orgsearch=="prescriber"){
						var ts=q["prescriber"].ToString().Trim();

						if(used.Contains(ts)){
							continue;
						}
						if(string.IsNullOrEmpty(ts)){
							continue;
						}
						int x;
						if(int.TryParse(ts,out x)){
							continue;
						}
						if(ts=="2017-05-10"){
							continue;
						}
						if(ts=="2017-05-22"){
							continue;
						}

                          r.Add(new SearchEntry(){
							id=id,
							title=ts
						});
						used.Add(ts);
					}
					if(q.ContainsKey("supplier") && orgsearch=="supplier"){
						var ts=q["supplier"].ToString().Trim();

						if(used.Contains(ts)){
							continue;
						}
						if(string.IsNullOrEmpty(ts)){
							continue;
						}

						r.Add(new SearchEntry(){
							id=id,
							title=ts
						});
						used.Add(ts);
					}
				}

				// Sorts by title with culture-sensitive string comparison.
				r.Sort((a,b) => a.title.CompareTo(b.title));

				return Json(r.ToArray());
			} else {
				return Json(new List<SearchEntry>().ToArray());	
			}
		}

		/// <summary>
		/// Maps the three known field names to themselves. Any other name leaves fname null, and
		/// that null is passed on to the search command as is.
		/// </summary>
		[HttpGet]
		public JsonResult<SearchEntry[]> Autocomplete3(string fieldName,string search)
		{
			string fname=null;

			if(fieldName=="norvevoSite"){
				fname="norvevoSite";
			}
			if(fieldName=="prescriber"){
				fname="prescriber";
			}
			if(fieldName=="supplier"){
				fname="supplier";
			}

			string type="demandes";
			string secondaryType = "ticket";
			var queryResult = StaticAkkaHelper.AskSync<AzureSearchResult>(ActorSystemRefs.AzureSearchManager,
				new AzureSearchCmd(type,secondaryType,fname,search));

			if (queryResult.Status == AzureSearchResult.AzureStatusEnum.OK)
			{
				// Each reply tuple becomes an entry, with Item1 as the id and Item2 as the title.
				var r = queryResult.Data.Select(x=> new SearchEntry(){id=x.Item1,title=x.Item2}).ToArray();
				return Json(r);
			} else {
				List<SearchEntry> r=new List<SearchEntry>();	
				return Json(r.ToArray());
			}


		}

		/// <summary>
		/// The three known field names all return the same NorvevoData list; any other value
		/// returns four fixed test entries.
		/// </summary>
		[HttpGet]
		public JsonResult<SearchEntry[]> AutocompleteNotWorking(string search)
		{
			if(search=="norvevoSite"){
				return Json(NorvevoData.GetData().ToArray());
			}
			else	if(search=="prescriber"){
				return Json(NorvevoData.GetData().ToArray());
			}
			else	if(search=="supplier"){
				return Json(NorvevoData.GetData().ToArray());
			}
			else
			{
				List<SearchEntry> l=new List<SearchEntry>();
				l.Add(new SearchEntry(){id="1",title="Test 1"});
				l.Add(new SearchEntry(){id="2",title="Test 2"});
				l.Add(new SearchEntry(){id="3",title="Test 3"});
				l.Add(new SearchEntry(){id="4",title="Test 4"});
				return Json(l.ToArray());
			}

		}
	}
}
