using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.SearchManager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    [Collection("program")]
    public class EntityAndDataTests
    {
        private readonly ProgramFixture _program;

        public EntityAndDataTests(ProgramFixture program)
        {
            _program = program;
        }

        private Task<JToken> SaveEntity(string type, string id, object entity)
        {
            // Document and Entity travel as JSON strings inside the JSON body, so each is
            // serialized twice.
            return _program.PostJson("api/Entity/SaveEntity", new
            {
                Username = "u0009",
                Document = JsonConvert.SerializeObject(new { Id = id, Type = type, Title = "CV", Name = "cv" }),
                Entity = JsonConvert.SerializeObject(entity)
            });
        }

        [Fact]
        public async Task SavedEntitiesComeBackWithTheirFilesDescribed()
        {
            // UserDetails/CreateTestFile reads the file at the path it names (on Linux a file of that name in the working folder).
            File.WriteAllBytes(@"C:\BrisavikSelfServiceData\InformationAditro.pdf", new byte[] { 37, 80, 68, 70 });
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/CreateTestFile/1"));
            var file = await ActorSystemRefs.FileManager.Ask<QueryFileResult>(new QueryFileCmd("https://portal.example/selfservice/DocumentsToAttach/InformationAditro.pdf", true), TimeSpan.FromSeconds(30));
            var fileId = file.QueryResult.Single().Id;
            // The same four bytes that were written above are read back.
            Assert.Equal(new byte[] { 37, 80, 68, 70 }, file.QueryResult.Single().Data);
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/QueryTestFile/1"));
            // Two upserts at one URL: the second keeps the first id and replaces the data, so the
            // id matches and the data reads {2}.
            var first = await ActorSystemRefs.FileManager.Ask<UpsertFileResult>(new UpsertFileCmd("a.txt", "txt", new byte[] { 1 }, "https://portal.example/a.txt"), TimeSpan.FromSeconds(30));
            var second = await ActorSystemRefs.FileManager.Ask<UpsertFileResult>(new UpsertFileCmd("a.txt", "txt", new byte[] { 2 }, "https://portal.example/a.txt"), TimeSpan.FromSeconds(30));
            Assert.Equal(first.Id, second.Id);
            Assert.Equal(new byte[] { 2 }, (await ActorSystemRefs.FileManager.Ask<QueryFileResult>(new QueryFileCmd("https://portal.example/a.txt", true), TimeSpan.FromSeconds(30))).QueryResult.Single().Data);

            // The attachment is saved with only its id. GetEntity fills name, extension and url
            // from the file record.
            Assert.Equal("OK", (string)await SaveEntity("talent_review", "lena", new { title = "Lena, NAV consultant", attachments = new[] { new { id = fileId } } }));

            var entity = await _program.PostJson("api/Entity/GetEntity", new { Id = "lena", Type = "talent_review" });
            var json = JObject.Parse((string)entity["json"]);
            Assert.Equal("InformationAditro.pdf", (string)json["attachments"][0]["name"]);
            Assert.Equal("pdf", (string)json["attachments"][0]["extension"]);
            // The url is built from the file id with http, not from the https address the file was
            // stored under.
            Assert.Equal("http://portal.example/api/Files/Get?id=" + fileId, (string)json["attachments"][0]["url"]);
            // This tag appears even though the saved entity had no tags.
            Assert.Contains(json["tags"], t => (string)t["text"] == "ERP");

            // An unknown id answers an empty document of the asked type carrying that id, not an
            // error.
            var missing = await _program.PostJson("api/Entity/GetEntity", new { Id = "nobody", Type = "talent_review" });
            Assert.Equal("talent_review", (string)missing["documentType"]);
            Assert.Equal("nobody", (string)JObject.Parse((string)missing["json"])["id"]);
        }

        private async Task<JObject> EntityJson(string id)
        {
            return JObject.Parse((string)(await _program.PostJson("api/Entity/GetEntity", new { Id = id, Type = "talent_review" }))["json"]);
        }

        [Fact]
        public async Task DocumentsWithoutAnIdAreAddedAndWithOneUpdatedKeepingTheirTags()
        {
            var tags = new[] { new { text = "Mine" } };
            // A null Id adds a document. Its new id is the LastId kept under "entityManager".
            Assert.Equal("OK", (string)await SaveEntity("talent_review", null, new { title = "Sam, NAV developer", tags }));
            var lastId = await ActorSystemRefs.KeyValueManager.Ask<QueryKeyValueResult>(new QueryKeyValueCmd("entityManager"), TimeSpan.FromSeconds(30));
            var id = (string)JToken.FromObject((object)lastId.QueryResult.Properties)["LastId"];
            Assert.Equal("Sam, NAV developer", (string)(await EntityJson(id))["title"]);

            Assert.Equal("OK", (string)await SaveEntity("talent_review", id, new { title = "Sam, NAV architect", tags }));
            var json = await EntityJson(id);
            Assert.Equal("Sam, NAV architect", (string)json["title"]);
            // Exactly one tag: the update neither drops "Mine" nor adds another.
            Assert.Equal(new[] { "Mine" }, json["tags"].Select(t => (string)t["text"]));

            // Post rather than PostJson, because PostJson would throw on the 500 that the
            // unparsable Entity "{" causes.
            var malformed = await _program.Post("api/Entity/SaveEntity", new { Username = "u0009", Document = "{}", Entity = "{" });
            Assert.Equal(System.Net.HttpStatusCode.InternalServerError, malformed.StatusCode);
        }

        [Fact]
        public async Task AdEntitiesAreReindexedAndFoundThroughTheSearchManager()
        {
            const string id = "7d136d18-049a-4537-a8b8-068ccee847f6";
            await SaveEntity("ad", id, new { title = "Projektledare Kim" });

            Assert.Equal("Projektledare Kim", (string)JObject.Parse((string)(await _program.Get("api/Entity/GetAdById/" + id))["json"])["title"]);
            Assert.Equal("ok", (string)await _program.Get("api/Entity/Reindex"));
            var found = await ActorSystemRefs.SearchManager.Ask<SearchEntityEntityResult>(new SearchEntityCmd("ad", id), TimeSpan.FromSeconds(30));
            Assert.Equal(SearchEntityEntityResult.StatusEnum.OK, found.Status);
            Assert.Contains("Projektledare Kim", found.Entity.Json);
            var results = await _program.PostJson("api/Entity/GetSearchResult", new { });
            // The search result json holds a quoted "Senior" value that the saved entity did not
            // contain.
            Assert.Contains(results, x => (string)x["id"] == id && ((string)x["json"]).Contains("\"Senior\""));

            // An unknown id gives status NotFound rather than an exception.
            var none = await ActorSystemRefs.SearchManager.Ask<SearchEntityEntityResult>(new SearchEntityCmd("ad", "no-such-id"), TimeSpan.FromSeconds(30));
            Assert.Equal(SearchEntityEntityResult.StatusEnum.NotFound, none.Status);
        }

        [Fact]
        public async Task DemandesAreReadSortedAndAutocompleted()
        {
            // The import runs once per fixture, so both tests here share the same four rows.
            var ids = await _program.ImportDemandes();

            var rows = await _program.Get("api/TabularData/LoadData?collectionName=demandes");
            var rowIds = rows.Select(x => (long)x["id"]).ToList();
            // Rows come back by id, descending.
            Assert.Equal(rowIds.OrderByDescending(x => x), rowIds);
            Assert.Contains(ids[0], rowIds);
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/LoadCharles/1"));

            var sites = (await _program.Get("api/UserDetails/Autocomplete?search=norvevoSite")).Select(x => (string)x["title"]).ToList();
            // Titles are distinct and sorted: Lyon is in two rows but listed once.
            Assert.Equal(sites.Distinct().OrderBy(x => x), sites);
            Assert.Contains("Lyon", sites);
            Assert.Contains("Paris", sites);
            Assert.Contains("Dr Durand", (await _program.Get("api/UserDetails/Autocomplete?search=prescriber")).Select(x => (string)x["title"]));
            Assert.Empty(await _program.Get("api/UserDetails/Autocomplete?search=reason"));
            Assert.Equal(4, (await _program.Get("api/UserDetails/AutocompleteNotWorking?search=other")).Count());

            Assert.Equal("done", (string)await _program.Get("api/UserDetails/ReindexDemandes"));
            Assert.Equal("done", (string)await _program.Get("api/UserDetails/AzureSearch?search=Ac"));
            // Autocomplete3 may answer empty until the reindex is done, so it is polled.
            var suppliers = await ProgramFixture.Eventually(() => _program.Get("api/UserDetails/Autocomplete3?fieldName=supplier&search=ac"), r => r.Any());
            // "ac" matches Acme once, though two rows name it and the case differs.
            Assert.Equal(new[] { "Acme" }, suppliers.Select(x => (string)x["title"]));
            // An unknown field name searches every field: "ar" finds both Dr Martin and Paris.
            var anyField = await _program.Get("api/UserDetails/Autocomplete3?fieldName=unknown&search=ar");
            Assert.Contains("Dr Martin", anyField.Select(x => (string)x["title"]));
            Assert.Contains("Paris", anyField.Select(x => (string)x["title"]));
            Assert.Empty(await _program.Get("api/UserDetails/Autocomplete3?fieldName=supplier&search=zzz"));
        }

        [Fact]
        public async Task ExcelExportsAreWorkbooksOfTheRows()
        {
            await _program.ImportDemandes();

            using (var export = new ExcelPackage(new MemoryStream(await _program.Client.GetByteArrayAsync("api/Excel/GetExport/1"))))
            {
                var sheet = export.Workbook.Worksheets.First();
                // Dimension is null on an empty sheet, and this line would then throw.
                var cells = sheet.Cells[sheet.Dimension.Address].Select(c => c.Text).ToList();
                Assert.Contains("Pompe A", cells);
                Assert.Contains("Vanne B", cells);
            }
            using (var talents = new ExcelPackage(new MemoryStream(await _program.Client.GetByteArrayAsync("api/Brisavik/GetTalentExport/1"))))
            {
                Assert.Equal(4, talents.Workbook.Worksheets.First().Dimension.End.Row);
            }
        }
    }
}
