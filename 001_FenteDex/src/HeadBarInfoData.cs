/*
 * Holds head-bar display settings keyed by name and fills them from XML. HeadBarInfoDataManager is
 * a lazily created singleton whose Load parses each HeadInfo element into a HeadBarInfoData, with
 * optional child elements giving a sequence of HeadBarScaleInfoData steps. GetHeadBarInfoData
 * falls back to one shared default for unknown names, so a lookup by a non-null name never returns
 * null. Load adds to the existing table and Clear empties it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// One scale step of a head bar. Load creates one per child element that has Duration, xScale and
/// yScale, and Alpha stays 1 unless given.
/// </summary>
public class HeadBarScaleInfoData
{
    public float mDuration = 0f;
    public float mXScale = 1f;
    public float mYScale = 1f;
    public float mAlpha = 1f;
}

/// <summary>
/// Settings for one named head bar; every field keeps the default shown here when its attribute is
/// absent or fails to parse.
/// </summary>
public class HeadBarInfoData
{
    public string mStyle = "StyleNotFound";
    public int mXInitSpeed = 0;
    public int mXAcceleration = 0;
    public int mYInitSpeed = 0;
    public int mYAcceleration = 0;
    public float mDuration = 2.0f;
    /// <summary>
    /// Set only by Load, to true when at least one scale step was added to mHeadScaleInfoList.
    /// </summary>
    public bool mAutoScale = false;
    public bool mFollowUser = true;
    public List<HeadBarScaleInfoData> mHeadScaleInfoList = new List<HeadBarScaleInfoData>();
}

public class HeadBarInfoDataManager
{
    protected Dictionary<string, HeadBarInfoData> mHeadBarInfoDataList = new Dictionary<string, HeadBarInfoData>();
    /// <summary>
    /// Returned for every unknown name, so all such callers share the same instance and a change
    /// made through one shows up for the rest.
    /// </summary>
    protected HeadBarInfoData mDefaultHeadBarInfoData = new HeadBarInfoData();

    protected static HeadBarInfoDataManager mInstance = null;
    public static HeadBarInfoDataManager instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new HeadBarInfoDataManager();
            }
            return mInstance;
        }
    }

    public HeadBarInfoData GetHeadBarInfoData(string name)
    {
        // A null name throws ArgumentNullException from the dictionary lookup rather than
        // returning the default.
        if (mHeadBarInfoDataList.ContainsKey(name))
        {
            return mHeadBarInfoDataList[name];
        }
        else
        {
            return mDefaultHeadBarInfoData;
        }
    }
    public string GetHeadBarInfoDataStyle(string name)
    {
        return GetHeadBarInfoData(name).mStyle;
    }



    public void Init()
    {

    }
    public void Clear()
    {
        mHeadBarInfoDataList.Clear();
    }
    public void Load(string content)
    {
        // Null or empty content leaves the table unchanged. So does XML the parser rejects, whose
        // error is only logged.
        if (string.IsNullOrEmpty(content))
            return;

        Mono.Xml.SecurityParser sp = new Mono.Xml.SecurityParser();
        try
        {
            sp.LoadXml(content);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return;
        }

        System.Security.SecurityElement root = sp.ToXml();
        if (root == null || root.Children == null)
            return;

        for (int j = 0;j< root.Children.Count;j++)
        {
            System.Security.SecurityElement child = (root.Children[j]) as System.Security.SecurityElement;
            if (child == null)
                continue;
            if (child.Attributes == null)
                continue;
            // Only elements tagged exactly HeadInfo, compared case-sensitively, and carrying a
            // Name attribute become entries.
            if (!System.String.Equals(child.Tag, "HeadInfo"))
                continue;
            if (child.Attributes["Name"] == null)
                continue;

            HeadBarInfoData headInfoData = new HeadBarInfoData();
            if (child.Attributes["Style"] != null)
                headInfoData.mStyle = child.Attribute("Style");
            // Each numeric attribute is parsed on its own. A bad value, such as XInitSpeed="1.5"
            // which Convert.ToInt32 rejects, logs a warning and leaves that field at its default
            // while the rest of the element is still read.
            if (child.Attributes["XInitSpeed"] != null)
                 try
                 {
                     headInfoData.mXInitSpeed = System.Convert.ToInt32(child.Attribute("XInitSpeed"));
                 }
                 catch
                 {
                     Debug.LogWarning("Error: XInitSpeed param");
                 }
            if (child.Attributes["XAcceleration"] != null)
                 try{
                     headInfoData.mXAcceleration = System.Convert.ToInt32(child.Attribute("XAcceleration"));
                 }
                 catch
                 {
                     Debug.LogWarning("Error: XAcceleration param");
                 }
            if (child.Attributes["YInitSpeed"] != null)
                 try{
                     headInfoData.mYInitSpeed = System.Convert.ToInt32(child.Attribute("YInitSpeed"));
                 }
                 catch
                 {
                     Debug.LogWarning("Error: YInitSpeed param");
                 }
            if (child.Attributes["YAcceleration"] != null)
                 try{
                     headInfoData.mYAcceleration = System.Convert.ToInt32(child.Attribute("YAcceleration"));
                 }
                 catch
                 {
                     Debug.LogWarning("Error: YAcceleration param");
                 }
            if (child.Attributes["Duration"] != null)
                 try
                 {
                     headInfoData.mDuration = (float)System.Convert.ToDouble(child.Attribute("Duration"));
                 }
                 catch
                 {
                     Debug.LogWarning("Error: Duration param");
                 }
            if (child.Attributes["FollowUser"] != null)
                 try
                 {
                     // Convert.ToBoolean accepts only true or false in any letter case. A value
                     // such as 1 throws, logs a warning, and leaves mFollowUser true.
                     headInfoData.mFollowUser = System.Convert.ToBoolean(child.Attribute("FollowUser"));
                 }
                 catch
                 {
                     Debug.LogWarning("Error: FollowUser param");
                 }
            for (int i = 0;child.Children != null && i < child.Children.Count;i++)
            {
                System.Security.SecurityElement scaleInfo = child.Children[i] as System.Security.SecurityElement;
                if (scaleInfo == null || scaleInfo.Attributes == null)
                    continue;
                // A child missing any of the three required attributes is skipped entirely; the
                // child's tag name is not checked.
                if (scaleInfo.Attributes["Duration"] == null || scaleInfo.Attributes["xScale"] == null || scaleInfo.Attributes["yScale"] == null)
                    continue;

                headInfoData.mAutoScale = true;
                HeadBarScaleInfoData headScaleInfoData = new HeadBarScaleInfoData();
                try
                {
                    headScaleInfoData.mDuration =(float)System.Convert.ToDouble(scaleInfo.Attribute("Duration"));
                }
                catch
                {
                    Debug.LogWarning("Error: scale Duration param");
                }
                try
                {
                    headScaleInfoData.mXScale = (float)System.Convert.ToDouble(scaleInfo.Attribute("xScale"));
                }
                catch
                {
                    Debug.LogWarning("Error: xScale param");
                }
                try
                {
                    headScaleInfoData.mYScale = (float)System.Convert.ToDouble(scaleInfo.Attribute("yScale"));
                }
                catch
                {
                    Debug.LogWarning("Error: yScale param");
                }
                if (scaleInfo.Attributes["Alpha"] != null)
                try
                {
                    // Alpha is optional, and a bad value is ignored without a warning, leaving 1.
                    headScaleInfoData.mAlpha = (float)System.Convert.ToDouble(scaleInfo.Attribute("Alpha"));
                }
                catch { }
                headInfoData.mHeadScaleInfoList.Add(headScaleInfoData);
            }
            // A later element with the same Name replaces the earlier entry, including one loaded
            // by a previous call.
            mHeadBarInfoDataList[child.Attribute("Name")] = headInfoData;
        }
    }





}
