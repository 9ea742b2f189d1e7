// Stand-in for the Unity engine's yield instructions (UnityEngine): Coroutine, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, CustomYieldInstruction and AsyncOperation; HeadlessEngine resumes coroutines on them.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil;
        public WaitForSecondsRealtime(float time) { m_WaitUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    /// <summary>A running coroutine (returned by StartCoroutine; can be yielded to wait for it).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Coroutines.WaitKind m_Kind;
        internal int m_WaitFrame;
        internal float m_WaitUntilTime;
        internal object m_WaitObject;

        internal Coroutine() { }
    }

    /// <summary>Progress of an asynchronous engine operation (level load, bundle load...).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        /// <summary>
        /// In this stub priority is only an auto-property that the class itself never reads; in
        /// Unity it sets the order in which pending asynchronous operations are carried out.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; }

        public AsyncOperation() { allowSceneActivation = true; }

        internal void Complete() { m_Progress = 1f; m_IsDone = true; }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        internal Object[] m_AllAssets;
        public Object asset { get { return m_Asset; } }
        public Object[] allAssets { get { return m_AllAssets; } }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;
        public AssetBundle assetBundle { get { return m_AssetBundle; } }
    }
}
