/*
 * Runs countdown timers for the UI. ClockManager holds a single counter and opens a clock window.
 * CountDownManager hands out pooled timer records and keeps each in a waiting list until its delay
 * passes, then in a started list; its Update must be called every frame to advance them. Each
 * record counts down on Unity time or on ClientTime's tick time, calls a change handler at a
 * chosen interval and a time-up handler at zero, and Update then returns it to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FenteDex;

public class ClockManager : Singleton<ClockManager>
{
    /// <summary>
    /// Starts at -1, so IsCounting is false until CountDown sets a positive count.
    /// </summary>
    public float mCounter = -1;

    public void CountDown(int count)
    {
        // Writes the count through the singleton, then opens the clock window.
        Singleton<ClockManager>.GetInstance().mCounter = count;
        GameUIManager.instance.ShowWindow("PCl_Clock");
    }

    public bool IsCounting()
    {
        return mCounter > 0;
    }
}

public class CountDownManager : Singleton<CountDownManager>
{
    public enum TimeChangeType
    {
        EveryFrame = 0,
        Second,
        Minute,
        Hour,
        None,
    }

    public enum TimeType
    {
        UnityEngineTime = 0,
        GameClientTime,
    }

    public class CountDonwRegisterInfo : System.IDisposable, IPooledObjSupporter
    {
        public OnTimeChanged remainTimeChangedHandle;   //剩余时间有变化是回调
        public OnTimeUp timeUpHandle;                   //倒计时到0时回调

        /// <summary>
        /// Start moment in seconds on the clock chosen by timeType, with the delay included.
        /// </summary>
        public float startTime = 0;                     //开始计时的时间,为Unity时间
        public float maxTime = 0;
        public float remainTime = 0;

        public TimeChangeType timeChangedNoticeType = TimeChangeType.None;  //触发timeChange处理的基本类型
        public TimeType timeType;   //时间类型， Unity时间还是游戏时间

        //内部变量
        float keetDemical = 0;                          //用来保存小数



        public CountDonwRegisterInfo() { }

        public void Clear()
        {
            remainTimeChangedHandle = null;
            timeUpHandle = null;
            startTime = 0;
            maxTime = 0;
            remainTime = 0;
            timeChangedNoticeType = TimeChangeType.None;
            keetDemical = 0;
            timeType = TimeType.UnityEngineTime;
        }

        #region IPooledObjSupporter Interface
        public void Reset()
        {
            Clear();
        }

        public void Dispose()
        {
        }

        #endregion

        public bool IsStarted()
        {
            // Checks Unity time only, whatever timeType is.
            if (UnityEngine.Time.time >= startTime)
            {
                return true;
            }
            return false;
        }

        public bool IsTimeUp()
        {
            return remainTime <= 0;
        }

        public void OnUpdate()
        {
            // Counts down by the chosen clock's frame delta once that clock reaches startTime. At
            // zero it calls timeUpHandle and stops. Otherwise it adds up elapsed time and notifies
            // at the chosen interval, resetting the total so any remainder is dropped. A 10 s
            // timer with Second notice and 0.3 s frames notifies on the fourth frame with 8.8 s
            // left.
            float time = 0; //当前时间
            float deltaTime = 0;
            if (timeType == TimeType.GameClientTime)
            {
                time = Common.ClientTime.GetInstance().TickTime / 1000f;
                deltaTime = Common.ClientTime.GetInstance().DeltaTime;
            }
            else
            {
                time = UnityEngine.Time.time;
                deltaTime = UnityEngine.Time.deltaTime;
            }
            if (time < startTime)
            {
                return;
            }
            remainTime -= deltaTime;
            if (remainTime <= 0)
            {
                if (timeUpHandle != null)
                {
                    timeUpHandle();
                }

                return;
            }
            else
            {
                keetDemical += deltaTime;
                switch (timeChangedNoticeType)
                {
                    case TimeChangeType.EveryFrame:
                        // Notifies every frame with the remaining time.
                        keetDemical = 0;
                        if (remainTimeChangedHandle != null)
                        {
                            remainTimeChangedHandle(remainTime);
                        }
                        break;
                    case TimeChangeType.Second:
                        if (keetDemical >= 1)
                        {
                            if (remainTimeChangedHandle != null)
                            {
                                remainTimeChangedHandle(remainTime);
                            }
                            keetDemical = 0;
                        }
                        break;
                    case TimeChangeType.Minute:
                        if (keetDemical >= 60)
                        {
                            if (remainTimeChangedHandle != null)
                            {
                                remainTimeChangedHandle(remainTime);
                            }
                            keetDemical = 0;
                        }
                        break;
                    case TimeChangeType.Hour:
                        if (keetDemical >= 3600)
                        {
                            if (remainTimeChangedHandle != null)
                            {
                                remainTimeChangedHandle(remainTime);
                            }
                            keetDemical = 0;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public delegate void OnTimeChanged(float remainTime);
    public delegate void OnTimeUp();

    /// <summary>
    /// startedList holds timers being counted down; waitingList holds timers whose start delay has
    /// not yet passed.
    /// </summary>
    List<CountDonwRegisterInfo> startedList;
    List<CountDonwRegisterInfo> waitingList;
    ObjectPool infoPool;

    public CountDownManager()
    {
        Init();
    }

    public void Init()
    {
        infoPool = new ObjectPool();
        // Timers come from this pool and return to it when they finish or are cancelled, keyed by
        // their hash code.
        infoPool.Initialize(typeof(CountDonwRegisterInfo), null, 10, 200);
        waitingList = new List<CountDonwRegisterInfo>();
        startedList = new List<CountDonwRegisterInfo>();
    }

    public CountDonwRegisterInfo RegisterCountDown(float time, OnTimeChanged onTimeChangedHandle, OnTimeUp onTimeUpHandle, TimeChangeType timeChangedNoticeType = TimeChangeType.Second, float startDelay = 0, TimeType useDeltaTimeType = TimeType.UnityEngineTime)
    {
        // Returns null if the pool gives no object. A positive startDelay parks the timer in the
        // waiting list; otherwise it counts from the next Update. Callers keep the returned info
        // to cancel the timer and must drop it after time-up, because the object goes back to the
        // pool.
        CountDonwRegisterInfo info = infoPool.RentObject() as CountDonwRegisterInfo;
        if (info != null)
        {
            info.maxTime = time;
            info.remainTime = info.maxTime;
            info.remainTimeChangedHandle = onTimeChangedHandle;
            info.timeUpHandle = onTimeUpHandle;
            info.timeChangedNoticeType = timeChangedNoticeType;
            info.timeType = useDeltaTimeType;
            if (info.timeType == TimeType.GameClientTime)
            {
                info.startTime = Common.ClientTime.GetInstance().TickTime / 1000f + startDelay;
            }
            else
            {
                info.startTime = UnityEngine.Time.time + startDelay;
            }
            if (startDelay <= 0)
            {
                startedList.Add(info);
            }
            else
            {
                waitingList.Add(info);
            }
            return info;
        }
        return null;
    }

    public void CancleCountDown(ref CountDonwRegisterInfo info)
    {
        // Takes the caller's variable by ref and sets it to null on success, so no reference to
        // the pooled object remains there. Timers already at zero, or found in neither list, are
        // left alone.
        if (info == null || info.IsTimeUp())
        {
            return;
        }
        if (waitingList.Contains(info))
        {
            waitingList.Remove(info);
            infoPool.GiveBackObject(info.GetHashCode());
            info = null;
        }
        else if (startedList.Contains(info))
        {
            startedList.Remove(info);
            infoPool.GiveBackObject(info.GetHashCode());
            info = null;
        }
    }


    /// <summary>
    /// 将一个以秒表示的时间拆分为时、分、秒
    /// </summary>
    /// <param name="time">传入的"秒"时间</param>
    /// <returns></returns>
    public void GetSecondMinuteHour(float time, ref int Second, ref int Minute, ref int Hour)
    {
        // For 3725.9 s this gives hour 1, minute 62 - 60 = 2 and second 3725 - 120 - 3600 = 5; the
        // fraction is dropped.
        Hour = (int)time / 3600;
        Minute = (int)time / 60 - Hour * 60;
        Second = (int)time - Minute * 60 - Hour * 3600;
    }
    public void GetSecondMinute(float time, ref int Second, ref int Minute)
    {
        // Minutes are not capped at 60: 3725.9 s gives 62 minutes and 5 seconds, shown as 62:05.
        Minute = (int)time / 60;
        Second = (int)(time - Minute * 60);
    }
    public string GetSecondMinuteStr(float time)
    {
        int iSec = 0;
        int iMin = 0;
        GetSecondMinute(time, ref iSec, ref iMin);
        return string.Format("{0:D2}:{1:D2}", iMin, iSec);
    }
    public string GetSecondMinuteHourStr(float time)
    {
        int iSec = 0;
        int iMin = 0;
        int iHour = 0;
        GetSecondMinuteHour(time, ref iSec, ref iMin, ref iHour);
        // Hours below 10 are padded to two digits.
        if (iHour < 10)
            return string.Format("{0:D2}:{1:D2}:{2:D2}", iHour, iMin, iSec);
        else
            return string.Format("{0}:{1:D2}:{2:D2}", iHour, iMin, iSec);
    }

    public void Update()
    {
        int i = 0;
        // Waiting timers move once their own clock reaches their start time; OnUpdate then applies its
        // own clock's check.
        while (i < waitingList.Count)
        {
            CountDonwRegisterInfo info = waitingList[i];
            float now = info.timeType == TimeType.GameClientTime ? Common.ClientTime.GetInstance().TickTime / 1000f : UnityEngine.Time.time;
            if (now >= info.startTime)
            {
                waitingList.Remove(info);
                startedList.Add(info);
                // The index does not advance after a removal, because the next element has shifted
                // into index i.
                continue;
            }
            ++i;
        }
        i = 0;
        while (i < startedList.Count)
        {
            CountDonwRegisterInfo info = startedList[i];
            info.OnUpdate();
            if (info.IsTimeUp())
            {
                // Finished timers leave the list and go back to the pool in the same frame their
                // time-up handler ran.
                startedList.Remove(info);
                infoPool.GiveBackObject(info.GetHashCode());
                continue;
            }
            ++i;
        }
    }
}
