/*
 * Downloads resource updates. DoUpdateSelf fetches every file of mDownData from the server's data
 * folder (at most mMaxDownLoadingCount at once) into cachePath, then moves them into the local
 * data folder, records them in the local file list (FileList.t3lk) and calls
 * OnDoUpdateSelfComplete (true when every file came). LoadServerList reads the server list shipped
 * with the client when the server-list request fails. Lives on the "UpdateTool" object.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// A MonoBehaviour so that downloads and the server-list read can run as coroutines; the single
    /// instance is made on first access and kept across scene loads.
    /// </summary>
    public class UpdateTool : MonoBehaviour
    {
        /// <summary>
        /// The request is disposed right after the callback returns, so the callback has to read
        /// its text or bytes before returning.
        /// </summary>
        public delegate void WWWDeglate(WWW www);
        public delegate void UpdateSelfComplete(bool success);

        public const string ServerListFile = "serverlist.txt";
        public const string LocalFileList = "FileList.t3lk";

        private static UpdateTool mInstance = null;

        /// <summary>
        /// Read once when DoUpdateSelf starts and cleared at the end of the run, so entries added
        /// while a run is going are cleared without being fetched.
        /// </summary>
        public List<DataInfo> mDownData = new List<DataInfo>();
        public int mMaxDownLoadingCount = 4;
        public string cachePath = string.Empty;
        public UpdateSelfComplete OnDoUpdateSelfComplete = null;

        public static UpdateTool instance
        {
            get
            {
                if (mInstance == null)
                {
                    GameObject go = new GameObject("UpdateTool");
                    Object.DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<UpdateTool>();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// The static reference is cleared only when it points to this object, so the next access
        /// builds a new UpdateTool instead of returning a destroyed one.
        /// </summary>
        void OnDestroy()
        {
            if (mInstance == this)
                mInstance = null;
        }

        public void LoadServerList(WWWDeglate callback)
        {
            StartCoroutine(DoLoadServerList(callback));
        }

        private IEnumerator DoLoadServerList(WWWDeglate callback)
        {
            // The list is read from the client's own asset path, not from the server.
            string url = StreamingLoader.Instance().GetBasePath(StreamingLoader.PathType.Type_Assets) + ServerListFile;
            WWW www = new WWW(url);
            yield return www;
            if (callback != null)
                callback(www);
            www.Dispose();
        }

        public void DoUpdateSelf()
        {
            StartCoroutine(DoDownload());
        }

        private IEnumerator DoDownload()
        {
            string serverBase = StreamingLoader.Instance().GetBasePath(StreamingLoader.PathType.Type_Server);
            string localFolder = Application.persistentDataPath + "/DataIOS";
            if (!string.IsNullOrEmpty(cachePath))
                Directory.CreateDirectory(cachePath);

            List<DataInfo> waiting = new List<DataInfo>(mDownData);
            List<KeyValuePair<DataInfo, WWW>> loading = new List<KeyValuePair<DataInfo, WWW>>();
            List<DataInfo> done = new List<DataInfo>();
            bool success = true;
            // A cap of zero or less would let nothing start, so it is raised to 1.
            int maxCount = mMaxDownLoadingCount > 0 ? mMaxDownLoadingCount : 1;

            // Each pass fills free slots in list order, collects the finished requests, then waits
            // a frame. For example, with 10 files and a cap of 4, four start and each finished one
            // frees a slot for the next, so at most four run at once.
            while (waiting.Count > 0 || loading.Count > 0)
            {
                while (waiting.Count > 0 && loading.Count < maxCount)
                {
                    DataInfo data = waiting[0];
                    waiting.RemoveAt(0);
                    loading.Add(new KeyValuePair<DataInfo, WWW>(data, new WWW(serverBase + data.mPath)));
                }

                // Backwards so that RemoveAt(i) does not skip an entry.
                for (int i = loading.Count - 1; i >= 0; --i)
                {
                    WWW www = loading[i].Value;
                    if (!www.isDone)
                        continue;

                    DataInfo data = loading[i].Key;
                    loading.RemoveAt(i);
                    // A failed file marks the whole run unsuccessful but the others carry on; it
                    // is not retried and stays out of done, so it is neither moved nor recorded.
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogWarning("UpdateTool: " + www.url + " " + www.error);
                        success = false;
                    }
                    else
                    {
                        // Files are staged under their relative path in cachePath, so nothing in
                        // the local folder changes until every request has ended.
                        string tempPath = Path.Combine(cachePath, data.mPath);
                        Directory.CreateDirectory(Path.GetDirectoryName(tempPath));
                        File.WriteAllBytes(tempPath, www.bytes);
                        done.Add(data);
                    }
                    www.Dispose();
                }

                yield return null;
            }

            // move the new files into place and record them
            for (int i = 0; i < done.Count; ++i)
            {
                string from = Path.Combine(cachePath, done[i].mPath);
                string to = Path.Combine(localFolder, done[i].mPath);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                // File.Move throws when the target exists, so the old copy is deleted first.
                if (File.Exists(to))
                    File.Delete(to);
                File.Move(from, to);
            }
            // Only the files that arrived are recorded, even when success is false.
            SaveLocalFileList(localFolder, done);
            // The list is cleared whether or not the run succeeded, so failed files must be added
            // again for another try.
            mDownData.Clear();

            if (OnDoUpdateSelfComplete != null)
                OnDoUpdateSelfComplete(success);
        }

        /// <summary>
        /// Merges the new entries into the existing list; a list that cannot be parsed is logged
        /// and replaced by an empty one, which loses its earlier entries.
        /// </summary>
        private void SaveLocalFileList(string localFolder, List<DataInfo> done)
        {
            string path = Path.Combine(localFolder, LocalFileList);
            DataListInfo list = null;
            if (File.Exists(path))
            {
                try
                {
                    list = JsonMapper.ToObject<DataListInfo>(File.ReadAllText(path));
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e.ToString());
                }
            }
            if (list == null)
                list = new DataListInfo();

            for (int i = 0; i < done.Count; ++i)
            {
                // An older entry with the same path is removed before the new one is added, so
                // each path appears once with the latest info; null entries are left in place.
                list.mDataList.RemoveAll(d => d != null && d.mPath == done[i].mPath);
                list.mDataList.Add(done[i]);
            }

            // The folder may not exist yet when no file was moved, so it is created before
            // writing.
            Directory.CreateDirectory(localFolder);
            File.WriteAllText(path, JsonMapper.ToJson(list));
        }
    }
}
