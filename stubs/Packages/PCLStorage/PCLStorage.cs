/*
 * Stand-in for the PCLStorage package, which no registry serves: only the members TalraNix's
 * PersistenceHelper calls. LocalStorage is a directory on this machine: the environment variable
 * CYVITEC_DATA when set, else "CyviTec" under the user's local application data folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Only two of PCLStorage's options exist here; GenerateUniqueName and FailIfExists are absent.
    /// </summary>
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public interface IFile
    {
        string Path { get; }
        Task<string> ReadAllTextAsync();
        Task WriteAllTextAsync(string contents);
    }

    public interface IFolder
    {
        string Path { get; }
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFolder> GetFolderAsync(string name);
        Task<IFile> GetFileAsync(string name);
        Task<IFolder> CreateFolderAsync(string name, CreationCollisionOption option);
        Task<IFile> CreateFileAsync(string name, CreationCollisionOption option);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class PortablePath
    {
        public static string Combine(params string[] paths)
        {
            return System.IO.Path.Combine(paths);
        }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();

        private class LocalFileSystem : IFileSystem
        {
            public IFolder LocalStorage
            {
                get
                {
                    var path = Environment.GetEnvironmentVariable("CYVITEC_DATA");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CyviTec");
                    }
                    Directory.CreateDirectory(path);
                    return new LocalFolder(path);
                }
            }
        }

        private class LocalFolder : IFolder
        {
            public LocalFolder(string path)
            {
                Path = path;
            }

            public string Path { get; }

            public Task<ExistenceCheckResult> CheckExistsAsync(string name)
            {
                var path = System.IO.Path.Combine(Path, name);
                if (File.Exists(path))
                    return Task.FromResult(ExistenceCheckResult.FileExists);
                if (Directory.Exists(path))
                    return Task.FromResult(ExistenceCheckResult.FolderExists);
                return Task.FromResult(ExistenceCheckResult.NotFound);
            }

            public Task<IFolder> GetFolderAsync(string name)
            {
                var path = System.IO.Path.Combine(Path, name);
                // This throws at the call with System.IO's exception, where PCLStorage fails the
                // returned task with its own exception type; GetFileAsync below does the same.
                if (!Directory.Exists(path))
                    throw new DirectoryNotFoundException(path);
                return Task.FromResult<IFolder>(new LocalFolder(path));
            }

            public Task<IFile> GetFileAsync(string name)
            {
                var path = System.IO.Path.Combine(Path, name);
                if (!File.Exists(path))
                    throw new FileNotFoundException(path);
                return Task.FromResult<IFile>(new LocalFile(path));
            }

            public Task<IFolder> CreateFolderAsync(string name, CreationCollisionOption option)
            {
                var path = System.IO.Path.Combine(Path, name);
                if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
                    Directory.Delete(path, true);
                Directory.CreateDirectory(path);
                return Task.FromResult<IFolder>(new LocalFolder(path));
            }

            public Task<IFile> CreateFileAsync(string name, CreationCollisionOption option)
            {
                var path = System.IO.Path.Combine(Path, name);
                if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
                    File.WriteAllText(path, string.Empty);
                return Task.FromResult<IFile>(new LocalFile(path));
            }
        }

        private class LocalFile : IFile
        {
            public LocalFile(string path)
            {
                Path = path;
            }

            public string Path { get; }

            public Task<string> ReadAllTextAsync()
            {
                return Task.FromResult(File.ReadAllText(Path));
            }

            public Task WriteAllTextAsync(string contents)
            {
                File.WriteAllText(Path, contents);
                return Task.CompletedTask;
            }
        }
    }
}
