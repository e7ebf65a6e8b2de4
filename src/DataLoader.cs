/*
 * Brings the locally cached data tables up to the server's data version inside a Unity coroutine.
 * ProcessCheckData first compares the bundled version "20" with the cached CurrentDataVersion and
 * wipes the cached Contents folder when the bundled one is newer. It then gets the server's
 * version, asks for storage permissions, downloads VersionTable.csv and fetches every file whose
 * server version is newer than the local one. New files and a rebuilt version table are saved, and
 * CurrentDataVersion advances only when every save succeeds. ProcessDownloadFile reports back
 * through a shared DownloadRequest object.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class DataLoader : MonoBehaviour
{
    public const string VersionFilename = "VersionTable.csv";

    /// <summary>
    /// Defaults to "20" when nothing is stored. Assigning null removes the PlayerPrefs key; any
    /// other value is stored through Net_ST.I.SAVETEXT.
    /// </summary>
    public string CurrentDataVersion
    {
        get { return Net_ST.I.LOADTEXT("CurrentDataVersion", "20"); }
        set
        {
            if (value == null)
                PlayerPrefs.DeleteKey("CurrentDataVersion");
            else
                Net_ST.I.SAVETEXT("CurrentDataVersion", value);
        }
    }

    public string DataVersion { get; private set; }
    public string DataPathUrl { get; private set; }
    public string DataContentsPathUrl { get; private set; }

    public void SetDataVersion(string dataVersion)
    {
        this.DataVersion = dataVersion;
    }

    /// <summary>
    /// Files are fetched from DataContentsPathUrl, which is the base path plus "Contents/". The
    /// version table itself comes from the base path.
    /// </summary>
    public void SetDataPathUrl(string dataPathUrl)
    {
        this.DataPathUrl = dataPathUrl;
        this.DataContentsPathUrl = dataPathUrl + "Contents/";
    }

    /// <summary>
    /// Compares dotted versions one numeric segment at a time. Missing or non-numeric segments
    /// count as 0. It returns -1 when lhs is higher, 1 when rhs is higher and 0 when they are
    /// equal. For example, "1.10" vs "1.9" returns -1 because 10 &gt; 9, and "2" vs "2.0" returns
    /// 0.
    /// </summary>
    public static int VersionCompare(string lhs, string rhs)
    {
        var lhsValues = lhs.Split(new[] { '.' });
        var rhsValues = rhs.Split(new[] { '.' });

        var count = Math.Max(lhsValues.Length, rhsValues.Length);
        for (int i = 0; i < count; ++i)
        {
            var left = lhsValues.Length > i ? lhsValues[i].ToIntOrDefault(0) : 0;
            var right = rhsValues.Length > i ? rhsValues[i].ToIntOrDefault(0) : 0;

            if (left > right)
                return -1;
            else if (left < right)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Each non-empty line is read as "key,value" and both sides are trimmed. Lines may end in CRLF
    /// or LF. A duplicate key makes Dictionary.Add throw ArgumentException, and a line without a
    /// comma throws IndexOutOfRangeException.
    /// </summary>
    public Dictionary<string, string> ParseVersionTable(string text)
    {
        var dictionary = new Dictionary<string, string>();
        var textList = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        foreach (var row in textList)
        {
            if (row.Length == 0)
                continue;

            var cellValues = row.Split(',');
            dictionary.Add(cellValues[0].Trim(), cellValues[1].Trim());
        }
        return dictionary;
    }

    public IEnumerator ProcessCheckData()
    {
        #region 버전비교
        var isExternalReadPermission = true;
        var isExternalWritePermission = true;

        // True only when "20" is higher than the cached version. For example, a cached "19" gives
        // VersionCompare("20","19") = -1.
        if (VersionCompare("20", this.CurrentDataVersion) < 0)
        {
                       
            if (!PermissionsManager.IsPermissionGranted(AN_Permission.READ_EXTERNAL_STORAGE))
            {
                bool? isPermitted = null;
                // The callback writes into the nullable flag. The loop below yields one frame at a
                // time until the flag gets a value.
                Action<AN_GrantPermissionsResult> callback = delegate (AN_GrantPermissionsResult result) {
                    isPermitted = result.IsSucceeded;
                };
                PermissionsManager.ActionPermissionsRequestCompleted += callback;
                PermissionsManager.Instance.RequestPermissions(new[] { AN_Permission.READ_EXTERNAL_STORAGE });

                while (isPermitted == null)
                    yield return null;

                // The handler is detached once it has fired, so later permission results elsewhere
                // don't write into this finished closure.
                PermissionsManager.ActionPermissionsRequestCompleted -= callback;

                if (isPermitted == false)
                    isExternalReadPermission = false;
            }

            G.IsExternalReadPermission = isExternalReadPermission;

            if (!PermissionsManager.IsPermissionGranted(AN_Permission.WRITE_EXTERNAL_STORAGE))
            {
                bool? isPermitted = null;
                Action<AN_GrantPermissionsResult> callback = delegate (AN_GrantPermissionsResult result) {
                    isPermitted = result.IsSucceeded;
                };
                PermissionsManager.ActionPermissionsRequestCompleted += callback;
                PermissionsManager.Instance.RequestPermissions(new[] { AN_Permission.WRITE_EXTERNAL_STORAGE });

                while (isPermitted == null)
                    yield return null;

                PermissionsManager.ActionPermissionsRequestCompleted -= callback;

                if (isPermitted == false)
                    isExternalWritePermission = false;
            }

            G.IsExternalWritePermission = isExternalWritePermission;

            // Missing either permission ends the coroutine before the cache is wiped or anything
            // is downloaded.
            if (!G.IsExternalReadPermission || !G.IsExternalWritePermission)
                yield break;            

            Debug.Log("ClientDataVersion is higher: Clean contents");

            // 앱 내장 버전이 캐싱 버전보다 높다면, 캐싱 버전을 날려버리고 다 지우고 다시 다운로드
            CurrentDataVersion = null;
            // Only the contents of the folder are deleted, including subfolders recursively; the
            // folder itself is kept. If it doesn't exist, GetFiles throws
            // DirectoryNotFoundException.
            var info = new DirectoryInfo(PathHelper.persistentDataWritePath + "/Contents/");
            foreach (var file in info.GetFiles()) 
                file.Delete();
            foreach (var subDirectory in info.GetDirectories()) 
                subDirectory.Delete(true);
        }
        #endregion

        // 서버 정보 받아오기
        NetReply reply = new NetReply();
        // DataVersion is read right after this call. If the current version is the same or higher,
        // e.g. current "20" and server "20", VersionCompare returns 0 and the coroutine ends.
        yield return StartCoroutine(G.Net.ProcessGetDataVersion(reply));

        // 동일한 버전이면 업데이트 불필요
        if (VersionCompare(CurrentDataVersion, DataVersion) <= 0)
        {
            Debug.Log("Current DataVersion is same or higher : break");
            yield break;
        }


        // Storage permission is checked a second time here with UniAndroidPermission, which
        // reports the result through separate success and failure callbacks.
        if (!UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE))
        {
            bool? isPermitted = null;
            UniAndroidPermission.RequestPremission(AndroidPermission.READ_EXTERNAL_STORAGE, () =>
            {
                isPermitted = true;
            }, () =>
            {
                isPermitted = false;
            });

            while (isPermitted == null)
                yield return null;

            if (isPermitted == false)
                isExternalReadPermission = false;
        }

        G.IsExternalReadPermission = isExternalReadPermission;

        if (!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            bool? isPermitted = null;
            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () =>
            {
                isPermitted = true;
            }, () =>
            {
                isPermitted = false;
            });

            while (isPermitted == null)
                yield return null;

            if (isPermitted == false)
                isExternalWritePermission = false;
        }

        G.IsExternalWritePermission = isExternalWritePermission;

        if (!G.IsExternalReadPermission || !G.IsExternalWritePermission)
            yield break;


        Debug.Log("Start Version Check");

        // Url 가져 오기
        NetReply reply1 = new NetReply();
        yield return StartCoroutine(G.Net.ProcessGetDataPath(reply1));

        // VersionTable을 로컬에서 구해 파싱
        var clientVersionTable = ParseVersionTable(G.ResourceManager.LoadText(DataLoader.VersionFilename));

        // VersionTable을 서버에서 구해 파싱
        var versionRequest = new DownloadRequest(this.DataPathUrl + DataLoader.VersionFilename);
        // An empty Text is the only failure signal, because ProcessDownloadFile leaves Text empty
        // on error or timeout.
        yield return StartCoroutine(ProcessDownloadFile(versionRequest));
        if (string.IsNullOrEmpty(versionRequest.Text))
        {
            Debug.Log("VersionTableLoadError! : " + this.DataPathUrl + DataLoader.VersionFilename);
            yield break;
        }

        var serverVersionTable = ParseVersionTable(versionRequest.Text);
        // Removes every file whose local version is the same or higher. For example, local
        // "a.csv,3" against server "a.csv,4" keeps a.csv for download. Files that exist only on
        // the server are never removed, so they are downloaded too. Local keys missing on the
        // server are logged and left unchanged.
        foreach (var element in clientVersionTable)
        {
            if (serverVersionTable.ContainsKey(element.Key) == false)
            {
                Debug.Log("KeyNotFound! : " + element.Key);
                continue;
            }

            if (VersionCompare(element.Value, serverVersionTable[element.Key]) <= 0)
                serverVersionTable.Remove(element.Key);
        }


        // All downloads finish before anything is saved. One failed download aborts the run with
        // no file written and the version unchanged.
        var dataTable = new Dictionary<string, string>();
        foreach (var element in serverVersionTable)
        {
            // Data 다운로드
            var dataRequest = new DownloadRequest(this.DataContentsPathUrl + element.Key);
            yield return StartCoroutine(ProcessDownloadFile(dataRequest));
            if (string.IsNullOrEmpty(dataRequest.Text))
            {
                Debug.Log("DataFileLoadError! : " + this.DataContentsPathUrl + element.Key);
                yield break;
            }

            dataTable.Add(element.Key, dataRequest.Text);
        }

        bool isSuccess = true;

        // 바뀐 Data만 세이브
        foreach (var element in dataTable)
        {
            // The indexer either updates or adds the entry, so files new to this client join the
            // local table with the server's version.
            if (G.ResourceManager.SaveContentsText(element.Key, element.Value))
                clientVersionTable[element.Key] = serverVersionTable[element.Key];
            else
                isSuccess = false;
        }

        // Version Table 생성 후 세이브
        var versionTableText = new StringBuilder();
        // Rebuilds the table as "key,value" lines joined by "\n", which is a form
        // ParseVersionTable reads back.
        foreach (var element in clientVersionTable)
        {
            versionTableText.Append(element.Key);
            versionTableText.Append(",");
            versionTableText.Append(element.Value);
            versionTableText.Append("\n");
        }
        if (!G.ResourceManager.SaveContentsText(DataLoader.VersionFilename + ".txt", versionTableText.ToString()))
            isSuccess = false;

        // After a partial save the old CurrentDataVersion is kept, so the next run compares and
        // downloads again.
        if (isSuccess)
        {
            CurrentDataVersion = DataVersion;
        }
    }

    /// <summary>
    /// request.Url에 다운로드 링크를 넣어두면 Url에서 받아와 request.Text에 결과값을 넣어주는 코루틴.
    /// </summary>
    private IEnumerator ProcessDownloadFile(DownloadRequest request, float timeout = 15f)
    {
        // Request fields are reset first, so a run that exits early reports empty Text.
        request.IsLoaded = false;
        request.Text = string.Empty;

        if (string.IsNullOrEmpty(request.Url))
        {
            Debug.Log("url is null");
            yield break;
        }

        Debug.Log("downloading... :: " + request.Url);

        // Unscaled time keeps the 15 s default timeout independent of Time.timeScale. The WWW is
        // polled once per frame.
        var targetTime = Time.unscaledTime + timeout;
        var downloader = new WWW(request.Url);
        while (!downloader.isDone)
        {
            if (downloader.error != null)
            {
                Debug.Log("ProcessDownloadFile WWW ERROR :: " + downloader.error);
                request.IsLoaded = true;
                yield break;
            }

            if (targetTime < Time.unscaledTime)
            {
                Debug.Log("ProcessDownloadFile WWW ERROR :: timeout");
                request.IsLoaded = true;
                yield break;
            }

            yield return null;
        }

        if (downloader.error != null || downloader.texture == null)
        {
            Debug.Log("ProcessDownloadFile WWW ERROR :: " + downloader.error);
            request.IsLoaded = true;
            yield break;
        }

        // IsLoaded is true on every exit after the URL check, so callers can't tell success from
        // failure by it; only a non-empty Text means success.
        request.Text = downloader.text;
        request.IsLoaded = true;
    }

    private void SaveFile(string filename, string text)
    {
        // File.WriteAllText creates the file or overwrites an existing one.
        File.WriteAllText(filename, text);
    }

    /// <summary>
    /// Carries the URL into ProcessDownloadFile and the result back out, since a coroutine can't
    /// return a value to its caller.
    /// </summary>
    private class DownloadRequest
    {
        public DownloadRequest(string url) { Url = url; }
        public string Url;
        public bool IsLoaded;
        public string Text;
    }
}
