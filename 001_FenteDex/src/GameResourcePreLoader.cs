/*
 * Collects animation effect-set sheets and, on request, preloads each sheet's particle templates
 * and audio once. The effect names go to FxManager with weight 0, so they land in its high list
 * and keep their templates through UnLoadFx. After one run, later runs only discard new
 * registrations until Reset clears the loaded flag.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteDex;
using T3Sheets;

public class GameResourcePreLoader : Singleton<GameResourcePreLoader>
{
    /// <summary>
    /// Set after the first StartPreLoadAniFxSet, which blocks further preloading.
    /// </summary>
    bool mLoadedAniFxSet;
    List<AnimationFxSetSheet> mPreLoadAniFxSetList;

    public GameResourcePreLoader()
    {
        Init();
    }

    /// <summary>
    /// Clears the loaded flag and pending sheets so the next StartPreLoadAniFxSet runs again.
    /// </summary>
    public void Reset()
    {
        mLoadedAniFxSet = false;
        if (null == mPreLoadAniFxSetList)
        {
            mPreLoadAniFxSetList = new List<AnimationFxSetSheet>();
        }
        mPreLoadAniFxSetList.Clear();
    }

    void Init()
    {
        mLoadedAniFxSet = false;
        mPreLoadAniFxSetList = new List<AnimationFxSetSheet>();
    }

    public bool LoadedAniFxSet
    {
        get
        {
            return mLoadedAniFxSet;
        }
    }

    /// <summary>
    /// Null and duplicate sheets are ignored.
    /// </summary>
    public void RegisterPreloadAniFxSet(AnimationFxSetSheet sheet)
    {
        if (sheet == null)
        {
            return;
        }
        if (mPreLoadAniFxSetList.Contains(sheet))
        {
            return;
        }
        mPreLoadAniFxSetList.Add(sheet);
    }

    public void RegisterPreloadAniFxSet(int sheetId)
    {
        if (sheetId == 0)
        {
            return;
        }
        // The lookup result is added even when null; StartPreLoadAniFxSet skips nulls.
        AnimationFxSetSheet aniFxSetSheet = SheetManager.GetInstance().GetAnimationFxSetSheet((uint)sheetId);
        if (mPreLoadAniFxSetList.Contains(aniFxSetSheet))
        {
            return;
        }
        mPreLoadAniFxSetList.Add(aniFxSetSheet);
    }

    public void StartPreLoadAniFxSet()
    {
        if (null == mPreLoadAniFxSetList)
        {
            return;
        }
        // Once loaded, pending sheets are discarded without loading.
        if (mLoadedAniFxSet)
        {
            mPreLoadAniFxSetList.Clear();
            return;
        }
        int cnt = mPreLoadAniFxSetList.Count;
        // Sheets are processed from last registered to first.
        for (int i = cnt - 1; i >= 0; i--)
        {
            AnimationFxSetSheet sheet = mPreLoadAniFxSetList[i];
            if (sheet == null)
            {
                continue;
            }
            RequireLoadAniFxSetResource(sheet);
        }
        mPreLoadAniFxSetList.Clear();
        mLoadedAniFxSet = true;
    }

    void PreLoadFx(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        // Weight 0 files the name in FxManager's high list.
        FxManager.GetInstance().PreLoadFxTemplate(name, 0);
    }

    void PreLoadAudio(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        AudioManager.GetInstance().PreLoadTemplate(name, 0);
    }

    //预加载动作相关的特效与音频资源
    void RequireLoadAniFxSetResource(AnimationFxSetSheet sheet)
    {
        if (sheet == null)
        {
            return;
        }

        // Each non-null entry's effect name is preloaded; empty names are skipped in PreLoadFx.
        List<AnimationFxSheet> FxList = sheet.FX;
        if (null != FxList)
        {
            for (int i = 0; i < FxList.Count; i++)
            {
                if (FxList[i] == null)
                {
                    continue;
                }
                PreLoadFx(FxList[i].PSName);
            }
        }

        AudioSheet tSheet = sheet.Audio;
        if (tSheet != null)
        {
            PreLoadAudio(tSheet.AudioName);
        }
    }
}
