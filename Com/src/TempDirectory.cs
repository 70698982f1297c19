using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// 임시파일 관리
/// </summary>
internal sealed partial class TempDirectory : IDisposable {
    /// <summary>
    /// Static, so the index is shared by every TempDirectory instance.
    /// </summary>
    private static uint folderIndex; // 생성될 폴더 인덱스 
    private readonly string folderName;
    private List<string> folderList = new List<string>();

    /// <summary>
    /// 폴더명이 입력되지 않은 경우 임시 폴더 생성
    /// </summary>
    public TempDirectory() {
        // A random name gives each instance its own folder under the system temp path.
        this.folderName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        CreateDirectory(folderName);
    }

    /// <summary>
    /// 생성자.
    /// </summary>
    /// <param name="folderName">내부에서 해당 폴더명을 기준으로 Full-Path 생성</param>
    public TempDirectory(string folderName) {
        // The name is combined with the temp path; an absolute name replaces it entirely.
        this.folderName = Path.Combine(Path.GetTempPath(), folderName);
        CreateDirectory(this.folderName);
    }

    private static void CreateDirectory(string path) {
        Directory.CreateDirectory(path);
    }

    private static void DeleteFolder(string path) {
        try {
            Directory.Delete(path, true);
        } catch {
        }
    }

    /// <summary>
    /// 새 하위 폴더 생성
    /// </summary>
    public string CreateSubFolder() {
        string path = Path.Combine(folderName, (++folderIndex).ToString());
        CreateDirectory(path);
        folderList.Add(path);
        return path;
    }

    private void DeleteAll() {
        foreach (string path in folderList) {
            DeleteFolder(path);
        }
        folderList.Clear();
    }

    #region Destructor
    /// <summary>
    /// 소멸자
    /// </summary>
    ~TempDirectory() {
        Dispose();
    }
    #endregion

    #region Disposing
    /// <summary>
    /// Tracked subfolders are removed first, then the folder itself.
    /// </summary>
    public void Dispose() {
        this.DeleteAll();
        DeleteFolder(folderName);
        GC.SuppressFinalize(this);
    }
    #endregion
}
