/*
 * Helpers for inspecting a zip archive and hashing a file. CheckArchive copies the archive into a
 * TempDirectory, extracts its entries into a second subfolder, and scans one extracted file for
 * two markers. Disposing the TempDirectory removes both subfolders, including on an early return.
 */
using System;
using System.IO;
using Ionic.Zip;

/// <summary>
/// 경로 관련 유틸리티
/// </summary>
internal static class PathInfo {

    /// <summary>
    /// 압축 파일을 임시 폴더에 풀어 내용 확인
    /// </summary>
    public static string CheckArchive(string archivePath) {
        // Any failure here returns null, including a missing source file, a bad archive, or an
        // invalid entry path.
        try {
            using (TempDirectory tempDirectory = new TempDirectory()) {
                string copyFolder = tempDirectory.CreateSubFolder();
                string copyPath = Path.Combine(copyFolder, Path.GetFileName(archivePath));
                // The archive is read from this copy, not from the original path.
                File.Copy(archivePath, copyPath);

                string extractFolder = tempDirectory.CreateSubFolder();
                using (ZipFile zip = ZipFile.Read(copyPath)) {
                    foreach (ZipEntry entry in zip) {
                        // Entries whose names resolve outside the extraction folder are skipped,
                        // so an entry such as "../x" is never written.
                        if (!IsInsideFolder(extractFolder, entry.FileName)) {
                            continue;
                        }
                        entry.Extract(extractFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }

                // The information file is looked for at a fixed name directly under the extraction
                // root.
                string infoPath = Path.Combine(extractFolder, StringResolver.DecodeString(-951329087));
                if (!File.Exists(infoPath)) {
                    return StringResolver.DecodeString(-951329072);
                }

                // Scans the file line by line and returns on the first match. On each line the
                // first marker is tested before the second.
                using (StreamReader reader = new StreamReader(infoPath)) {
                    while (!reader.EndOfStream) {
                        string line = reader.ReadLine();
                        if (line.IndexOf(StringResolver.DecodeString(-951329059)) >= 0) {
                            return StringResolver.DecodeString(-951329101);
                        }
                        if (line.IndexOf(StringResolver.DecodeString(-951329152)) >= 0) {
                            return StringResolver.DecodeString(-951329144);
                        }
                    }
                }
            }
        } catch {
        }
        // Reached when the information file has neither marker, or when an exception was caught.
        return null;
    }

    /// <summary>
    /// The hex MD5 digest of the file's bytes; null where the file can't be read.
    /// </summary>
    public static string ComputeHash(string path) {
        // Any read failure yields null instead of an exception.
        try {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            using (FileStream stream = File.OpenRead(path)) {
                // BitConverter gives uppercase pairs such as "9E-10-7D"; removing the dashes
                // yields a 32-character string for the 16-byte digest.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        } catch {
            return null;
        }
    }

    /// <summary>
    /// Resolves the entry against the root and checks that the full path still starts with the
    /// root. Null or empty names are rejected.
    /// </summary>
    private static bool IsInsideFolder(string folder, string entryName) {
        if (string.IsNullOrEmpty(entryName)) {
            return false;
        }
        string root = Path.GetFullPath(folder);
        // The trailing separator stops a sibling such as "...\10\x" from passing as inside
        // "...\1".
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
            root += Path.DirectorySeparatorChar;
        }
        string target = Path.GetFullPath(Path.Combine(root, entryName));
        return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }
}
