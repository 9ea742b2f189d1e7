/*
 * Unloads the engine's unused resources between scenes: StartUnLoadResourceInPool starts the
 * unload, GetUnLoadAsyc gives its progress, and the registered handler runs once it has finished.
 * Lives on the "PoolManager" object, created on first use.
 */
using UnityEngine;

namespace FenteDex
{
    /// <summary>
    /// A MonoBehaviour so that Update can poll the unload operation each frame; there is one
    /// handler slot, and registering again replaces the earlier handler.
    /// </summary>
    public class PoolManager : MonoBehaviour
    {
        public delegate void UnLoadAssetsComplete();

        private static PoolManager mInstance = null;

        private AsyncOperation mUnLoadAsync = null;
        private UnLoadAssetsComplete mUnLoadComplete = null;

        public static PoolManager Instance
        {
            get
            {
                // Adding the component to a new object yields a working instance on first access;
                // DontDestroyOnLoad keeps it, and any running unload, across scene loads.
                if (mInstance == null)
                {
                    GameObject go = new GameObject("PoolManager");
                    Object.DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<PoolManager>();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// After Init, GetUnLoadAsyc returns null until the next unload starts, and no handler is
        /// pending.
        /// </summary>
        public void Init()
        {
            mUnLoadAsync = null;
            mUnLoadComplete = null;
        }

        /// <summary>
        /// The handler is dropped even when unloadResources is false, so a handler registered
        /// before this call is not run.
        /// </summary>
        public void ClearAllCache(bool unloadResources)
        {
            mUnLoadComplete = null;
            if (unloadResources)
            {
                mUnLoadAsync = Resources.UnloadUnusedAssets();
            }
        }

        public void StartUnLoadResourceInPool()
        {
            mUnLoadAsync = Resources.UnloadUnusedAssets();
        }

        public AsyncOperation GetUnLoadAsyc()
        {
            return mUnLoadAsync;
        }

        public void RegisterUnLoadAssetsComplete(UnLoadAssetsComplete handler)
        {
            mUnLoadComplete = handler;
        }

        public void UnRegisterUnLoadAssetsComplete()
        {
            mUnLoadComplete = null;
        }

        void Update()
        {
            // The handler fires only when one is registered and an unload has been started and is
            // done.
            if (mUnLoadComplete == null || mUnLoadAsync == null || !mUnLoadAsync.isDone)
                return;

            // The slot is cleared before the call so the handler can register a new handler
            // without having it wiped, and the old one runs only once.
            UnLoadAssetsComplete handler = mUnLoadComplete;
            mUnLoadComplete = null;
            handler();
        }
    }
}
