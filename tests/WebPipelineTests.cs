using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using IXNEVAN.SSP.Common.Helpers;
using System.Threading.Tasks;
using Xunit;

namespace IXNEVAN.SSP.Tests
{
    [Collection("program")]
    public class WebPipelineTests
    {
        private readonly HttpClient _client;

        public WebPipelineTests(ProgramFixture program)
        {
            _client = program.Client;
        }

        [Fact]
        public async Task ServesFilesUnderFileRootWithCorsHeaders()
        {
            // Writes the file under wwwroot in the assembly directory on each run, creating the
            // folder if it is missing and overwriting the file.
            var folder = Path.Combine(AssemblyHelper.AssemblyDirectory, "wwwroot", "test");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "data.json"), "{\"a\":1}");
            var request = new HttpRequestMessage(HttpMethod.Get, "test/data.json");
            // An Origin header is needed for the response to carry CORS headers.
            request.Headers.Add("Origin", "http://example.test");

            var response = await _client.SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("{\"a\":1}", await response.Content.ReadAsStringAsync());
            // The media type follows from the .json extension.
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            // CorsDomain "*": any origin, without credentials.
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.False(response.Headers.Contains("Access-Control-Allow-Credentials"));
            Assert.Contains("Origin", response.Headers.Vary);
            Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("test/missing.json")).StatusCode);
            // Asking for the folder itself returns a listing that names the file.
            Assert.Contains("data.json", await _client.GetStringAsync("test/"));
        }

        [Fact]
        public async Task AdminActionsAnswer401ToTheUserRole()
        {
            var response = await _client.GetAsync("api/Admin/Log");

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            // The body is the plain text "401 UNAUTHORIZED", not JSON.
            Assert.Equal("401 UNAUTHORIZED", await response.Content.ReadAsStringAsync());
        }
    }
}
