/*
 * Keeps story-guide entries parsed from XML and opens the "PSG_StoryGuide" window for the one
 * whose key matches a Common.StoryGuideKey name. The window gets the chosen entry through
 * GetCurrentStoryGuide, and StoryGuideEnd hides it again. Load must run first, or no key can
 * match.
 */
using System.Collections.Generic;
using System.Text;
using FenteDex;
using T3Sheets;
using UnityEngine;

/// <summary>
/// 内容：播放关键时刻的镜头的播放界面
/// </summary>
public class StoryGuideManager : Singleton<StoryGuideManager>
{
    /// <summary>
    /// One entry: a key, its dialog strings and its links, as read from the XML.
    /// </summary>
    public class StoryGuide
    {
        public string mKey;
        public List<string> mDialogs = new List<string>();
        public List<LinkInfo> mLinkList = new List<LinkInfo>();
    }

    /// <summary>
    /// Entry chosen by the last ShowStoryGuideWindow call; it becomes null when that key has no
    /// match, and Clear resets it.
    /// </summary>
    private StoryGuide mCurrentStoryGuide;

    private List<StoryGuide> mStoryGuides = new List<StoryGuide>();

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        Clear();
    }

    public void Free()
    {
        Clear();
    }

    /// <summary>
    /// 清除数据
    /// </summary>
    public void Clear()
    {
        mStoryGuides.Clear();
        mCurrentStoryGuide = null;
    }

  

    /// <summary>
    /// 加载数据
    /// </summary>
    /// <param name="storyGuideText">剧情镜头数据</param>
    public void Load(byte[] storyGuideText)
    {
        if (storyGuideText == null)
        {
            return;
        }

        string jsonString = System.Text.Encoding.UTF8.GetString(storyGuideText);
        // The bytes are decoded as UTF-8 and parsed as XML; the result replaces the list, and null
        // input keeps the old one.
        mStoryGuides = Assets.Scripts.Logic.Utility.GenericXmlSerializer.ReadFromXmlString<List<StoryGuide>>(jsonString);
    }

    private void OnStoryGuideBegin(ClientEvent eve)
    {
        string key = string.Empty;
        eve.GetParameter(ref key, 0);

        mCurrentStoryGuide = GetStoryGuideById(key);
        if (mCurrentStoryGuide == null)
        {
            return;
        }

        GameUIManager.instance.ShowWindow(string.Empty, true);
    }

    /// <summary>
    /// 根据ID找一个StoryGuide
    /// </summary>
    /// <param name="key">ID</param>
    /// <returns>StoryGuide类型的对象</returns>
    public StoryGuide GetStoryGuideById(string key)
    {
        // Count is read once before the loop; the first entry with an equal key is returned, or
        // null if none matches.
        for (int i = 0, count = mStoryGuides.Count; i < count; i++)
        {
            if (mStoryGuides[i].mKey == key)
            {
                return mStoryGuides[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取当前剧情镜头
    /// </summary>
    /// <returns>当前剧情镜头</returns>
    public StoryGuide GetCurrentStoryGuide()
    {
        return mCurrentStoryGuide;
    }

    /// <summary>
    /// 让剧情镜头的界面显示出来
    /// </summary>
    /// <param name="key">ID</param>
    public void ShowStoryGuideWindow(Common.StoryGuideKey key)
    {
        // Enum ToString gives the member name (or the number if the value has no name), and that
        // string is compared with mKey.
        mCurrentStoryGuide = GetStoryGuideById(key.ToString());
        if (mCurrentStoryGuide == null)
        {
            return;
        }

        // The window opens only when a match exists; a missing key leaves it closed.
        GameUIManager.instance.ShowWindow("PSG_StoryGuide", true);
    }

    /// <summary>
    /// 剧情镜头结束
    /// </summary>
    public void StoryGuideEnd()
    {
        // Only hides the window; the current entry stays set until the next show or Clear.
        GameUIManager.instance.ShowWindow("PSG_StoryGuide", false);
    }
} // class StoryGuideManager
