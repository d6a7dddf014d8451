/*
 * Declares a disposable file-reading contract: fetch a file by path as bytes or text, check that
 * it exists, and load files into a cache, with modes for that caching.
 */
using System;

namespace SELVANO.SELVANOSuite.WebServicesExtensions {
    public interface IFileStore : IDisposable {
        Byte[] getFileAsByteArray(String filePath);
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance","CA1820:TestForEmptyStringsUsingStringLength")]
        String getFileAsString(String filePath);
        bool existsFile(String filePath);
        void readFilesToCache();
    }
    public enum FileStoreMode {
        NoCache,
        Cache,
        OnlyCache
    }
}
