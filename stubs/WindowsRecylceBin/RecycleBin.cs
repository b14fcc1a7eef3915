// Stand-in for the WindowsRecylceBin package, which is not served: only what the undo of
// DeleteFileCommand and DeleteDirectoryCommand calls. On Windows it restores for real from the
// current user's recycle bin on the path's drive ($Recycle.Bin\<user SID>), where each item $R…
// has a record $I… holding its original path.
using System.Security.Principal;
using System.Text;

namespace WindowsRecylceBin
{
    public class RecycleBin
    {
        private readonly string userSid;

        private RecycleBin(string userSid)
        {
            this.userSid = userSid;
        }

        public static RecycleBin ForCurrentUser() => new(WindowsIdentity.GetCurrent().User!.Value);

        /// <summary>
        /// Moves the item recycled last from that path back there.
        /// </summary>
        public void Restore(string path)
        {
            var bin = new DirectoryInfo(Path.Combine(Path.GetPathRoot(Path.GetFullPath(path))!, "$Recycle.Bin", userSid));
            var record = bin.GetFiles("$I*")
                .Select(file => (File: file, Entry: ReadRecord(file)))
                .Where(record => string.Equals(record.Entry.OriginalPath, path, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(record => record.Entry.DeletedUtc)
                .FirstOrDefault();
            if (record.File is null)
            {
                throw new FileNotFoundException($"'{path}' is not in the recycle bin.", path);
            }

            var item = Path.Combine(bin.FullName, "$R" + record.File.Name[2..]);
            if (Directory.Exists(item))
            {
                Directory.Move(item, path);
            }
            else
            {
                File.Move(item, path);
            }
            record.File.Delete();
        }

        /// <summary>
        /// A record: version (8 bytes), size (8), deletion time as FILETIME (8), then the original
        /// path: from version 2 on its length in characters (4) and the path, before that 260
        /// characters; UTF-16, ended by a null.
        /// </summary>
        private static (string OriginalPath, DateTime DeletedUtc) ReadRecord(FileInfo file)
        {
            using var reader = new BinaryReader(file.OpenRead(), Encoding.Unicode);
            var version = reader.ReadInt64();
            reader.ReadInt64();
            var deletedUtc = DateTime.FromFileTimeUtc(reader.ReadInt64());
            var length = version >= 2 ? reader.ReadInt32() : 260;
            var originalPath = new string(reader.ReadChars(length)).TrimEnd('\0');
            return (originalPath, deletedUtc);
        }
    }
}
