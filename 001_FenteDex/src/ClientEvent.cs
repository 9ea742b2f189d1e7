using System;
using System.Collections.Generic;
using Common;

/// <summary>
/// One queued client event: its id, the parameters added in order, and the time from which
/// ClientEventManager may dispatch it (0 means at the next update).
/// </summary>
public class ClientEvent
{
    /// <summary>
    /// Names for the parameter positions, passed to GetParameter as (short) or (int).
    /// </summary>
    public enum Parameter
    {
        idx0 = 0,
        idx1,
        idx2,
        idx3,
        idx4,
        idx5,
        idx6,
        idx7,
        idx8,
        idx9,
    }

    private GameEventID mID = GameEventID.GEIdCount;
    private List<object> mParameters = new List<object>();
    private float mTimelock = 0.0f;

    public void SetID(GameEventID id)
    {
        mID = id;
    }

    public GameEventID GetID()
    {
        return mID;
    }

    public void AddParameter<T>(T value)
    {
        mParameters.Add(value);
    }

    public int GetParametersCout()
    {
        return mParameters.Count;
    }

    /// <summary>
    /// Writes the parameter at index into value. A parameter added with another type is
    /// converted (an int read as long, a number read as an enum); value is left as it was when
    /// the index is out of range.
    /// </summary>
    public void GetParameter<T>(ref T value, int index)
    {
        if (index < 0 || index >= mParameters.Count)
        {
            return;
        }

        value = Convert<T>(mParameters[index]);
    }

    public T GetParameter<T>(int index)
    {
        T value = default(T);
        GetParameter<T>(ref value, index);
        return value;
    }

    /// <summary>
    /// Holds the event in the queue until UnityEngine.Time.time reaches time.
    /// </summary>
    public void SetTimelock(float time)
    {
        mTimelock = time;
    }

    /// <summary>
    /// Holds the event in the queue for the given number of seconds from now.
    /// </summary>
    public void SetTimeLapse(float seconds)
    {
        mTimelock = UnityEngine.Time.time + seconds;
    }

    public float GetTimelock()
    {
        return mTimelock;
    }

    private static T Convert<T>(object param)
    {
        if (param == null)
        {
            return default(T);
        }

        if (param is T)
        {
            return (T)param;
        }

        Type type = typeof(T);
        if (type.IsEnum)
        {
            return (T)Enum.ToObject(type, System.Convert.ToInt64(param));
        }

        if (param.GetType().IsEnum)
        {
            param = System.Convert.ToInt64(param);
        }

        return (T)System.Convert.ChangeType(param, type);
    }
}
