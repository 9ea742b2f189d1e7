// Stand-in for iTween (tweening library for Unity), only the calls the client makes: Hash, ScaleTo and ShakePosition.
// Each call adds an iTween component to the target that waits "delay" seconds, runs for "time" seconds with the
// "easetype" curve (linear, easeInExpo, easeOutExpo; default easeOutExpo), then sends "oncomplete" with
// "oncompleteparams" to "oncompletetarget" (default the target) and removes itself. A scale tween that starts stops
// the scale tweens already running on the object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private enum TweenType
    {
        Scale,
        Shake,
    }

    private static readonly System.Random sRandom = new System.Random();

    private TweenType mType;
    private Hashtable mArgs;
    private float mTime;
    private float mDelay;
    private float mElapsed;
    private bool mStarted;
    private string mEaseType;
    private Vector3 mFrom;
    private Vector3 mTo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            hashTable.Add(args[i], args[i + 1]);
        }
        return hashTable;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenType.Scale);
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenType.Shake);
    }

    /// <summary>
    /// Only the keys time, delay, easetype, scale, amount, x, y, z, islocal, oncomplete,
    /// oncompleteparams and oncompletetarget are read; others that iTween honours, such as
    /// looptype, speed or onstart, are ignored.
    /// </summary>
    private static void Launch(GameObject target, Hashtable args, TweenType type)
    {
        if (target == null || args == null)
            return;
        iTween tween = target.AddComponent<iTween>();
        tween.mType = type;
        tween.mArgs = args;
        tween.mTime = args.Contains("time") ? ToFloat(args["time"]) : 1.0f;
        tween.mDelay = args.Contains("delay") ? ToFloat(args["delay"]) : 0.0f;
        tween.mEaseType = args.Contains("easetype") ? args["easetype"].ToString() : "easeOutExpo";
    }

    void Update()
    {
        if (!mStarted)
        {
            mDelay -= Time.deltaTime;
            if (mDelay > 0.0f)
                return;
            Begin();
        }
        mElapsed += Time.deltaTime;
        float percent = mTime > 0.0f ? Mathf.Clamp01(mElapsed / mTime) : 1.0f;
        Apply(percent);
        if (percent >= 1.0f)
        {
            Complete();
            Destroy(this);
        }
    }

    private void Begin()
    {
        mStarted = true;
        if (mType == TweenType.Scale)
        {
            iTween[] tweens = GetComponents<iTween>();
            for (int i = 0; i < tweens.Length; i++)
            {
                if (tweens[i] != this && tweens[i].mStarted && tweens[i].mType == TweenType.Scale)
                    Destroy(tweens[i]);
            }
            mFrom = transform.localScale;
            mTo = mFrom;
            // Only a Vector3 is taken for "scale", while iTween also accepts a Transform and uses
            // its local scale; a Transform given here fails the cast.
            if (mArgs.Contains("scale"))
                mTo = (Vector3)mArgs["scale"];
            if (mArgs.Contains("x"))
                mTo.x = ToFloat(mArgs["x"]);
            if (mArgs.Contains("y"))
                mTo.y = ToFloat(mArgs["y"]);
            if (mArgs.Contains("z"))
                mTo.z = ToFloat(mArgs["z"]);
        }
        else
        {
            mFrom = IsLocal() ? transform.localPosition : transform.position;
            mTo = Vector3.zero;
            if (mArgs.Contains("amount"))
                mTo = (Vector3)mArgs["amount"];
            if (mArgs.Contains("x"))
                mTo.x = ToFloat(mArgs["x"]);
            if (mArgs.Contains("y"))
                mTo.y = ToFloat(mArgs["y"]);
            if (mArgs.Contains("z"))
                mTo.z = ToFloat(mArgs["z"]);
        }
    }

    private void Apply(float percent)
    {
        if (mType == TweenType.Scale)
        {
            transform.localScale = Vector3.Lerp(mFrom, mTo, Ease(percent));
            return;
        }
        // A shake moves the object randomly within the amount, fading out, and ends where it began.
        Vector3 pos = mFrom;
        if (percent < 1.0f)
        {
            float fade = 1.0f - percent;
            pos.x += mTo.x * fade * RandomSign();
            pos.y += mTo.y * fade * RandomSign();
            pos.z += mTo.z * fade * RandomSign();
        }
        if (IsLocal())
            transform.localPosition = pos;
        else
            transform.position = pos;
    }

    private float Ease(float value)
    {
        switch (mEaseType)
        {
            case "linear":
                return value;
            case "easeInExpo":
                return value <= 0.0f ? 0.0f : Mathf.Pow(2.0f, 10.0f * (value - 1.0f));
            // Any easetype other than linear and easeInExpo falls back to easeOutExpo here, unlike
            // iTween, which has its own curve for each of its many ease types (easeInOutQuad,
            // spring and others).
            default:
                return value >= 1.0f ? 1.0f : 1.0f - Mathf.Pow(2.0f, -10.0f * value);
        }
    }

    private bool IsLocal()
    {
        return mArgs.Contains("islocal") && (bool)mArgs["islocal"];
    }

    private void Complete()
    {
        if (!mArgs.Contains("oncomplete"))
            return;
        string method = mArgs["oncomplete"] as string;
        if (string.IsNullOrEmpty(method))
            return;
        GameObject receiver = mArgs.Contains("oncompletetarget") ? mArgs["oncompletetarget"] as GameObject : gameObject;
        if (receiver == null)
            return;
        receiver.SendMessage(method, mArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }

    private static float RandomSign()
    {
        return (float)(sRandom.NextDouble() * 2.0 - 1.0);
    }

    private static float ToFloat(object value)
    {
        return System.Convert.ToSingle(value);
    }
}
