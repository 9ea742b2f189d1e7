/*
 * Guides the user entity toward a target point with an arrow object placed at the user's position.
 * GuildTheStupidMan sets the target. While the target is non-zero, OnUpdate keeps the arrow on the
 * user every call and, every three seconds, either ends guidance on arrival or asks the navigation
 * agent for a path. A path of two or more points shows the arrow, which is loaded through an asset
 * batch on first use.
 */
using System;
using UnityEngine;
using FenteDex;

class PathGuilder : Singleton<PathGuilder>
{
    private Vector3 mEndPos;
    private Vector3 mTempVector3;
    private NavigationAgentComponent mNaviAgent;
    float mLastUpdateTime = 0;
    static private float sDeltaTime = 3;
    private UserEntity mUserEntity;
    private GameObject mGuildObject;

    public PathGuilder()
    {
        // The user entity and its navigation agent are captured once, at construction. Assigning
        // the static findPathSuccessed2 replaces any handler registered before.
        mUserEntity = EntityManager.GetInstance().GetUserEntity();
        if (mUserEntity != null)
        {
            mNaviAgent = mUserEntity.GetInstance().InstanceObject.GetComponent<NavigationAgentComponent>();

            NavigationAgentComponent.findPathSuccessed2 = new NavigationAgentComponent.FindPathSuccessed(OnFoundPath);
        }
    }

    ~PathGuilder()
    {
        mNaviAgent = null;
        mUserEntity = null;
    }

    private void SetEndPos(Vector3 endPos)
    {
        mEndPos = endPos;
    }
    private void TryFindPath()
    {
        mNaviAgent.FindPathToPostion(mEndPos, 10f);
    }
    private void DrawArrows()
    {
        // 这里创建一个对象，直接把对象改变一下位置就OK了
        if (mGuildObject != null)
        {
            mTempVector3.Set(0.0f, 0.0f, 0.0f);
            mGuildObject.SetActive(true);
            mGuildObject.transform.localEulerAngles = mTempVector3;
            mGuildObject.transform.position = mUserEntity.GetPosition();
        }
        else
        {
            // The arrow asset is resolved by name. Without a path nothing is shown, and each call
            // made while the arrow is missing starts a new batch.
            string guildName = "wojiaozanweifu";
            string assetPath = Singleton<CharacterVersionManager>.GetInstance().GetAssetPath(guildName);
            if (string.IsNullOrEmpty(assetPath))
            {
                return;
            }
            BatchAssetEx mBatch = AssetManager.instance.CreateBatchAsset(new BatchAssetEx.BatchComplete(LoadComplete));
            AssetCollectDepEx collectDep = AssetManager.instance.AddAsset2Batch(mBatch, assetPath, null);
            collectDep.depParams.Add(guildName);
            mBatch.FoundComplete();
        }
    }

    void LoadComplete(BatchAssetEx batch)
    {
        if (batch != null && batch.collectDepAssets.Count > 0)
        {
            AssetCollectDepEx partAsset = batch.collectDepAssets[0];
            if (partAsset == null)
                return;

            // The first batch asset is instantiated, and DrawArrows is called again, now taking
            // the positioning branch.
            mGuildObject = partAsset.GetAsset().Instantiate() as GameObject;
            DrawArrows();
        }
    }

    void OnFoundPath(Vector3[] pathPos, SimpleAI.Navigation.IPathTerrain pathTerrain)
    {
        if (pathPos.Length >= 2)
        {
            DrawArrows();
        }
    }

    public void GuildTheStupidMan(Vector3 pos)
    {
        mEndPos = pos;
    }

    public void OnUpdate()
    {
        // A target of exactly (0,0,0) means no guidance, so a target at the world origin is
        // treated as off.
        if (mEndPos.x != 0 || mEndPos.y != 0 || mEndPos.z != 0)
        {
            //提前执行高频率操作
            if (mGuildObject != null)
            {
                if (mGuildObject.activeInHierarchy)
                    mGuildObject.transform.position = mUserEntity.GetPosition();
            }
            // With sDeltaTime 3 and a last update at 10.0, a call at 12.5 only moves the arrow,
            // while a call at 13.0 runs the path update.
            if (Time.time - mLastUpdateTime < sDeltaTime)
                return;
            LowFrequencyUpdate();
            mLastUpdateTime = Time.time;
        }
    }
    /// <summary>
    /// 低频率的路径更新
    /// </summary>
    private void LowFrequencyUpdate()
    {
        if (Arrived())
        {
            mEndPos.Set(0, 0, 0);
            ObjectCommon.SetActive(mGuildObject, false);
        }
        else
        {
            TryFindPath();            
        }
    }

    private bool Arrived()
    {
        // Arrival checks x and z within one unit and ignores height. For example, target (5,0,5)
        // and user (5.8,3,4.3) counts as arrived.
        if (System.Math.Abs(mEndPos.x - mUserEntity.GetPosition().x) < 1)
            if (System.Math.Abs(mEndPos.z - mUserEntity.GetPosition().z) < 1)
                return true;
        return false;
    }
}
