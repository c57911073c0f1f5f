using System.Collections.Generic;
using System.Linq;
using Microsoft.Owin.FileSystems;

namespace IXNEVAN.SSP.Web.FileSystem
{
    /// <summary>
    /// Combines several physical roots in constructor order.
    /// </summary>
    public class AggregateFileSystem : IFileSystem
    {
        private List<PhysicalFileSystem> _physicalFileSystems;

        private List<PhysicalFileSystem> PhysicalFileSystems => _physicalFileSystems ?? (_physicalFileSystems = new List<PhysicalFileSystem>());

        public AggregateFileSystem(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                PhysicalFileSystems.Add(new PhysicalFileSystem(path));
            }
        }

        /// <summary>
        /// The first root holding the path wins. fileInfo stays null when none does.
        /// </summary>
        public bool TryGetFileInfo(string subpath, out IFileInfo fileInfo)
        {
            fileInfo = null;

            foreach (var physicalFileSystem in PhysicalFileSystems)
            {
                if (physicalFileSystem.TryGetFileInfo(subpath, out fileInfo))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Listings of all roots are merged. Entries with the same name and kind appear once, and
        /// on such a clash the later root's entry is kept, unlike TryGetFileInfo.
        /// </summary>
        public bool TryGetDirectoryContents(string subpath, out IEnumerable<IFileInfo> contents)
        {
            contents = new List<IFileInfo>();

            foreach (var physicalFileSystem in PhysicalFileSystems)
            {
                IEnumerable<IFileInfo> localContents;

                if (physicalFileSystem.TryGetDirectoryContents(subpath, out localContents))
                {
                    var localContentsList = localContents as IList<IFileInfo> ?? localContents.ToArray();
                    var existingContents = contents.ToArray();

                    var hs = new HashSet<IFileInfo>(localContentsList, new DirectoryContentComparer());
                    hs.UnionWith(existingContents);

                    contents = hs.ToList();

                    contents = contents.OrderBy(x => x.Name);
                }
            }

            // An existing but empty folder in every root also gives false.
            return contents.Any();
        }

        private class DirectoryContentComparer : IEqualityComparer<IFileInfo>
        {
            public bool Equals(IFileInfo p1, IFileInfo p2)
            {
                return p1.Name == p2.Name && p1.IsDirectory == p2.IsDirectory;
            }

            public int GetHashCode(IFileInfo p)
            {
                // Hashes by Name only, which stays consistent with Equals since equal entries
                // share a name.
                return p.Name.GetHashCode();
            }
        }
    }
}
