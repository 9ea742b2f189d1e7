/*
 * Keeps one NPC marker on the radar: a GameObject named after the NPC key, with a sliced sprite
 * chosen from the NPC's state. The owner creates the marker, parents it with SetInfo, moves it
 * with SetLocation, and hides or restores it with UnActive and ReActive. IsFree reports a hidden
 * marker that SetData can reuse for another NPC. AnchorIcon maps the state to a sprite name and
 * scale, and UpdataSpriteIcon applies the sprite once its atlas is available, passing itself as
 * the load callback.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using FenteDex;
using static xyjClient;

/// <summary>
/// NPC基本信息，但是这个类没有Update函数，NPC图标信刷新要在RadarPanel的Update里执行，外部不要调用这个类的接口进行修改
/// </summary>
class RadarNPCInfo
{
    //NPC自己的信息
    UIAtlas mAtlatResource = null;        //NPC图标资源
    uint npcAlias = 0;                    //NPC的key
    uint state = 0;                       //NPC提示信息
    GameObject mGameObject = null;        //NPC的图标实例
    UISlicedSprite mIcon = null;          //NPC图标
    UIResourceManager.SpriteSet mSpriteSet = null;  //存储NPC图标信息
    bool mIsFree = false;                 //NPC是否已经离开

    public RadarNPCInfo(uint alias, uint state) //构造函数
    {
        Init(alias, state);
    }
	
	/// <summary>
	/// These static fields are scratch space shared by all instances; each AnchorIcon call
	/// overwrites them before use.
	/// </summary>
	static List<UIResourceManager.SpriteSet> tempSprite = new List< UIResourceManager.SpriteSet >();    //用来临时存储NPC图标信息
	static Vector3 mTempVct3Container = new Vector3();

	static StringBuilder mStrBuilder = new StringBuilder( 20 );         //图标资源名称

    /// <summary>
    /// Init creates a new GameObject on each call, whereas SetData changes the key and state
    /// without creating one.
    /// </summary>
    public void Init(uint alias, uint state)         // 初始化函数
    {
        mGameObject = new GameObject(alias.ToString());  //实例化图标
        npcAlias = alias;
        this.state = state;
        mIsFree = false;
    }

    /// <summary>
    /// Does not refresh the icon; ChangeIcon or ReActive must follow for a new state to show.
    /// </summary>
    public void SetData(uint alias, uint state)      //更改NPC更新用的数据
    {
        npcAlias = alias;
        this.state = state;
        mIsFree = false;
    }

    public bool IsFree()                             //查询NPC是否已经离开
    {
        return mIsFree;
    }

    public void SetLocation(Vector3 location)        //更改NPC在小地图的位置
    {
        if (mGameObject == null) return;             //只更改位置，其他动作不执行
        mGameObject.transform.localPosition = location;
    }

    public void SetInfo(Transform parent)             //设置NPC所在的小地图
    {
        if (mGameObject == null) return;
        mGameObject.transform.parent = parent;        //设置NPC的位置
		// The marker sits slightly forward on z with unit scale until AnchorIcon sets its final
		// scale.
		mTempVct3Container.Set( 0f, 0f, -0.1f );
		mGameObject.transform.localPosition = mTempVct3Container;
		mTempVct3Container.Set( 1f, 1f, 0.1f );
		mGameObject.transform.localScale = mTempVct3Container;
        mGameObject.layer = NGUIExTools.mUILayer;  //设置NPC的图层
        AnchorIcon();                             //设置NPC的图标
    }

    public uint GetAlias()                        //获取NPCkey函数
    {
        return npcAlias;
    }

    public void ReActive()                       //NPC重现
    {
        mIsFree = false;
        if (mGameObject != null)
        {
            mGameObject.SetActive(true);
            AnchorIcon();
        }
    }

    public void UnActive()                       //NPC消失
    {
        mIsFree = true;
        if (mGameObject != null)
        {
            mGameObject.SetActive(false);
        }
    }

    public void ChangeIcon()                     //NPC图标改变
    {
        AnchorIcon();
    }

    private void AnchorIcon()                    //设置NPC的图标
    {
		// 图片大小配置信息
		if( Setting.Platform == GamePlatform.Win )
		{
			mTempVct3Container.Set(10f, 10f, 1f); 
		}
		else
		{
			mTempVct3Container.Set( 4f, 4f, 1f );   //设置NPC图标的缩放比例
		}
        
		
		// The scale is chosen per platform before the null check, and a case below may overwrite
		// it.
		mStrBuilder.Length = 0;
        if (mGameObject == null) return;

        // For example, a teleport state gives sprite name Radar_Icon_Teleport at scale 16 by 16 on
        // every platform. An unlisted state gets Radar_Icon_NPC at the platform default: 10 on
        // Windows, 4 elsewhere.
        switch ((TNPCMissionGiverState)state )   //按不同的等级设置不同的类型和大小
        {
            case TNPCMissionGiverState.ListHasAlreadyTakenMissions:  //含有已接任务
            case TNPCMissionGiverState.ListHasAvailableMission: //含有可接任务
            case TNPCMissionGiverState.ListHasAlreadyDoneMissions:  //含有已完成任务
                mStrBuilder.Append(QuestIconManager.GetInstance().GetQuestSymbol((TNPCMissionGiverState)state ));
		        if( Setting.Platform == GamePlatform.Win )
		        {
		            mTempVct3Container.Set( 16f, 14f, 1f );
		        }
		        else
		        {
		            mTempVct3Container.Set( 16f, 16f, 1f );
		        }
                break;

            case TNPCMissionGiverState.NpcTeleportState: //NPC飞鞋
            case TNPCMissionGiverState.EnterDgTpState:   //进入地下城
            case TNPCMissionGiverState.LeaveDgTpState:   //离开地下城
                mTempVct3Container.Set( 16f, 16f, 1f );
                mStrBuilder.Append("Radar_Icon_Teleport");
                break;
            default:
                mStrBuilder.Append("Radar_Icon_NPC");
                break;
        }

        if (mGameObject != null) mGameObject.transform.localScale = mTempVct3Container;
		// TryGetValue sets tempSprite to the map's list or to null. Only the first sprite set is
		// used, and a missing name leaves the previous sprite in place.
		UIResourceManager.instance.mSpriteMap.TryGetValue( mStrBuilder.ToString(), out tempSprite );      //查询获取图标资源
		if( tempSprite != null && tempSprite.Count > 0 )
		{
			mSpriteSet = tempSprite[ 0 ];
			UpdataSpriteIcon(null);
		}
    }

	/// <summary>
	/// The asset argument is ignored and mSpriteSet is reread, so the method works both as a direct
	/// call and as the atlas load callback.
	/// </summary>
	private void UpdataSpriteIcon( AssetCollectDepEx assetDep )  //设置NPC图标时的回调函数
	{
		if( mSpriteSet == null
		|| string.IsNullOrEmpty( mSpriteSet.atlas ))
		{
			mAtlatResource = null;
		}
		else
		{
			mAtlatResource = UIResourceManager.instance.GetAtlasResource( mSpriteSet.atlas, mIcon, new AssetCollectDepEx.AssetCollectDepComplete( UpdataSpriteIcon )) ;
		}
		
		// The sprite component is added once and reused on later calls.
		if( mIcon == null)
		{
			mIcon = mGameObject.AddComponent< UISlicedSprite >();            //添加图标类
		}
		
		if( mSpriteSet != null )
		{
	        mIcon.atlas = mAtlatResource;                    //显示图标
	        mIcon.spriteName = mSpriteSet.sprite;
 			mIcon.enabled = true;
		}
		else
		{
			// Without a sprite set, the icon is blanked rather than removed.
			mIcon.spriteName = string.Empty;
			mIcon.atlas = null;
		}
	}
}
