/*
 * Plays scripted dialogue stories loaded from JSON, one at a time. A StoryBegin event whose
 * parameter names a story's key selects that story, opens the "PSt_Story" window and hides the
 * main window. GetDialog then hands out the story's lines in order until it returns null. StoryEnd
 * reverses the window changes and sends the story-end message; for story key "1" it also passes
 * "yaogan" to GuideManager. Load is where the StoryBegin handler is registered, so stories can
 * start only after Load has run with data.
 */
using System.Collections.Generic;
using System.Text;
using FenteDex;
using T3Sheets;
using UnityEngine;

/// <summary>
/// One line of a story; LitJson fills these public fields by name.
/// </summary>
internal class Dialog
{
    public string mSpeaker = string.Empty;
    public string mContent = string.Empty;
}

/// <summary>
/// A keyed story; GetStoryById matches mKey exactly.
/// </summary>
internal class Story
{
    public string mKey = string.Empty;
    public List<Dialog> mDialogs = new List<Dialog>();

    public void Clear()
    {
        mDialogs.Clear();
    }
}

/// <summary>
/// 剧情管理器，负责管理剧情事件
/// 运行方式：发送剧情事件
/// </summary>
internal class StoryManager : Singleton<StoryManager>
{
    public bool mIsPlayingStory = false;  // 表明执行剧情的标记

    /// <summary>
    /// 当前执行的剧情
    /// </summary>
    private Story mPerformingStory;

    /// <summary>
    /// 当前正在执行的对话框的序号
    /// </summary>
    private int mDialogIndex;

    /// <summary>
    /// 存储数据的列表
    /// </summary>
    private List<Story> mStories = new List<Story>();


    public void Init()
    {
        Clear();
    }

    /// <summary>
    /// 清除类中的全部数据
    /// </summary>
    public void Clear()
    {
        // Each story's dialog list is emptied before the story list itself is cleared.
        for (int i = 0; i < mStories.Count; ++i)
        {
            mStories[i].Clear();
        }

        mStories.Clear();

        mIsPlayingStory = false;
        mPerformingStory = null;

        mDialogIndex = 0;
    }

    /// <summary>
    /// 加载Story的数据
    /// </summary>
    /// <param name="storyText">包含数据的流文件</param>
    public void Load(byte[] storyText)
    {
        if (storyText == null)
        {
            return;
        }

        string jsonString = System.Text.Encoding.UTF8.GetString(storyText);
        // Replaces the whole story list, and only then subscribes StoryBegin so the handler always
        // sees the parsed stories.
        mStories = LitJson.JsonMapper.ToObject<List<Story>>(jsonString);

        FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().AddProcessFunction(Common.GameEventID.StoryBegin, OnStoryBegin);
    }

    private void OnStoryBegin(ClientEvent eve)
    {
        string key = string.Empty;
        eve.GetParameter(ref key, 0);

        // With no user entity yet, the same event is pushed again with a one-second delay, so the
        // story retries every second until the user exists.
        UserEntity user = Singleton<EntityManager>.GetInstance().GetUserEntity();
        if (user == null)
        {
            ClientEvent e = FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().CreateEvent();
            if (e != null)
            {
                e.SetID(Common.GameEventID.StoryBegin);
                e.SetTimeLapse(1.0f);
                e.AddParameter(key);
                FenteDex.RealSingleton<FenteDex.ClientEventManager>.GetInstance().PushEvent(e);
            }

            return;
        }

        // An unknown key sets the performing story to null and starts nothing.
        mPerformingStory = GetStoryById(key);
        if (mPerformingStory == null)
        {
            return;
        }

        // The character is moved to the nearest NPC before the story window opens.
        AIController.GetInstance().MoveToNearNpc();

        mIsPlayingStory = true;
        mDialogIndex = 0;
        GameUIManager.instance.ShowWindow("PSt_Story", true);
        GameUIManager.instance.ShowMainWindow(false);
    }

    private void OnTeleport(ClientEvent eve)
    {
        StoryEnd();
    }

    /// <summary>
    /// 由ID获取剧情
    /// </summary>
    /// <param name="key">包含ID的字符串</param>
    /// <returns>剧情</returns>
    private Story GetStoryById(string key)
    {
        // Linear search returning the first story whose key equals key, or null.
        for (int i = 0; i < mStories.Count; ++i)
        {
            if (mStories[i].mKey == key)
            {
                return mStories[i];
            }
        }

        return null;
    }

    /// <summary>
    /// 获取Dialog
    /// </summary>
    /// <returns>Dialog</returns>
    public Dialog GetDialog()
    {
        // Returns the current line and then advances. Example with 2 dialogs: the calls return
        // [0], [1], then null on every later call. The index is reset only when a story begins or
        // on Clear.
        if (mPerformingStory == null || mPerformingStory.mDialogs.Count == mDialogIndex)
        {
            return null;
        }

        return mPerformingStory.mDialogs[mDialogIndex++];
    }

    /// <summary>
    /// 剧情执行结束时的处理
    /// </summary>
    public void StoryEnd()
    {
        mIsPlayingStory = false;
        GameUIManager.instance.ShowWindow("PSt_Story", false);
        GameUIManager.instance.ShowMainWindow(true);

        T3MsgHandle.MsgBotChat.sendStoryEnd(); // 剧情结束时发消息

        // mPerformingStory is not cleared on end, so this test sees the key of the story that just
        // finished.
        if (mPerformingStory != null && mPerformingStory.mKey == "1")
		{
			Singleton<GuideManager>.GetInstance().OnReceivedGuidStr("yaogan");

		}

    }
} // class StoryManager
