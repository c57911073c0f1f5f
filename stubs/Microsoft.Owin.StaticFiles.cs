// Stand-in for Microsoft.Owin.StaticFiles, Microsoft.Owin.FileSystems and Microsoft.Owin.Cors (not served by any registry):
// the members Startup and AggregateFileSystem call. The file server really serves files (default files, directory listing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Microsoft.Owin.StaticFiles.ContentTypes;

namespace Microsoft.Owin.FileSystems
{
    public interface IFileInfo
    {
        string Name { get; }

        bool IsDirectory { get; }

        Stream CreateReadStream();
    }

    public interface IFileSystem
    {
        bool TryGetFileInfo(string subpath, out IFileInfo fileInfo);

        bool TryGetDirectoryContents(string subpath, out IEnumerable<IFileInfo> contents);
    }

    public class PhysicalFileSystem : IFileSystem
    {
        private readonly string _root;

        public PhysicalFileSystem(string root)
        {
            _root = Path.GetFullPath(root);
        }

        private string GetFullPath(string subpath)
        {
            var fullPath = Path.GetFullPath(Path.Combine(_root, subpath.TrimStart('/')));
            return fullPath.StartsWith(_root, StringComparison.Ordinal) ? fullPath : null;
        }

        public bool TryGetFileInfo(string subpath, out IFileInfo fileInfo)
        {
            var fullPath = GetFullPath(subpath);
            fileInfo = fullPath != null && File.Exists(fullPath) ? new PhysicalFileInfo(new FileInfo(fullPath)) : null;
            return fileInfo != null;
        }

        public bool TryGetDirectoryContents(string subpath, out IEnumerable<IFileInfo> contents)
        {
            var fullPath = GetFullPath(subpath);
            contents = null;
            if (fullPath == null || !Directory.Exists(fullPath))
            {
                return false;
            }
            contents = new DirectoryInfo(fullPath).EnumerateFileSystemInfos().Select(x => (IFileInfo)new PhysicalFileInfo(x)).ToList();
            return true;
        }

        private class PhysicalFileInfo : IFileInfo
        {
            private readonly FileSystemInfo _info;

            public PhysicalFileInfo(FileSystemInfo info)
            {
                _info = info;
            }

            public string Name => _info.Name;

            public bool IsDirectory => _info is DirectoryInfo;

            public Stream CreateReadStream()
            {
                return File.OpenRead(_info.FullName);
            }
        }
    }
}

namespace Microsoft.Owin.StaticFiles.ContentTypes
{
    public class FileExtensionContentTypeProvider
    {
        public FileExtensionContentTypeProvider()
        {
            Mappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { ".htm", "text/html" }, { ".html", "text/html" }, { ".css", "text/css" }, { ".js", "application/javascript" },
                { ".txt", "text/plain" }, { ".xml", "text/xml" }, { ".png", "image/png" }, { ".jpg", "image/jpeg" },
                { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" }, { ".svg", "image/svg+xml" }, { ".ico", "image/x-icon" },
                { ".woff", "application/font-woff" }, { ".woff2", "font/woff2" }, { ".ttf", "application/octet-stream" },
                { ".pdf", "application/pdf" }, { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
                { ".map", "text/plain" }
            };
        }

        public IDictionary<string, string> Mappings { get; private set; }

        public bool TryGetContentType(string subpath, out string contentType)
        {
            return Mappings.TryGetValue(Path.GetExtension(subpath) ?? "", out contentType);
        }
    }
}

namespace Microsoft.Owin.StaticFiles
{
    public class StaticFileOptions
    {
        public bool ServeUnknownFileTypes { get; set; }

        public FileExtensionContentTypeProvider ContentTypeProvider { get; set; } = new FileExtensionContentTypeProvider();
    }

    public class DefaultFilesOptions
    {
        /// <summary>
        /// Here the default names are only index.html; Katana's default list also has default.htm,
        /// default.html and index.htm.
        /// </summary>
        public IList<string> DefaultFileNames { get; set; } = new List<string> { "index.html" };
    }

    public class FileServerOptions
    {
        public bool EnableDirectoryBrowsing { get; set; }

        public IFileSystem FileSystem { get; set; }

        public StaticFileOptions StaticFileOptions { get; } = new StaticFileOptions();

        public DefaultFilesOptions DefaultFilesOptions { get; } = new DefaultFilesOptions();
    }

    /// <summary>Serves GET/HEAD requests from the file system: a file, a folder's default file, or a folder listing.</summary>
    public class FileServerMiddleware : OwinMiddleware
    {
        private readonly FileServerOptions _options;

        public FileServerMiddleware(OwinMiddleware next, FileServerOptions options) : base(next)
        {
            _options = options;
        }

        public override async Task Invoke(IOwinContext context)
        {
            var path = context.Request.Path;
            IFileInfo file;
            IEnumerable<IFileInfo> contents;
            if (context.Request.Method != "GET" && context.Request.Method != "HEAD")
            {
                await Next.Invoke(context);
            }
            else if (!path.EndsWith("/") && _options.FileSystem.TryGetFileInfo(path, out file))
            {
                await Send(context, file);
            }
            else if (_options.FileSystem.TryGetDirectoryContents(path, out contents))
            {
                var folder = path.TrimEnd('/') + "/";
                foreach (var name in _options.DefaultFilesOptions.DefaultFileNames)
                {
                    if (_options.FileSystem.TryGetFileInfo(folder + name, out file))
                    {
                        await Send(context, file);
                        return;
                    }
                }
                if (!_options.EnableDirectoryBrowsing)
                {
                    await Next.Invoke(context);
                    return;
                }
                var html = new StringBuilder("<!DOCTYPE html><html><head><title>Index of " + WebUtility.HtmlEncode(folder) + "</title></head><body><ul>");
                foreach (var item in contents)
                {
                    var name = item.Name + (item.IsDirectory ? "/" : "");
                    html.Append("<li><a href=\"" + WebUtility.HtmlEncode(folder + name) + "\">" + WebUtility.HtmlEncode(name) + "</a></li>");
                }
                html.Append("</ul></body></html>");
                var bytes = Encoding.UTF8.GetBytes(html.ToString());
                context.Response.Headers["Content-Type"] = new[] { "text/html; charset=utf-8" };
                await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
            }
            else
            {
                await Next.Invoke(context);
            }
        }

        private async Task Send(IOwinContext context, IFileInfo file)
        {
            string contentType;
            if (!_options.StaticFileOptions.ContentTypeProvider.TryGetContentType(file.Name, out contentType))
            {
                if (!_options.StaticFileOptions.ServeUnknownFileTypes)
                {
                    await Next.Invoke(context);
                    return;
                }
                contentType = "application/octet-stream";
            }
            context.Response.Headers["Content-Type"] = new[] { contentType };
            // HEAD requests get the file body in this stub, unlike the Katana file server, which
            // sends headers only. No Content-Length, ETag or Last-Modified is set here.
            using (var stream = file.CreateReadStream())
            {
                await stream.CopyToAsync(context.Response.Body);
            }
        }
    }
}

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        public CorsPolicyProvider PolicyProvider { get; set; }
    }

    public class CorsPolicyProvider
    {
        public Func<IOwinRequest, Task<System.Web.Cors.CorsPolicy>> PolicyResolver { get; set; }
    }

    /// <summary>Answers the origins the policy allows, and answers their preflight requests itself.</summary>
    public class CorsMiddleware : OwinMiddleware
    {
        private readonly CorsOptions _options;

        public CorsMiddleware(OwinMiddleware next, CorsOptions options) : base(next)
        {
            _options = options;
        }

        public override async Task Invoke(IOwinContext context)
        {
            string[] origin;
            var policy = await _options.PolicyProvider.PolicyResolver(context.Request);
            if (!context.Request.Headers.TryGetValue("Origin", out origin) || policy.AllowedOrigin(origin[0]) == null)
            {
                await Next.Invoke(context);
                return;
            }
            context.Response.Headers["Access-Control-Allow-Origin"] = new[] { policy.AllowedOrigin(origin[0]) };
            string[] method;
            // The requested method and headers are echoed back unchecked here. Katana's CORS
            // middleware checks them against the policy first.
            if (context.Request.Method == "OPTIONS" && context.Request.Headers.TryGetValue("Access-Control-Request-Method", out method))
            {
                context.Response.Headers["Access-Control-Allow-Methods"] = method;
                string[] headers;
                if (context.Request.Headers.TryGetValue("Access-Control-Request-Headers", out headers))
                {
                    context.Response.Headers["Access-Control-Allow-Headers"] = headers;
                }
                return;
            }
            await Next.Invoke(context);
        }
    }
}

namespace Owin
{
    public static class FileServerExtensions
    {
        public static IAppBuilder UseFileServer(this IAppBuilder app, FileServerOptions options)
        {
            return app.Use(typeof(FileServerMiddleware), options);
        }
    }

    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            return app.Use(typeof(CorsMiddleware), options);
        }
    }
}
