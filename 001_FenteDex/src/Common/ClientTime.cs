// MC客户端时间：用于帧执行（只有时间推进之后才进行逻辑控制） + 卡中断

namespace Common
{
    using UnityEngine;

    /// <summary>
    /// Singleton clock that turns Unity real time into millisecond tick time and counts three tick
    /// streams: a client tick, a locally advanced server tick and a sync tick. OnUpdateTime must
    /// run each frame, and UpdateCurClientTick realigns the counts when a server tick arrives.
    /// </summary>
    public class ClientTime
    {
        /// <summary>
        /// Tick length in milliseconds, shared by every conversion. It is public and can be
        /// changed.
        /// </summary>
        public static uint mMsPerTick = 50;  // 每个tick的时间，

        //Singleton Instance
        static ClientTime Instance = null;
        public static ClientTime GetInstance()
        {
            if (Instance == null)
            {
                Instance = new ClientTime();
            }
            return Instance;
        }

        private uint mTickTime;
        private uint mLastFramTick;
        private float mDeltaTime;

        private uint mLastTickTime;
        private uint mLastSynServerTickTime;

        private uint mCurClientTick;
        private uint mCurClientTime;
        private uint mCurrentServerTick;

        private uint mSynServerTick;

        //抖动缓存
        private uint mLCT = 100;


        //============ Public 函数定义 ============
        #region 
        /// <summary>
        /// 当前游戏时间（相对时间）
        /// </summary>
        public uint TickTime
        {
            get
            {
                return mTickTime;
            }
        }

        /// <summary>
        /// 上一次游戏时间（相对时间）
        /// </summary>
        public uint LastFramTick
        {
            get
            {
                return mLastFramTick;
            }
        }


        /// <summary>
        /// 距离上一次逻辑心跳时间
        /// </summary>
        public float DeltaTime
        {
            get
            {
                return mDeltaTime;
            }
        }

        /// <summary>
        /// 距离上一次逻辑心跳时间点
        /// </summary>
        public uint LastTickTime
        {
            get
            {
                return mLastTickTime;
            }
        }


        /// <summary>
        /// 上一次同步服务器心跳时间点
        /// </summary>
        public uint LastSynServerTickTime
        {
            get
            {
                return mLastSynServerTickTime;
            }
        }

        public uint CurClientTick
        {
            get
            {
                return mCurClientTick;
            }
        }

        //服务器Tick
        public uint CurrentServerTick
        {
            get
            {
                return mCurrentServerTick;
            }
        }

        public uint SynServerTick
        {
            get
            {
                return mSynServerTick;
            }
        }

        //外观只读
        public uint MsPerTick
        {
            get
            {
                return mMsPerTick;
            }
        }

        //清理数据
        public void Clear()
        {
            mTickTime = 0;
            mLastFramTick = 0;
            mDeltaTime = 0;
            mLastTickTime = 0;
            mLastSynServerTickTime = 0;
            mCurClientTick = 0;
            mCurClientTime = 0;
            mCurrentServerTick = 0;
            mSynServerTick = 0;
        }

        //计算客户端时间简单算法：roll back到 1个Ping时间之前
        private void UpdateClientTime(float deltaTime)
        {
            // A non-positive frame time leaves the clock untouched.
            if (deltaTime <= 0)
            {
                return;
            }

            //模型的操作不能超过当前的服务器时间
            while ((mCurClientTime < (long)mTickTime - mMsPerTick - mLCT) && (mCurClientTick < mCurrentServerTick))
            {
                // Client time catches up in whole ticks until it is within one tick plus the 100
                // ms buffer of tick time, and it never passes the server tick. The long cast keeps
                // the bound from wrapping below zero. With a tick time of 1000, client time
                // advances until it reaches at least 850.
                mCurClientTime += mMsPerTick;
                ++mCurClientTick;
                mLastTickTime = this.TickTime;
            }
        }

        //连接服务器时，需要调用改为,记录服务器时间
        public void UpdateCurClientTick(uint serverTick)
        {
            // Sets all three tick counts to the server's value and anchors client time to the
            // current tick time, so OnUpdateTime should have run at least once before this call.
            mCurrentServerTick = serverTick;
            mSynServerTick = serverTick;
            mCurClientTick = mCurrentServerTick;
            mCurClientTime = mTickTime;
        }

        //计间逻辑心跳(SceneManager, CurgePlot)
        public void OnUpdateTime()
        {
            // Real time since startup in milliseconds, truncated to uint.
            mTickTime = (uint)(Time.realtimeSinceStartup * 1000f);
            // On the first frame there is no previous frame time, so DeltaTime keeps its old
            // value.
            if (mLastFramTick != 0)
            {
                mDeltaTime = (mTickTime - mLastFramTick) / 1000f;
            }

            // On the first frame the client tick starts at elapsed milliseconds divided by the
            // tick length: 1234 ms gives tick 24.
            if (mLastTickTime == 0)
            {
                mLastTickTime = TickTime;
                mCurClientTick = mLastTickTime / mMsPerTick;
            }

            //时间走满两渎逻辑反馈检查
            while ((mTickTime > mLastTickTime + mMsPerTick))
            {
                // Each pass sets the last tick time to now, so the loop runs at most once per
                // call. A long frame advances the client and server ticks by one, not by the
                // number of ticks elapsed.
                ++mCurClientTick;
                ++mCurrentServerTick;
                mLastTickTime = this.TickTime;
            }

            //时间逻辑帧
            while ((mTickTime > mLastSynServerTickTime + mMsPerTick))
            {
                // The sync tick follows the same one-step rule on its own timestamp.
                ++mSynServerTick;
                mLastSynServerTickTime = this.TickTime;
            }

            this.mLastFramTick = this.TickTime;
        }

        /// <summary>
        /// 将一个毫秒表示的时间转为标准浮点时间
        /// </summary>
        /// <param name="millSeconds">传入的毫秒时间</param>
        /// <returns></returns>
        public static float GetStandardTimeByMillSeconds(uint millSeconds)
        {
            return millSeconds / 1000f;
        }

        public static float GetStandardTimeByTicks(uint ticks)
        {
            // Converts ticks to seconds: 20 ticks of 50 ms give 1.0.
            return ticks / 1000f * mMsPerTick;
        }

        /// <summary>
        /// 将一个有符号的毫秒表示的时间转为标准浮点时间
        /// </summary>
        /// <param name="millSeconds">传入的毫秒时间</param>
        /// <returns></returns>
        public static float GetStandardTimeByMillSeconds(int millSeconds)
        {
            // Anything below one tick, negatives included, returns 0: 40 gives 0 and 60 gives
            // 0.06.
            if (millSeconds < mMsPerTick)
            {
                return 0.0f;
            }
            else
            {
                return millSeconds / 1000f;
            }
        }
    }
    #endregion
}
