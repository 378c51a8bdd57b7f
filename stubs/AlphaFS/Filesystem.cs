// Stand-in for AlphaFS (Alphaleonis.Win32.Filesystem): the members the client calls, handed on to System.IO (a file's access to Mono.Unix).
using System;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using Mono.Unix;
using Mono.Unix.Native;
using IO = System.IO;

namespace Alphaleonis.Win32.Filesystem
{
    public static class File
    {
        public static bool Exists(string path) => IO.File.Exists(path);
        public static void Delete(string path) => IO.File.Delete(path);
        public static FileStream Create(string path) => IO.File.Create(path);
        public static StreamWriter CreateText(string path) => IO.File.CreateText(path);
        public static void Copy(string src, string dest, bool overwrite = false) => IO.File.Copy(src, dest, overwrite);
        public static void Move(string src, string dest) => IO.File.Move(src, dest);
        public static FileStream Open(string path, FileMode mode) => IO.File.Open(path, mode);
        public static FileStream Open(string path, FileMode mode, FileAccess access) => Open(path, mode, access, FileShare.None);
        /// <summary>Like AlphaFS, Append takes any access (System.IO refuses all but Write): the file is opened or created and positioned at its end.</summary>
        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            if (mode != FileMode.Append) return IO.File.Open(path, mode, access, share);
            var fs = IO.File.Open(path, FileMode.OpenOrCreate, access, share);
            fs.Seek(0, SeekOrigin.End);
            return fs;
        }
        public static FileStream OpenRead(string path) => IO.File.OpenRead(path);
        public static string ReadAllText(string path, Encoding encoding) => IO.File.ReadAllText(path, encoding);
        public static void WriteAllText(string path, string contents) => IO.File.WriteAllText(path, contents);
        public static void WriteAllText(string path, string contents, Encoding encoding) => IO.File.WriteAllText(path, contents, encoding);
        public static void AppendAllText(string path, string contents) => IO.File.AppendAllText(path, contents);
        public static FileAttributes GetAttributes(string path) => IO.File.GetAttributes(path);
        public static void SetAttributes(string path, FileAttributes attributes) => IO.File.SetAttributes(path, attributes);
    }

    public static class Directory
    {
        public static bool Exists(string path) => IO.Directory.Exists(path);
        public static DirectoryInfo CreateDirectory(string path) => new DirectoryInfo(IO.Directory.CreateDirectory(path));
        public static void Delete(string path, bool recursive = false) => IO.Directory.Delete(path, recursive);
        public static void Move(string src, string dest) => IO.Directory.Move(src, dest);
        public static string[] GetDirectories(string path) => IO.Directory.GetDirectories(path);
        public static string[] GetFiles(string path) => IO.Directory.GetFiles(path);
        public static string[] GetFiles(string path, string pattern, SearchOption option) => IO.Directory.GetFiles(path, pattern, option);
        public static string[] GetFileSystemEntries(string path) => IO.Directory.GetFileSystemEntries(path);
        public static string[] GetFileSystemEntries(string path, string pattern, SearchOption option) => IO.Directory.GetFileSystemEntries(path, pattern, option);
        public static DirectoryInfo GetParent(string path) { var d = IO.Directory.GetParent(path); return d == null ? null : new DirectoryInfo(d); }
    }

    public static class Path
    {
        public static readonly char DirectorySeparatorChar = IO.Path.DirectorySeparatorChar;
        public static string Combine(params string[] paths) => IO.Path.Combine(paths);
        public static string GetDirectoryName(string path) => IO.Path.GetDirectoryName(path);
        public static string GetFileName(string path) => IO.Path.GetFileName(path);
        public static string GetFullPath(string path) => IO.Path.GetFullPath(path);
        public static string GetPathRoot(string path) => IO.Path.GetPathRoot(path);
    }

    public abstract class FileSystemInfo
    {
        internal readonly IO.FileSystemInfo Info;
        internal FileSystemInfo(IO.FileSystemInfo info) { Info = info; }
        public string FullName => Info.FullName;
        public string Name => Info.Name;
        public string Extension => Info.Extension;
        public bool Exists => Info.Exists;
        public DateTime LastWriteTime => Info.LastWriteTime;
        public FileAttributes Attributes { get => Info.Attributes; set => Info.Attributes = value; }
        public void Delete() => Info.Delete();
        public override string ToString() => Info.ToString();
    }

    public sealed class FileInfo : FileSystemInfo
    {
        IO.FileInfo F => (IO.FileInfo)Info;
        public FileInfo(string fileName) : base(new IO.FileInfo(fileName)) { }
        public long Length => F.Length;
        public bool IsReadOnly => F.IsReadOnly;
        public string DirectoryName => F.DirectoryName;
        public DirectoryInfo Directory => new DirectoryInfo(F.Directory);
        public FileInfo CopyTo(string destFileName) => new FileInfo(F.CopyTo(destFileName).FullName);
        /// <summary>The file's access as this platform keeps it; UnauthorizedAccessException when this user may not read the file.</summary>
        public FileSecurity GetAccessControl()
        {
            var u = new UnixFileInfo(FullName);
            if (!u.CanAccess(AccessModes.R_OK)) throw new UnauthorizedAccessException("Access to the path \"" + FullName + "\" is denied.");
            return new FileSecurity { Permissions = u.FileAccessPermissions };
        }

        /// <summary>Gives the file the access fileSecurity holds; throws when this user may not change it.</summary>
        public void SetAccessControl(FileSecurity fileSecurity) => new UnixFileInfo(FullName).FileAccessPermissions = fileSecurity.Permissions;
    }

    /// <summary>
    /// A file's access on this platform: its permission bits. A rule gives (Allow) or takes (Deny) the read, write and execute
    /// rights it holds: from owner, group and others alike when it names "Everyone" or "Users", else from the owner alone.
    /// </summary>
    public sealed class FileSecurity
    {
        /// <summary>
        /// Only permission bits are held, unlike the System.Security.AccessControl.FileSecurity
        /// that AlphaFS returns, which keeps an owner and separate rules for each account.
        /// </summary>
        internal FileAccessPermissions Permissions;

        public void AddAccessRule(FileSystemAccessRule rule)
        {
            FileSystemRights r = rule.FileSystemRights;
            FileAccessPermissions bits = 0;
            if ((r & FileSystemRights.ReadData) != 0) bits |= FileAccessPermissions.UserRead | FileAccessPermissions.GroupRead | FileAccessPermissions.OtherRead;
            if ((r & FileSystemRights.WriteData) != 0) bits |= FileAccessPermissions.UserWrite | FileAccessPermissions.GroupWrite | FileAccessPermissions.OtherWrite;
            if ((r & FileSystemRights.ExecuteFile) != 0) bits |= FileAccessPermissions.UserExecute | FileAccessPermissions.GroupExecute | FileAccessPermissions.OtherExecute;
            string account = rule.IdentityReference.Value;
            // A rule for any other account changes the owner's bits, whoever owns the file,
            // whereas Windows applies such a rule to the account it names.
            if (account != "Everyone" && account != "Users") bits &= FileAccessPermissions.UserReadWriteExecute;
            // Rules fold into the bits in the order they are added, so an Allow added after a Deny
            // gives the rights back. In a Windows ACL the Deny rule is kept alongside the Allow
            // and takes precedence.
            Permissions = rule.AccessControlType == AccessControlType.Allow ? Permissions | bits : Permissions & ~bits;
        }

        public override string ToString() => Permissions.ToString();
    }

    public sealed class DirectoryInfo : FileSystemInfo
    {
        IO.DirectoryInfo D => (IO.DirectoryInfo)Info;
        public DirectoryInfo(string path) : this(new IO.DirectoryInfo(path)) { }
        internal DirectoryInfo(IO.DirectoryInfo d) : base(d) { }
        public void Create() => D.Create();
        public void Delete(bool recursive) => D.Delete(recursive);
        public FileInfo[] GetFiles() => Array.ConvertAll(D.GetFiles(), f => new FileInfo(f.FullName));
        public DirectoryInfo[] GetDirectories() => Array.ConvertAll(D.GetDirectories(), d => new DirectoryInfo(d));
        public FileSystemInfo[] GetFileSystemInfos() => Array.ConvertAll(D.GetFileSystemInfos(), i => i is IO.DirectoryInfo d ? new DirectoryInfo(d) : (FileSystemInfo)new FileInfo(i.FullName));
    }
}

namespace Alphaleonis.Win32.Security
{
    // Imported by the client, no member of it is used.
    internal static class NamespaceMarker { }
}
