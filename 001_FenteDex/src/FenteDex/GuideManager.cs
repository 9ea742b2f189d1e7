/*
 * Runs step-by-step UI guidance from a list of steps loaded from XML. A received step id selects a
 * step, ends any running step, and looks up the step's widget by path inside the named window.
 * While that window is missing or inactive, Update repeats the lookup. Once the widget is found,
 * PBo_Box is shown and a click on the widget ends the step; the step also ends when the widget
 * becomes inactive. EndGuide unhooks the click and hides the guide windows.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace FenteDex
{
    /// <summary>
    /// 新手引导: the server (or a story end) names a guide step; the step points at a widget of a
    /// window (mActionObj), which the focus box (PBo_Box, FocusPanel) frames, with the mask when the
    /// step is forced, and the guide window (PGu_Guide) points at with the step's text. The step ends
    /// when its widget is tapped (the step followed), hidden or gone.
    /// </summary>
    public class GuideManager : Singleton<GuideManager>
    {
        /// <summary>
        /// guide_{lang}配置中的一步引导
        /// </summary>
        public class GuideInfo
        {
            public string mId = null;
            public string mWindow = null;      // 窗口名
            public string mPath = null;        // 控件在窗口中的路径
            public bool mForce = false;        // 强制引导(遮罩)
            public string mText = null;        // 引导说明(PGu_Guide)
        }

        private List<GuideInfo> mGuideInfos = new List<GuideInfo>();
        private GuideInfo mCurGuide = null;

        public string mCurGuideId = string.Empty;
        public string mCurGuideText = string.Empty;
        public GameObject mActionObj = null;
        public bool mIsForce = false;

        public GuideManager()
        {
        }

        public void Init()
        {
            Clear();
        }

        public void Clear()
        {
            EndGuide();
        }

        /// <summary>
        /// A null array keeps the current steps, and so does a null result from the XML reader.
        /// </summary>
        public void Load(byte[] guideText)
        {
            if (guideText == null)
            {
                return;
            }
            string xmlString = System.Text.Encoding.UTF8.GetString(guideText);
            List<GuideInfo> infos = Assets.Scripts.Logic.Utility.GenericXmlSerializer.ReadFromXmlString<List<GuideInfo>>(xmlString);
            if (infos != null)
            {
                mGuideInfos = infos;
            }
        }

        /// <summary>
        /// 收到引导ID
        /// </summary>
        public void OnReceivedGuidStr(string guideId)
        {
            // Unknown ids are ignored and leave any running step in place.
            GuideInfo info = GetGuideInfo(guideId);
            if (info == null)
            {
                return;
            }
            EndGuide();
            mCurGuide = info;
            mCurGuideId = info.mId;
            mCurGuideText = info.mText ?? string.Empty;
            mIsForce = info.mForce;
            FindActionObj();
        }

        /// <summary>
        /// Linear search; when ids repeat, the first matching step wins.
        /// </summary>
        private GuideInfo GetGuideInfo(string guideId)
        {
            for (int i = 0; i < mGuideInfos.Count; ++i)
            {
                if (mGuideInfos[i].mId == guideId)
                {
                    return mGuideInfos[i];
                }
            }
            return null;
        }

        // 窗口可能尚未加载, 找不到时在Update中再找
        private void FindActionObj()
        {
            // Stops once a widget is held, so the click handler is added only once per step.
            if (mCurGuide == null || mActionObj != null)
            {
                return;
            }
            GameUIPanelBase window = GameUIManager.instance.GetWindow(mCurGuide.mWindow);
            if (window == null || !window.gameObject.activeInHierarchy)
            {
                return;
            }
            mActionObj = ObjectCommon.GetChild(window.gameObject, mCurGuide.mPath, true);
            if (mActionObj != null)
            {
                UIEventListener.Get(mActionObj).onClick += OnActionObjClick;
                GameUIManager.instance.ShowWindow("PBo_Box", true, null);
            }
        }

        // 点击引导控件: 引导完成
        private void OnActionObjClick(GameObject go)
        {
            EndGuide();
        }

        private void EndGuide()
        {
            // Saved before mActionObj is cleared. The windows are hidden only when a widget was
            // found, because only then was PBo_Box shown.
            bool shown = mActionObj != null;
            if (shown)
            {
                UIEventListener.Get(mActionObj).onClick -= OnActionObjClick;
            }
            mCurGuide = null;
            mCurGuideId = string.Empty;
            mCurGuideText = string.Empty;
            mActionObj = null;
            if (shown)
            {
                GameUIManager.instance.ShowWindow("PBo_Box", false, null);
                GameUIManager.instance.ShowWindow("PGu_Guide", false, null);
                // mIsForce is still the ending step's value here, because it is reset only
                // afterwards. So the mask is hidden for forced steps only.
                if (mIsForce)
                {
                    GameUIManager.instance.ShowWindow("PMa_mask", false, null);
                }
            }
            mIsForce = false;
        }

        /// <summary>
        /// 引导控件的屏幕坐标
        /// </summary>
        public Vector3 GetGuiderScreenPos()
        {
            if (mActionObj == null)
            {
                return Vector3.zero;
            }
            // Uses the camera that renders the widget's layer. With no widget or no such camera
            // the result is the zero vector.
            Camera uiCamera = NGUITools.FindCameraForLayer(mActionObj.layer);
            if (uiCamera == null)
            {
                return Vector3.zero;
            }
            return uiCamera.WorldToScreenPoint(mActionObj.transform.position);
        }

        /// <summary>
        /// Each call: with no step it does nothing, a missing widget triggers another lookup, and a
        /// widget that has gone inactive ends the step.
        /// </summary>
        public void Update()
        {
            if (mCurGuide == null)
            {
                return;
            }
            if (mActionObj == null)
            {
                FindActionObj();
                return;
            }
            // A destroyed widget compares equal to null in Unity, so it goes back to the lookup
            // branch instead of ending the step.
            if (!mActionObj.activeInHierarchy)
            {
                EndGuide();
            }
        }
    }
}
