using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
    /// <summary>
    /// FileStore makes it easier to read/use files (e.g. templates for report creation) when they have
    /// been placed into disk.
    /// Usage:
    /// 
    ///   using (FileStore templates = new FileStore(templatesRootPath, fileSuffixes, FileStoreMode.OnlyCache, true)
    ///      String txt = templates.getFileAsString(filePath);
    /// 
    /// The first parameter is the root path, when application will find all files under the root path.
    /// The second parameter is a list of file suffixes for which suffix to read, use ["", ".txt"] to read
    /// all files or [".txt"] to read only files which have a suffix of .txt.
    /// The third parameter is the file store mode:
    ///  - Cache mode will first search the file from cache and if not found then from the original source.
    ///    In this mode all files will be read for cache initially, but when files are changed,
    ///    files can be read again to the cache.
    ///  - Disk mode will read files from the original source always, no files will be copied to the cache.
    ///  - OnlyCache mode will read all files to cache and then use only the files which are read to the cache.
    /// The fourth parameter tells whether an exception is thrown when the initialization fails.
    ///  
    ///    Example, reading all pdf, html and css files from path X:\TEMPLATES_FILESTORE_PATH and all files
    ///    are cached.
    ///    using (FileStore templates = new FileStore("X:\\TEMPLATES_FILESTORE_PATH", [".pdf", ".html", ".css"], FileStoreMode.OnlyCache, true)
    ///      String txt = templates.getFileAsString(filePath);
    /// </summary>
    public class FileStore : IFileStore, IDisposable
    {
        private String rootPath;
        private List<String> fileSuffixes;
        FileStoreMode fileStoreMode;
        private Boolean initializationFailed = false;
        private String errorMessage = null;
        private String errorStackTraces = null;
        private Dictionary<String, byte[]> filesCache = new Dictionary<String, byte[]>();
        public FileStore(String rootPath, List<String> fileSuffixes, FileStoreMode fileStoreMode, Boolean throwExceptionOnInitialization)
        {
            try
            {
                if (String.IsNullOrEmpty(rootPath)) throw new Exception("File store root path cannot be empty");
                this.rootPath = rootPath;
                this.fileSuffixes = new List<String>();
                // Suffixes are normalized to start with a dot, so "txt" and ".txt" behave the
                // same. A null list throws here and is handled as an initialization failure.
                foreach (String s in fileSuffixes)
                {
                    if (s == "")
                    {
                        this.fileSuffixes.Add("");
                    }
                    else if (s.StartsWith("."))
                    {
                        this.fileSuffixes.Add(s);
                    }
                    else
                    {
                        this.fileSuffixes.Add("." + s);
                    }
                }
                // With no suffixes given, the store falls back to matching every file by its exact
                // name.
                if (this.fileSuffixes.Count == 0) this.fileSuffixes.Add("");
                this.fileStoreMode = fileStoreMode;
                if (this.fileStoreMode == FileStoreMode.Cache || this.fileStoreMode == FileStoreMode.OnlyCache)
                {
                    readFilesToCache();
                }
            }
            catch (Exception ex)
            {
                // When no exception is thrown, the store stays usable only as a failed state:
                // every later call rethrows using the saved message.
                initializationFailed = true;
                String exceptions = "";
                String stackTraces = "";
                Exception exIter = ex;
                while (exIter != null)
                {
                    // Inner exceptions are prepended, so the innermost cause ends up first in the
                    // text.
                    exceptions = exIter.Message + "\r\n" + exceptions;
                    stackTraces = "Stack trace:\r\n" + exIter.StackTrace + "\r\n\r\n" + stackTraces;
                    exIter = exIter.InnerException;
                }
                errorMessage = exceptions;
                errorStackTraces = stackTraces;
                if (throwExceptionOnInitialization) throw new Exception("File store initialization failed", ex);
            }
        }
        /// <summary>
        /// Gets the file as string. 
        /// Usage: using (FileStore templates = TemplateFile.getTemplatesFileStore())
        ///          txt = templates.getFileAsString(filePath)
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public String getFileAsString(String filePath)
        {
            // Throws as getFileAsByteArray does when the file is missing. Bytes are always decoded
            // as UTF-8.
            Byte[] contents = getFileAsByteArray(filePath);
            return Encoding.UTF8.GetString(contents, 0, contents.Length);
        }
        /// <summary>
        /// Gets the file as byte array.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Byte[] getFileAsByteArray(String filePath)
        {
            // Stack traces go into this message, but existsFile reports only the message text.
            if (initializationFailed) throw new Exception("File store initialization has failed: " + errorMessage + " " + errorStackTraces);
            // Normalize so the path matches cache keys: "a/b" becomes "\a\b". A null path throws
            // here.
            filePath = filePath.Replace("/", "\\");
            if (!filePath.StartsWith("\\")) filePath = "\\" + filePath;
            // In OnlyCache mode the disk is never read after construction, so files added later
            // are not seen unless readFilesToCache is called.
            if ((fileStoreMode == FileStoreMode.Cache || fileStoreMode == FileStoreMode.OnlyCache) && existsFileInCache(filePath))
            {
                return getFileFromCache(filePath);
            }
            else if (fileStoreMode == FileStoreMode.OnlyCache && !existsFileInCache(filePath))
            {
                throw new Exception("File \"" + filePath + "\" was not found from file cache");
            }
            else if (fileStoreMode == FileStoreMode.Cache && existsFileInOriginalSource(filePath))
            {
                // The file is read before the cache is rebuilt, so the caller gets the disk
                // contents even if the rebuild later throws. The whole tree is reread on every
                // such miss, which is how newly added files reach the cache.
                Byte[] contents = getFileFromOriginalSource(filePath);
                readFilesToCache();
                return contents;
            }
            else if (fileStoreMode == FileStoreMode.NoCache && existsFileInOriginalSource(filePath))
            {
                return getFileFromOriginalSource(filePath);
            }
            else if (fileStoreMode == FileStoreMode.Cache)
            {
                throw new Exception("File \"" + filePath + "\" was not found from the cache or original source (e.g. disk)");
            }
            else
            {
                throw new Exception("File \"" + filePath + "\" was not found from the original source (e.g. disk)");
            }
        }
        /// <summary>
        /// Returns true if a file is found from the given file path
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Boolean existsFile(String filePath)
        {
            if (initializationFailed) throw new Exception("File store initialization has failed: " + errorMessage);
            filePath = filePath.Replace("/", "\\");
            if (!filePath.StartsWith("\\")) filePath = "\\" + filePath;
            if ((fileStoreMode == FileStoreMode.Cache || fileStoreMode == FileStoreMode.OnlyCache) && existsFileInCache(filePath))
            {
                return true;
            }
            else if (fileStoreMode == FileStoreMode.OnlyCache && !existsFileInCache(filePath))
            {
                return false;
            }
            else if (fileStoreMode == FileStoreMode.Cache && existsFileInOriginalSource(filePath))
            {
                // Rebuilding here lets later lookups of this file be served from the cache.
                readFilesToCache();
                return true;
            }
            else if (fileStoreMode == FileStoreMode.NoCache && existsFileInOriginalSource(filePath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Lookups use ordinal, case-sensitive keys, even though the file system ignores case.
        /// </summary>
        private Boolean existsFileInCache(String filePath)
        {
            foreach (String suffix in fileSuffixes)
            {
                // Each suffix is tried in list order and the first match wins, so "report" with
                // suffixes [".html", ".css"] finds "\report.html" before "\report.css". A path
                // that already has its ending matches through the "" suffix only when "" is in the
                // list.
                if (filesCache.ContainsKey(filePath + suffix)) return true;
            }
            return false;
        }
        private Boolean existsFileInOriginalSource(String filePath)
        {
            foreach (String suffix in fileSuffixes)
            {
                if (File.Exists(diskPath(filePath) + suffix)) return true;
            }
            return false;
        }
        /// <summary>
        /// The file on disk for a normalized path such as "\a\b.html", with the system's separator.
        /// </summary>
        private String diskPath(String filePath)
        {
            return Path.Combine(rootPath, filePath.TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar));
        }

        private Byte[] getFileFromCache(String filePath)
        {
            foreach (String suffix in fileSuffixes)
            {
                if (filesCache.ContainsKey(filePath + suffix)) return filesCache[filePath + suffix];
            }
            // Reached only when no suffix matches; callers check existsFileInCache first.
            throw new Exception("File \"" + filePath + "\" not found from file cache");
        }
        private Byte[] getFileFromOriginalSource(String filePath)
        {
            String fullPath;
            foreach (String suffix in fileSuffixes)
            {
                fullPath = diskPath(filePath) + suffix;
                try
                {
                    if (File.Exists(fullPath))
                    {
                        return readAllBytes(fullPath);
                    }
                }
                catch (FileNotFoundException fnfe)
                {
                    throw new Exception("Tried to read file \"" + fullPath + "\" which was not found.", fnfe);
                }
                catch (Exception ex)
                {
                    throw new Exception("Tried to read file \"" + fullPath + "\" and an error was encountered.", ex);
                }
            }
            throw new Exception("File \"" + diskPath(filePath) + "\" with any of suffixes " + String.Join(", ", fileSuffixes.ToArray())
                + " was not found from the original source (e.g. disk)");
        }
        /// <summary>
        /// Read all files from sources defined when FileStore was opened, this can be used to
        /// check if there are any new files to read to the file store
        /// </summary>
        public void readFilesToCache()
        {
            // A new dictionary replaces the old one, so files deleted from disk drop out of the
            // cache. If reading fails partway, the cache keeps only the files read so far.
            filesCache = new Dictionary<String, Byte[]>();
            readFilesToCacheRecursive(rootPath, rootPath);
        }
        private void readFilesToCacheRecursive(String filesPath, String filesRootPath)
        {
            String[] filesInIter = null;
            try
            {
                filesInIter = Directory.GetFiles(filesPath);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in getting files from directory " + filesPath, ex);
            }
            foreach (String fullPath in filesInIter)
            {
                // An empty suffix means every file is kept. Matching is case-sensitive, so ".HTML"
                // is not matched by ".html".
                if (fileSuffixes.Contains("") || StringEndsWithAny(fullPath, fileSuffixes))
                {
                    Byte[] file = null;
                    try
                    {
                        file = readAllBytes(fullPath);
                    }
                    catch (FileNotFoundException fnfe)
                    {
                        throw new Exception("Tried to read file \"" + fullPath + "\" which was not found.", fnfe);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Tried to read file \"" + fullPath + "\" and an error was encountered.", ex);
                    }
                    // Cache keys are the path relative to the root with a leading backslash, e.g.
                    // root "X:\T" and file "X:\T\a\b.html" give "\a\b.html"; this matches the form
                    // lookups are normalized to, whatever the separator of the system, and with or
                    // without a separator at the end of the root.
                    String relativePath = Path.GetRelativePath(filesRootPath, fullPath).Replace(Path.DirectorySeparatorChar, '\\');
                    // Add throws on a duplicate key. Each file gets one key, so duplicates do not
                    // arise within a single pass.
                    filesCache.Add("\\" + relativePath, file);
                }
            }
            String[] pathsInIter = null;
            try
            {
                pathsInIter = Directory.GetDirectories(filesPath);
            }
            catch (Exception ex)
            {
                throw new Exception("Error in getting directories in " + filesPath, ex);
            }
            foreach (String path in pathsInIter)
            {
                readFilesToCacheRecursive(path, filesRootPath);
            }
        }
        public byte[] readAllBytes(string fileName)
        {
            byte[] bytes = null;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                bytes = new byte[fs.Length];
                // Reads until the buffer is full, however many reads that takes. The cast limits
                // files to int range, about 2 GB.
                fs.ReadExactly(bytes, 0, (int)fs.Length);
            }
            return bytes;
        }
        public static Boolean StringEndsWithAny(String searchTarget, List<String> searchList)
        {
            // A null target or list counts as no match rather than an error.
            if (searchList == null || searchTarget == null) return false;
            foreach (String search in searchList)
            {
                if (searchTarget.EndsWith(search)) return true;
            }
            return false;
        }
        public void Dispose()
        {
            filesCache = null;
        }
    }
}
