/*
 * Pools and plays positional sound objects and drives a single scene-music source, all kept under
 * one persistent mounter object. A request in CreateAudioInfo tries, in order, a cached object, a
 * clone of a stored template and an already-loaded bundle. If all of these fail, it falls back to
 * an empty placeholder that is swapped for the real object when the load finishes. Finished sounds
 * go through GiveBackAudioInfo into a countdown list, and Update later silences them and either
 * caches them or queues them for destruction. Sound names are sorted into two weight lists that
 * decide which templates survive ClearAllCache. Scene music follows a status machine that Update
 * advances and scene-load events reset.
 */
using LitJson;
using System;
using System.Collections.Generic;
using FenteDex;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    #region Private Members
	/// <summary>
	/// Scene music states as used here: NeedInit retries loading every Update, Empty waits for the
	/// next scene-end event, ResourceReady waits for the streamed clip, and Playing restarts the
	/// clip whenever it stops.
	/// </summary>
	private enum TSceneAudioStatus
	{
		NeedInit = 0,
		Empty,
		Loading,
		ResourceReady, 
		Playing, 
		UnKnown,
	}



	/// <summary>
	/// GiveBackAudioInfo turns this value into the clip duration plus the play delay plus 0.1
	/// seconds.
	/// </summary>
	public const float DefaultLifeTime = -1; // 音効結束後播放時間
	public const float LoopLifeTime = -2; // 音效永遠存在
	/// <summary>
	/// Only the low 16 bits of a weight are read. Zero puts a name in the long-lived list, any
	/// other value in the short-lived one (see AddWeightKey).
	/// </summary>
	public const int DefaultAudioWeight = 10;
	public const int PlayerAudioWeight = 1;
	public const int UserAudioWeight = 0;
	public const int NpcAudioWeight = 3;
	/// <summary>
	/// Mask used in AddWeightKey. For example, DefaultAudioWeight 10 masks to 10, which is nonzero,
	/// while UserAudioWeight 0 masks to 0.
	/// </summary>
	private const int AudioTypeWeightFilter = 0x0000ffff;
	public const int HightRightWeight = 0x00ff0000;
	public const int LowRightWeight = 0x00000000;
	private const int AudioRightWeightFilter = 0x0fff0000;

	/// <summary>
	/// Built through Singleton&lt;AudioManager&gt;. Init runs here, and any later Init call returns
	/// at once.
	/// </summary>
	public AudioManager()
	{
		Init();
	}

    /// <summary>
    /// Keyed by GameObject name and holds silenced sound objects for reuse. Evicted objects reach
    /// ReleaseAudioGameObject through audioReleaser.
    /// </summary>
    private ObjectCachePool audioCachePool = null;
    private ObjectCachePool.CacheReleaser audioReleaser = null;
    /// <summary>
    /// Maps a sound name to its asset-bundle path, filled from the JSON object in Audio.config.
    /// </summary>
    private Dictionary<string, string> ResourcePathMap = new Dictionary<string, string>();
    /// <summary>
    /// Persistent root that holds the scene music source and every silenced pooled object.
    /// </summary>
    private Transform audioMounter = null;
    private AudioSource mSceneAudioSource = null;
    /// <summary>
    /// Clip streaming from mSceneAudioWWW, held until it can play and then moved into
    /// mSceneAudioSource.
    /// </summary>
    private AudioClip mLoadingClip = null;
    private TSceneAudioStatus mSceneAudioStatus = TSceneAudioStatus.NeedInit;
    private WWW mSceneAudioWWW = null;
    /// <summary>
    /// Sounds counting down to release. Each entry pairs an AudioInof with its remaining seconds.
    /// </summary>
    private List<Audio2Remove> AudioToRemoveList = null;
    private ObjectPool infoPool = null;
    private ObjectPool audio2RemovePool = null;
	/// <summary>
	/// Volume in 0..1 given to each AudioInof at creation. Changing it does not affect sounds
	/// already created.
	/// </summary>
	private float mAudioVolume = 0;
    private bool isInited = false;
    /// <summary>
    /// Inactive template objects by name, cloned when the cache has no free object.
    /// </summary>
    private Dictionary<string, GameObject> AudioTempleteMap = new Dictionary<string, GameObject>();
    private Vector3 tempVect3 = Vector3.zero;
    /// <summary>
    /// Names whose masked weight is zero. Their templates survive ClearAllCache unless it is asked
    /// to clear them too.
    /// </summary>
    private List<string> mHighRightKey = new List<string>();
    /// <summary>
    /// Names with a nonzero masked weight. ClearAllCache always drops their templates.
    /// </summary>
    private List<string> mLowRightKey = new List<string>();
    /// <summary>
    /// Objects waiting for GameObject.Destroy. Update destroys one per call, and ClearAllCache
    /// destroys all of them.
    /// </summary>
    private List<GameObject> mAudioToDestroy = new List<GameObject>();
    #endregion

    #region Public Methods
    /// <summary>
    /// Builds the pools, the mounter and the music source, reads the path config, finds the UI
    /// sound source and hooks scene-load events. The UI source is looked up only here, so UI sounds
    /// stay silent if that camera does not exist yet.
    /// </summary>
    public void Init()
    {
        if (isInited)
        {
            return;
        }

        audioReleaser = new ObjectCachePool.CacheReleaser();
        audioReleaser.RegisterRelease(new ObjectCachePool.CacheReleaser.ReleaseCacheHandle(ReleaseAudioGameObject));
        // Objects the pool evicts come back through ReleaseAudioGameObject, which only queues them
        // for destruction.
        audioCachePool = new ObjectCachePool(audioReleaser, 128, 256);
        GameObject go = new GameObject("AudioMounter");
        // Children of this root, including the pooled sounds that QuietGameObject parents here,
        // persist across scene loads.
        GameObject.DontDestroyOnLoad(go);
        audioMounter = go.transform;
        audioMounter.position = Vector3.zero;
        audioMounter.localScale = Vector3.one;
        audioMounter.rotation = Quaternion.identity;

        go = new GameObject("Scene Music");
        go.transform.parent = audioMounter;
        go.transform.localPosition = Vector3.zero;
        GameObject.DontDestroyOnLoad(go);
        mSceneAudioSource = go.AddComponent<AudioSource>();
        // Looping is done by OnUpdateSceneMusic, which calls Play again whenever the source has
        // stopped while the status is Playing.
        mSceneAudioSource.loop = false;
        mSceneAudioStatus = TSceneAudioStatus.NeedInit;
        AudioToRemoveList = new List<Audio2Remove>();
        infoPool = new ObjectPool();
        infoPool.Initialize(typeof(AudioInof), null, 20, 500);
        audio2RemovePool = new ObjectPool();
        audio2RemovePool.Initialize(typeof(Audio2Remove), null, 20, 500);
        // GetAudioResourcePath reloads the config later if the map is still empty.
        LoadConfPath();

        GameObject uiGo = GameObject.Find("/GUI/UI Root/Camera");
        if (null != uiGo)
        {
            mUIAudioSource = uiGo.GetComponent<AudioSource>();
        }

        // Scene start clears the music and scene end loads the new scene's music. The status is
        // still NeedInit, so Update keeps calling LoadSceneAudio until a scene exists.
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GELoadSceneEnd, LoadSceneAudio);
        RealSingleton<ClientEventManager>.Instance.AddProcessFunction(Common.GameEventID.GELoadSceneStar, UnLoadSceneAudio);
        mAudioVolume = 1.0f;
        isInited = true;
    }

    /// <summary>
    /// Replaces the whole map from the config. When the config is missing, the previous map is
    /// kept.
    /// </summary>
    private void LoadConfPath()
    {
        TextFileHolder hold = ResourceConfigManager.instance.GetConfig("Audio.config");
        if (hold == null)
        {
            return;
        }

        ResourcePathMap = JsonMapper.ToObject<Dictionary<string, string>>(hold.bin);
    }

    /// <summary>
    /// The enum's integer value is used directly as a weight, so AddWeightKey sorts it by its low
    /// 16 bits.
    /// </summary>
    public int GetEntityTypeFxWeight(EntityType type)
    {
        return (int)type;
    }

    /// <summary>
    /// Records the weight, then starts a load whose completion stores a template. The default
    /// weight 0 puts the name in the high list, so ClearAllCache(false) keeps the template.
    /// </summary>
    public void PreLoadTemplate(string name, int audioWeight = 0)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        AddWeightKey(name, audioWeight);
        LoadResource(name, null);
    }

    /// <summary>
    /// Always chains DelegateAddTemplete onto the caller's handler, so every finished load also
    /// tries to store a template. An instance is returned only when the asset is already done
    /// without error. Otherwise, and for an unknown name, the result is null.
    /// </summary>
    private GameObject LoadResource(string name, AssetEx.LoadComplete loadCompleteHandle)
    {
        string audioResPath = GetAudioResourcePath(name);
        if (loadCompleteHandle != null)
        {
            loadCompleteHandle += new AssetEx.LoadComplete(DelegateAddTemplete);
        }
        else
        {
            loadCompleteHandle = new AssetEx.LoadComplete(DelegateAddTemplete);
        }

        if (string.IsNullOrEmpty(audioResPath))
        {
            return null;
        }
        
        AssetEx asset = AssetManager.instance.GetAsset(audioResPath, loadCompleteHandle, AssetEx.AssetType.AssetType_AssetBundle, AssetPRI.DownloadPRI_Low);
        if (asset != null && string.IsNullOrEmpty(asset.error) && asset.isDone)
        {
            UnityEngine.Object ino = asset.Instantiate();
            if (ino == null)
            {
                return null;
            }

            GameObject ret = ino as GameObject;
            return ret;
        }
        return null;
    }

    /// <summary>
    /// Makes a fresh instance for the template map. An instance without an AudioSource, or one
    /// whose name is already a template, is queued for destruction instead.
    /// </summary>
    private void DelegateAddTemplete(AssetEx assetSO)
    {
        if (assetSO == null)
        {
            return;
        }
        GameObject temp = assetSO.Instantiate() as GameObject;
        if (temp == null)
        {
            return;
        }

        if (temp.audio == null)
        {
            PushAudioToDestroy(temp);
            return;
        }

        if (AddTemplate(temp) == false)
        {
            PushAudioToDestroy(temp);
        }
    }

    /// <summary>
    /// Returns false for a null object, an object without an AudioSource, or a duplicate name.
    /// Otherwise it silences the object under the mounter and stores it by its current name.
    /// </summary>
    private bool AddTemplate(GameObject template)
    {
        if (template != null && template.audio != null)
        {
            if (AudioTempleteMap.ContainsKey(template.name))
            {
                return false;
            }
            QuietGameObject(ref template);
            AudioTempleteMap.Add(template.name, template);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null when no template exists. The clone is renamed to the requested name because
    /// GameObject.Instantiate appends "(Clone)", and the cache is keyed by go.name when the object
    /// is given back.
    /// </summary>
    private GameObject CloneFromTemplate(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        GameObject template = null;
        GameObject clone = null;
        if (AudioTempleteMap.TryGetValue(name, out template))
        {
            clone = GameObject.Instantiate(template) as GameObject;
            if (clone != null)
            {
                clone.name = name;
            }
        }

        return clone;
    }

    /// <summary>
    /// A name moves only from the low list to the high list, never back. Example: a first call with
    /// weight 10 puts the name in mLowRightKey, a later call with 0 moves it to mHighRightKey, and
    /// any further call leaves it there.
    /// </summary>
    private void AddWeightKey(string name, int weight)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        int checkWeight = weight & AudioTypeWeightFilter;
        if (mHighRightKey.Contains(name) || mLowRightKey.Contains(name))
        {

            if (checkWeight == LowRightWeight)
            {
                if (mLowRightKey.Contains(name))
                {
                    // 原為低權限 但入池時為初權限
                    mLowRightKey.Remove(name);
                    mHighRightKey.Add(name);
                }
                else
                {
                    return;      // 原為高權限 現為初權限 則不改變
                }
            }
            else
            {
                if (mHighRightKey.Contains(name))
                {
                    return;      // 原為高權限 現為高權限 則不改變
                }
                else
                {
                    return;      // 原為初權限 現為高權限 則不改變
                }
            }

        }
        else
        {
            // 入池時為初權限
            if (checkWeight == LowRightWeight)
            {
                mHighRightKey.Add(name);
            } // 入池時為低權限
            else
            {
                mLowRightKey.Add(name);
            }
        }
    }


    /// <summary>
    /// 使AudioObject進入靜默狀態
    /// </summary>
    private void QuietGameObject(ref GameObject obj)
    {
        if (obj != null)
        {
            // Deactivating stops any playing source. Parenting under audioMounter keeps the object
            // across scene loads, and the transform reset gives a reused object a known starting
            // state.
            obj.SetActive(false);
            obj.transform.parent = audioMounter;
            tempVect3.Set(0, 0, 0);
            obj.transform.localPosition = tempVect3;
            obj.transform.rotation = Quaternion.identity;
            tempVect3.Set(1f, 1f, 1f);
            obj.transform.localScale = tempVect3;
        }
    }

    /// <summary>
    /// 使AudioObject可以重新使用
    /// </summary>
    private void RecoverGameObject(ref GameObject obj, Vector3 pos)
    {
        if (obj != null)
        {
            // Unparenting first makes pos a world position and leaves the object at the root,
            // which Cast needs for DontDestroyOnLoad.
            obj.transform.parent = null;
            obj.transform.position = pos;
            // 如果是真的物件 有可能是fx 
            obj.SetActive(true);
            // Activation must not start the sound, so play-on-awake is turned off and any play is
            // stopped. AudioInof.PlayAudio starts it later.
            if (obj.audio != null)
            {
                obj.audio.playOnAwake = false;
                obj.audio.Stop();
            }
        }
    }

    /// <summary>
    /// An unknown name returns null because TryGetValue writes null into path on a miss. Only an
    /// empty input returns string.Empty, and LoadResource's string.IsNullOrEmpty check covers both
    /// cases.
    /// </summary>
    public string GetAudioResourcePath(string resourceName)
    {
        if (string.IsNullOrEmpty(resourceName))
        {
            return string.Empty;
        }
        string path = string.Empty;
        if (ResourcePathMap == null || ResourcePathMap.Count == 0)
        {
            LoadConfPath();
        }
        if (ResourcePathMap != null)
        {
            ResourcePathMap.TryGetValue(resourceName, out path);
        }
        return path;
    }

    /// <summary>
    /// Called through the cache pool's releaser. Objects are queued rather than destroyed
    /// immediately.
    /// </summary>
    private void ReleaseAudioGameObject(object obj)
    {
        GameObject go = obj as GameObject;
        if (go != null)
        {
            PushAudioToDestroy(go);
        }
    }

    /// <summary>
    /// Drops templates and cached objects of low-list names and forgets those names. It then
    /// shrinks each high-list cache by its free count while keeping those templates.
    /// </summary>
    private void UnLoadAudioResource(ClientEvent eve)
    {
        for (int i = 0; i < mLowRightKey.Count; ++i)
        {
            string name = mLowRightKey[i];
            GameObject template = null;
            if (AudioTempleteMap.TryGetValue(name, out template))
            {
                PushAudioToDestroy(template);
                AudioTempleteMap.Remove(name);
            }
            audioCachePool.ClearCache(name);
        }
        mLowRightKey.Clear();

        for (int i = 0; i < mHighRightKey.Count; ++i)
        {
            audioCachePool.ShrinkCache(mHighRightKey[i], audioCachePool.GetFreeCacheCount(mHighRightKey[i]));
        }
    }

    /// <summary>
    /// Empties every cache and drops low-list templates, plus high-list templates when asked. It
    /// then destroys every queued object at once instead of one per Update. Templates leave
    /// AudioTempleteMap before destruction, so CloneFromTemplate cannot pick them up.
    /// </summary>
    public void ClearAllCache(bool clearHighWeightResource = false)
    {

        audioCachePool.ClearAllCache();

        for (int i = 0; i < mLowRightKey.Count; ++i)
        {
            string name = mLowRightKey[i];
            GameObject template = null;
            if (AudioTempleteMap.TryGetValue(name, out template))
            {
                PushAudioToDestroy(template);
                AudioTempleteMap.Remove(name);
            }
        }
        mLowRightKey.Clear();

        if (clearHighWeightResource)
        {
            for (int i = 0; i < mHighRightKey.Count; ++i)
            {
                string name = mHighRightKey[i];
                GameObject template = null;
                if (AudioTempleteMap.TryGetValue(name, out template))
                {
                    PushAudioToDestroy(template);
                    AudioTempleteMap.Remove(name);
                }
            }
            mHighRightKey.Clear();
        }

        int removeCount = mAudioToDestroy.Count;
        for (int i = removeCount - 1; i >= 0; i--)
        {
            GameObject audio = mAudioToDestroy[i];
            if (audio != null)
            {
                GameObject.Destroy(audio);
            }
        }
        mAudioToDestroy.Clear();
    }

    /// <summary>
    /// The Contains check keeps an object from being queued, and so destroyed, twice.
    /// </summary>
    private void PushAudioToDestroy(GameObject go)
    {
        if (!mAudioToDestroy.Contains(go))
        {
            mAudioToDestroy.Add(go);
        }
    }

    /// <summary>
    /// Takes from the end, so the most recently queued object is destroyed first.
    /// </summary>
    private GameObject PopAudioToDestroy()
    {
        GameObject temp = null;
        if (mAudioToDestroy.Count > 0)
        {
            temp = mAudioToDestroy[mAudioToDestroy.Count - 1];
            mAudioToDestroy.RemoveAt(mAudioToDestroy.Count - 1);
        }
        return temp;
    }

    public bool IsAudioListening()
    {
        return !AudioListener.pause;
    }

    public void SwitchAudio(bool switcher)
    {
        AudioListener.pause = !switcher;
    }

    public float GetListenerVolume()
    {
        return AudioListener.volume;
    }

    /// <summary>
    /// Zero or less pauses the listener and leaves AudioListener.volume unchanged. A later positive
    /// value sets the volume, but the listener stays paused until SwitchAudio(true) is called.
    /// Values above 1 are clamped to 1.
    /// </summary>
    public void SetListenerVolume(float volume)
    {
        if (volume <= 0)
        {
            SwitchAudio(false);
        }
        else if (volume > 1.0)
        {
            AudioListener.volume = 1.0f;
        }
        else
        {
            AudioListener.volume = volume;
        }
    }

    public float GetAudioVolume()
    {
        return mAudioVolume;
    }

    public float GetSceneMusicVolume()
    {
        float volume = 0; 
        if (mSceneAudioSource != null)
        {
            volume = mSceneAudioSource.volume;
        }
        return volume;
    }

    /// <summary>
    /// Clamped to 0..1 and used only for AudioInof objects created afterwards in CreateAudioInfo.
    /// </summary>
    public void ChangeAudioVolume(float volume)
    {
        if (volume < 0)
        {
            volume = 0;
        }

        if (volume > 1)
        {
            volume = 1;
        }

        mAudioVolume = volume;
    }

    /// <summary>
    /// Clamped to 0..1 and written straight to the music source, so it changes the current track.
    /// </summary>
    public void ChangeSceneMusicVolume(float volume)
    {
        if (volume < 0)
        {
            volume = 0;
        }

        if (volume > 1)
        {
            volume = 1;
        }

        if (mSceneAudioSource != null)
        {
            mSceneAudioSource.volume = volume;
        }
    }

    /// <summary>
    /// Counts each pending sound down by deltaTime. An expired sound is detached, silenced, and
    /// then queued for destruction if it was a placeholder or cached under its name otherwise. Its
    /// info and entry go back to their pools. Afterwards at most one queued object is destroyed,
    /// and the scene music advances last.
    /// </summary>
    public void Update(float deltaTime)
    {
        for (int i = 0; i < AudioToRemoveList.Count; ++i)
        {
            Audio2Remove rm = AudioToRemoveList[i];
            if (rm == null)
            {
                AudioToRemoveList.RemoveAt(i);
                continue;
            }
            else
            {
                rm.RemainTime -= deltaTime;
                if (rm.RemainTime > 0)
                {
                    continue;
                }
                else
                {
                    AudioToRemoveList.RemoveAt(i); // remove to pool
                    --i;
                    AudioInof inf = rm.Instance;
                    if (inf != null)
                    {
                        // The flag is read from the info before UnCast detaches the object.
                        bool needDestroy = inf.UsingFakeGameObject;
                        GameObject go = inf.UnCast();
                        if (go != null)
                        {
                            QuietGameObject(ref go);
                            if (needDestroy)
                            {
                                PushAudioToDestroy(go);     // 假物件語音的ResourceItem需要即時釋放
                            }
                            else
                            {
                                // The cache key is the object name, which CloneFromTemplate set to
                                // the sound name.
                                audioCachePool.AddCache(go.name, go);
                            }
                        }
                        // The pools identify rented objects by hash code, so the same instance
                        // must be given back.
                        infoPool.GiveBackObject(inf.GetHashCode());
                    }
                    audio2RemovePool.GiveBackObject(rm.GetHashCode());
                }
            }
        }

        GameObject willDestroy = PopAudioToDestroy();
        if (willDestroy != null)
        {
            GameObject.Destroy(willDestroy);
        }

        // 場景音樂播放更新
        OnUpdateSceneMusic(deltaTime);
    }

    /// <summary>
    /// Drives the cache pool separately from Update, and its evictions reach
    /// ReleaseAudioGameObject.
    /// </summary>
    public void PoolUpdate()
    {
        if (audioCachePool != null)
        {
            audioCachePool.Update();
        }
    }

    /// <summary>
    /// If no cached object, template clone or loaded instance is found, an empty placeholder with
    /// no AudioSource is marked fake. The pending load's OnLoadGameObjectComplete later swaps the
    /// real object in. The caller holds the info until GiveBackAudioInfo.
    /// </summary>
    public AudioInof CreateAudioInfo(string name, Vector3 pos, int audioWeight = DefaultAudioWeight)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        // The weight is recorded on every request, even when no object is found.
        AddWeightKey(name, audioWeight);

        AudioInof info = infoPool.RentObject() as AudioInof;
        if (info != null)
        {
            info.Name = name;
            GameObject audioGo = audioCachePool.TryHitCache(name) as GameObject;
            if (audioGo == null)
            {
                // check if there is a template
                audioGo = CloneFromTemplate(name);
                if (audioGo == null)
                {
                    audioGo = LoadResource(name, info.OnLoadGameObjectComplete);
                }
            }
            
            if (audioGo != null)
            {
                RecoverGameObject(ref audioGo, pos);
                info.Cast(audioGo);
                info.UsingFakeGameObject = false;
                info.CreateAudio();
            }
            else
            {
                audioGo = new GameObject("Fake Audio GameObject");
                RecoverGameObject(ref audioGo, pos);
                info.Cast(audioGo);
                // Must be set before CreateAudio so the placeholder gets the 5-second Duration.
                info.UsingFakeGameObject = true;
                info.CreateAudio();
            }
            // Applied after CreateAudio because the setter also writes the volume into the source
            // that CreateAudio found.
            info.AudioVolume = mAudioVolume;
        }

        return info;
    }

    /// <summary>
    /// Delay is still 0 here, so with DefaultLifeTime a 2.0-second clip is released after 2.1
    /// seconds. The caller still has to call PlayAudio on the returned info.
    /// </summary>
    public AudioInof CreateAudioInfoWithLifeTime(string name, Vector3 pos, float lifeTime, int audioWeight = DefaultAudioWeight)
    {
        AudioInof info = CreateAudioInfo(name, pos, audioWeight);
        if (info != null)
        {
            GiveBackAudioInfo(info, lifeTime);
        }
        return info;
    }
 
    /// <summary>
    /// 音效退回系統 並歸入池中
    /// </summary>
    public void GiveBackAudioInfo(AudioInof info, float removeDelay = 0f)
    {
        if (info == null)
        {
            return;
        }

        // Example: Duration 2.5 and Delay 0.5 give 3.1 seconds. Any other value is used as given,
        // and a value of zero or less expires on the next Update.
        if (removeDelay == DefaultLifeTime)
        {
            removeDelay = info.Duration + info.Delay + 0.1f;
        }

        // An info that is already pending only has its timer replaced, so it is never listed
        // twice.
        for (int i = 0; i < AudioToRemoveList.Count; ++i)
        {
            if (AudioToRemoveList[i].Instance == info)
            {
                AudioToRemoveList[i].RemainTime = removeDelay;
                return;
            }
        }
        // If no entry can be rented, the info is released here at once, much as Update releases
        // expired entries.
        Audio2Remove rm = audio2RemovePool.RentObject() as Audio2Remove;
        if (rm != null)
        {
            rm.Instance = info;
            rm.RemainTime = removeDelay;
            AudioToRemoveList.Add(rm);
        }
        else
        {
            bool needDestroy = info.UsingFakeGameObject;
            GameObject go = info.UnCast();
            if (go != null)
            {
                if (needDestroy)
                {
                    PushAudioToDestroy(go);     // 假物件語音的ResourceItem需要即時釋放
                }
                else
                {
                    QuietGameObject(ref go);
                    audioCachePool.AddCache(go.name, go);
                }
            }
            infoPool.GiveBackObject(info.GetHashCode());
        }
    }

    /// <summary>
    /// Forwards the info pool's status check for this info's hash code. OnLoadGameObjectComplete
    /// uses the result to choose between caching a late-loaded object and placing it in the info.
    /// </summary>
    public bool CheckInfoStatus(AudioInof info)
    {
        if (info == null)
        {
            return false;
        }
        return infoPool.CheckObjectStatus(info.GetHashCode());
    }

    /// <summary>
    /// Rejects objects without an AudioSource. Accepted objects are silenced and cached under their
    /// own name, and the pool's result is returned.
    /// </summary>
    public bool AddAudioCache(GameObject audioObj)
    {
        if (audioObj == null || audioObj.audio == null)
        {
            return false;
        }
        QuietGameObject(ref audioObj);
        return audioCachePool.AddCache(audioObj.name, audioObj);
    }
    #endregion

    #region SceneMusic
    /// <summary>
    /// Returns early until a scene exists, which leaves the status NeedInit so OnUpdateSceneMusic
    /// retries on the next Update. Any earlier download is dropped first.
    /// </summary>
    private void LoadSceneAudio(ClientEvent eve)
    {
        if (SceneManager.GetInstance() == null
            || SceneManager.GetInstance().mScene == null)
        {
            return;
        }
        // play scene music 
        if (mSceneAudioWWW != null)
        {
            // 隨著場景跳轉時自動停止播放背景音樂
            UnLoadSceneAudio(null);
        }
        string sceneMusicPath = SceneManager.GetInstance().mScene.GetSceneMusicConf();
        if (string.IsNullOrEmpty(sceneMusicPath))
        {
            return;
        }
        mSceneAudioWWW = new WWW(StreamingLoader.Instance().BasePath() + sceneMusicPath);
        if (mSceneAudioWWW != null)
        {
            // Runs right after the download is created, so the clip is taken while it is still
            // streaming. OnUpdateSceneMusic then waits for isReadyToPlay.
            OnLoadSceneAudio(mSceneAudioWWW);
        }
    }

    /// <summary>
    /// Stops the download, clears the clip and sets status Empty, so Update does nothing until the
    /// next LoadSceneAudio.
    /// </summary>
    public void UnLoadSceneAudio(ClientEvent eve = null)
    {
        if (mSceneAudioWWW != null)
        {
            mSceneAudioWWW.Dispose();
            mSceneAudioWWW = null;
        }
        mLoadingClip = null;

        if (mSceneAudioSource != null)
        {
            mSceneAudioStatus = TSceneAudioStatus.Empty;
            mSceneAudioSource.clip = null;
        }
    }

    /// <summary>
    /// Playing replays the clip whenever the source has stopped. ResourceReady moves the clip into
    /// the source once it can play. NeedInit keeps calling LoadSceneAudio.
    /// </summary>
    private void OnUpdateSceneMusic(float delatTime)
    {
        if (mSceneAudioSource == null)
        {
            return;
        }

        if (mSceneAudioStatus == TSceneAudioStatus.Playing)
        {
            if (!mSceneAudioSource.isPlaying)
            {
                PlaySceneMusic();
            }
        }
        else if (mSceneAudioStatus == TSceneAudioStatus.ResourceReady)
        {
            if (mLoadingClip == null)
            {
                return;
            }

            if (!mLoadingClip.isReadyToPlay)
            {
                return;
            }

            // Setting the status and clearing mLoadingClip before Play makes this branch run once
            // per loaded clip.
            mSceneAudioStatus = TSceneAudioStatus.Playing;
            mSceneAudioSource.clip = mLoadingClip;
            mLoadingClip = null;
            PlaySceneMusic();
        }
        else if (mSceneAudioStatus == TSceneAudioStatus.NeedInit)
        {
            LoadSceneAudio(null);
        }
        return;
    }

    private void OnLoadSceneAudio(WWW audioWWW)
    {
        if (audioWWW == null)
        {
            return;
        }
        // Requests a 2D streamed clip before the download completes. A null clip leaves the status
        // unchanged.
        AudioClip clip = audioWWW.GetAudioClip(false, true);
        if (clip == null)
        {
            return;
        }
        if (mSceneAudioSource != null)
        {
            mSceneAudioStatus = TSceneAudioStatus.ResourceReady;
            mLoadingClip = clip;
        }
    }

    private void PlaySceneMusic()
    {
        if (mSceneAudioSource == null
            || mSceneAudioSource.clip == null)
        {
            return;
        }
        mSceneAudioSource.Play();
    }
    #endregion

    #region UI audio
    /// <summary>
    /// AudioSource on the UI camera, found in Init. All UI sounds share it, so a new one replaces
    /// the clip of one that is playing.
    /// </summary>
    private AudioSource mUIAudioSource = null;
    /// <summary>
    /// Uses the clip of a scene object found by GameObject.Find with this name. If no such object
    /// exists, the sound is loaded from its configured path and played once it has loaded.
    /// </summary>
    public void PlayAudioSimple(string audioName)
    {
        GameObject go = GameObject.Find(audioName);
        if (null != go)
        {
            PlayAudioSimple(go);
        }
        else
        {
            AssetManager.instance.GetAsset(GetAudioResourcePath(audioName), LoadUIAudioComplete, AssetPRI.DownloadPRI_Plain);
        }
    }

    private void LoadUIAudioComplete(AssetEx asset)
    {
        GameObject go = asset.Instantiate() as GameObject;
        PlayAudioSimple(go);
    }

    /// <summary>
    /// Copies only the clip, so volume and other settings come from the UI source.
    /// </summary>
    private void PlayAudioSimple(GameObject go)
    {
        if (null == go || null == mUIAudioSource)
        {
            return;
        }
        AudioSource gameObjectAudio = go.GetComponent<AudioSource>();
        if (null != gameObjectAudio)
        {
            mUIAudioSource.clip = gameObjectAudio.clip;
            mUIAudioSource.Play();
        }
    }
    #endregion

    #region Nested Classes
    /// <summary>
    /// Wraps one sound object and its AudioSource, and records the play state so a placeholder can
    /// be replaced and resume with the same loop and delay. CreateAudio must run after Cast to pick
    /// up the source and duration.
    /// </summary>
    public class AudioInof : Instance
    {
        /// <summary>
        /// mAudioSource : 非公用的audio物件，由create產生獨立的Audio source
        /// </summary>
        public float StartDate = 0;
        private AudioSource mAudioSource;
        /// <summary>
        /// Seconds: clip length, 5 for a placeholder, 0 without a clip. GiveBackAudioInfo uses it
        /// for DefaultLifeTime.
        /// </summary>
        public float Duration = 0;
        private bool mIsUsingFakeObject = false;
        /// <summary>
        /// Set by PlayAudio even before a source exists, so a late-loaded object can start playing.
        /// </summary>
        private bool mIsPlaying = false;
        private bool mLoop = false;
        private string mName;
        private float mDelay = 0;
        private float mAudioVolume = 1.0f;

        public AudioInof()
        {
            Clear();
        }

        public string Name
        {
            get
            {
                return mName;
            }

            set
            {
                mName = value;
            }
        }

        public bool UsingFakeGameObject
        {
            get
            {
                return mIsUsingFakeObject;
            }
            set
            {
                mIsUsingFakeObject = value;
            }
        }

        public bool Loop
        {
            get
            {
                return mLoop;
            }
        }

        public float Delay
        {
            get
            {
                return mDelay;
            }
        }

        /// <summary>
        /// Clamped to 0..1 and pushed to the current source at once.
        /// </summary>
        public float AudioVolume
        {
            get
            {
                return mAudioVolume;
            }
            set
            {
                float v = value;
                if (v < 0)
                {
                    v = 0;
                }
                if (v > 1.0f)
                {
                    v = 1.0f;
                }
                mAudioVolume = v;
                if (mAudioSource != null)
                {
                    mAudioSource.volume = mAudioVolume;
                }
            }
        }

        /// <summary>
        /// Reset and the constructor both call Clear, returning every field to its default.
        /// </summary>
        public override void Reset()
        {
            Clear();
        }

        public override void Dispose()
        {

        }

        /// <summary>
        /// Drops the source reference without stopping it. The manager releases the object itself
        /// through UnCast.
        /// </summary>
        public void Clear()
        {
            Name = string.Empty;
            Duration = 0;
            StartDate = 0;
            mAudioSource = null;
            mIsPlaying = false;
            mIsUsingFakeObject = false;
            mLoop = false;
            mDelay = 0;
            mAudioVolume = 1.0f;
        }

        public void StopAudio()
        {
            mIsPlaying = false;
            if (mAudioSource != null)
            {
                mAudioSource.Stop();
            }
        }

        /// <summary>
        /// Loop and delay are recorded before the source is touched so they can be replayed later.
        /// Volume is reapplied on every call. A delay of zero or less plays now, and otherwise
        /// PlayDelayed waits that many seconds.
        /// </summary>
        public void PlayAudio(bool isLoop = false, float delay = 0)
        {
            mIsPlaying = true;
            mLoop = isLoop;
            mDelay = delay;
            if (mAudioSource != null)
            {
                if (isLoop)
                {
                    mAudioSource.loop = true;
                }
                else
                {
                    mAudioSource.loop = false;
                }

                mAudioSource.volume = mAudioVolume;
                if (delay <= 0)
                {
                    mAudioSource.Play();
                }
                else
                {
                    mAudioSource.PlayDelayed(delay);
                }
            }
        }

        public bool IsPlaying()
        {
            return mIsPlaying;
        }

        /// <summary>
        /// The placeholder case needs UsingFakeGameObject to be set before this runs.
        /// </summary>
        public void CreateAudio()
        {
            if (InstanceObject != null)
            {
                mAudioSource = InstanceObject.audio;
                InstanceObject.SetActive(true);
                if (mAudioSource != null && mAudioSource.clip != null)
                {
                    Duration = mAudioSource.clip.length;
                }
                else if (mIsUsingFakeObject)
                {
                    Duration = 5;
                }
                else
                {
                    Duration = 0;
                }
            }
        }

        /// <summary>
        /// DontDestroyOnLoad applies only to root objects, and RecoverGameObject unparents the
        /// object before Cast.
        /// </summary>
        public override void Cast(GameObject go, bool destroyOldObject = true)
        {
            base.Cast(go, destroyOldObject);
            GameObject.DontDestroyOnLoad(go);
        }

        public override GameObject UnCast()
        {
            return base.UnCast();
        }

        /// <summary>
        /// Zero local offset makes the sound move with the given transform.
        /// </summary>
        public void Follow(Transform parent)
        {
            if (InstanceObject != null)
            {
                InstanceObject.transform.parent = parent;
                InstanceObject.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// With keepPos false, the detached object moves to the world origin.
        /// </summary>
        public void UnFollow(bool keepPos = true)
        {
            if (InstanceObject != null)
            {
                InstanceObject.transform.parent = null;
                if (!keepPos)
                {
                    InstanceObject.transform.position = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Does nothing once the info holds a real object, or when the load failed. If the pool
        /// check returns true, the loaded object is cached. Otherwise it replaces the placeholder,
        /// which is destroyed, and the sound resumes if PlayAudio had been called.
        /// </summary>
        public void OnLoadGameObjectComplete(AssetEx assetSO)
        {
            if (!mIsUsingFakeObject)
            {
                return;
            }

            if (assetSO == null || !string.IsNullOrEmpty(assetSO.error))
            {
                return;
            }

            GameObject go = assetSO.Instantiate() as GameObject;
            if (go == null)
            {
                return;
            }

            if (go.audio == null)
            {
                GameObject.Destroy(go);
                return;
            }

            if (Singleton<AudioManager>.GetInstance().CheckInfoStatus(this))
            {
                if (!Singleton<AudioManager>.GetInstance().AddAudioCache(go))
                {
                    GameObject.Destroy(go);
                }
            }
            else
            {
                GameObject oldGameObject = ReplaceInstanceObject(go);
                GameObject.DontDestroyOnLoad(go);
                if (oldGameObject != null)
                {
                    GameObject.Destroy(oldGameObject);
                }
                CreateAudio();
                // Cleared only after CreateAudio, and it makes any later completion return early.
                mIsUsingFakeObject = false;
                if (mIsPlaying)
                {
                    PlayAudio(mLoop, mDelay);
                }
            }
        }
    }

    /// <summary>
    /// Countdown entry for Update: RemainTime loses deltaTime on each call, and the Instance is
    /// released at zero or less.
    /// </summary>
    public class Audio2Remove : IDisposable, IPooledObjSupporter
    {
        public AudioInof Instance;
        public float RemainTime;
        public Audio2Remove()
        { }

        public void Reset()
        {
            Instance = null;
            RemainTime = 0;
        }

        public void Dispose()
        {

        }
    }
    #endregion
}
