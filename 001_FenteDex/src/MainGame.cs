/*
 * Per-frame driver for the in-game state. OnInit points the camera at the user entity and loads
 * the game managers in a fixed order. OnUpdate and OnLateUpdate spread work over frames by
 * Time.frameCount parity and every 30th frame, and AnimitionChanged reacts to the user's animation
 * state. CurTick and OldTick throttle position sends, while mUser is fetched lazily in OnUpdate
 * and cleared by ReturnLogin. Each entry point logs any exception, which ends that call's
 * remaining steps but not later frames.
 */
using System;
using Common;
using FenteDex;
using ZenraLix;
using UnityEngine;

public class MainGame : Singleton<MainGame>
{
    /// <summary>
    /// CurTick is refreshed from the server-synced tick in every OnUpdate. OldTick holds the tick
    /// of the last position send or of the last movement state change.
    /// </summary>
    public uint CurTick;
    uint	OldTick;

    UserEntity  mUser;
    /// <summary>
    /// mDoubleDelta collects time until the next even frame. mThirtyDelta collects time until the
    /// next frame count divisible by 30, for example about 0.5 s at 60 fps.
    /// </summary>
    float mDoubleDelta = 0f;
    float mThirtyDelta = 0f;
    ~MainGame()
    {
    }

    public static CameraState mCameraState = null;

	public void OnInit (bool isFirstEnter)
    {
		// The camera is initialised first. An exception in any Load call skips every manager after
		// it in the list.
		try
		{
            //相机展示需要的初始化
            OnCameraInit();
            GuideFx.GetInstance().Init();
            ScriptsLoader.Clear();
            HardWareQuality.SetQualityAll();
            // 对于主页面在一起的初始化放在这儿，用户进入就有用的东西，而不是每次都要的。
            Riches.GetInstance().Load();
            QuestManager.Instance().Load();
            TeamManager.GetInstance().Load();
            ShortcutManager.GetInstance().Load();
            MountManager.GetInstance().Load();
            MenuManager.GetInstance().Load();
            TradeManager.GetInstance().Load();
            UIController.GetInstance().Load();
            UIUseFlag.GetInstance().Load();
            MagicWeaponManager.GetInstance().Load();
            LoginMissionManager.GetInstance().Load();
            GrowUpMissionManager.GetInstance().Load();
            VipMissionManager.GetInstance().Load();
            RechargeMissionManager.GetInstance().Load();
            ActivityManager.GetInstance().Load();
            TeamPvEManager.GetInstance().Load();
            DailyManager.GetInstance().Load();
            GemSlotManager.GetInstance().Load();
            VipManager.GetInstance().Load();

        // The entity stored under id 0, if it is a UserEntity, gets the camera and a scene change.
        // Without it, GEClientReady is pushed instead.
        UserEntity user = EntityManager.GetInstance().GetEntity(0) as UserEntity;

    	if(user != null)
    	{
		    SmoothCameraAdvanced.Instance.SetCameraTransfom (user.GetInstance().GetTransform());
		    user.ChangedScence();
    	}
        else
        {
            RealSingleton<ClientEventManager>.GetInstance().PushEvent(Common.GameEventID.GEClientReady);
        }
	}
	catch (System.NullReferenceException e) {
		UnityEngine.Debug.LogError ("MainGame Init NullReferenceException:" + e);
	} catch (System.ArgumentOutOfRangeException argEx) {
		UnityEngine.Debug.LogError ("MainGame Init ArgumentOutOfRangeException:" + argEx);
	} catch (Exception ex) {
		UnityEngine.Debug.LogError ("MainGame Init OtherException:" + ex);
	}
}

    public void ReturnLogin()
    {
        // Dropping mUser makes the next 30th-frame update fetch the user again and register the
        // animation delegate again.
        CurTick = 0;
        OldTick = 0;
        mUser = null;
    }

    private void OnCameraInit()
    {
        SmoothCameraAdvanced.Instance.OnInit();
        // The main camera's CameraState sight value is cast to the camera sight enum. When the
        // component is missing, Default is used.
        mCameraState = Camera.main.gameObject.GetComponent<CameraState>();
        if (mCameraState != null)
        {
            SmoothCameraAdvanced.Instance.SightType = (SmoothCameraAdvanced.CameraSight)mCameraState.SightType;
        }
        else
        {
            SmoothCameraAdvanced.Instance.SightType = SmoothCameraAdvanced.CameraSight.Default;
        }
    }
    public void AnimitionChanged(TAnimStateStateId stateFrom, TAnimStateStateId stateTo)
    {
        // A transition to the same state is ignored. Leaving any attack or Chongfeng state ends
        // the user action in PhraseManager.
        if (stateFrom == stateTo)
            return;

        switch ( stateFrom )
        {
            case TAnimStateStateId.Attack3:
            case TAnimStateStateId.Attack5:
            case TAnimStateStateId.Attack4:
            case TAnimStateStateId.Chongfeng:
            case TAnimStateStateId.Attack6:
            case TAnimStateStateId.Attack7:
            case TAnimStateStateId.Attack8:
            case TAnimStateStateId.Attack9:
            case TAnimStateStateId.Attack1:
            case TAnimStateStateId.Attack2:
                Singleton<PhraseManager>.GetInstance().OnUserActionEnd();
                break;
            default:break;
        }

        switch ( stateTo )
        {
            case TAnimStateStateId.Run:
            case TAnimStateStateId.Walk:
            case TAnimStateStateId.WithWeaponRun:
                // Entering run or walk restarts the send interval. Entering stand sends the
                // position at once and then restarts it.
                OldTick = CurTick;
                break;
            case TAnimStateStateId.Stand:
            case TAnimStateStateId.Stand1:
                mUser.SendNowPos(true);
                OldTick = CurTick;
                break;
            default :break;

        }
    }

    public void OnUpdate (float deltaTime)
    {
		try
		{
            mDoubleDelta += deltaTime;
            mThirtyDelta += deltaTime;
            // The parameter deltaTime drives entity updates and the accumulators.
            CurTick = ClientTime.GetInstance().SynServerTick;

            Singleton<HttpAccessor>.GetInstance().OnUpdate(Time.deltaTime);
            Singleton<CountDownManager>.GetInstance().Update();
        	EntityManager.GetInstance().UpdateAllEntity(deltaTime);

				if( mUser != null)
				{
                    // Example: with interval 10 and OldTick 100, a send can happen once CurTick
                    // reaches 110. OldTick advances even when the user is not moving, so the next
                    // check waits another full interval.
                    uint sendPosInterval = DungeonManager.GetInstance().GetSendPosInterval();
                    if (CurTick >= this.OldTick + sendPosInterval)
					{
						if(mUser.EntityIsMove())
						{
							mUser.SendNowPos(true);
						}
						OldTick = CurTick;
					}
				}

            Singleton<CustomManager>.GetInstance().OnUpdate();

            if (SmoothCameraAdvanced.Instance != null)
                SmoothCameraAdvanced.Instance.OnUpdate();

            // Even frames receive the time accumulated over roughly two frames.
            if (Time.frameCount % 2 == 0)
            {
                GuideExManager.GetInstance().OnUpdate(mDoubleDelta);
                PhraseManager.GetInstance().OnUpdate(mDoubleDelta);
                AIController.GetInstance().OnUpdate(mDoubleDelta);
                mDoubleDelta = 0f;

                // This branch is nested in the even-frame branch, and every multiple of 30 is
                // even, so it runs once per 30 frames.
                if (Time.frameCount % 30 == 0)
                {
                    // 隔一段时间，更换装备推荐
                    EquipSuggestionManager.GetInstance().OnUpdate(mThirtyDelta);
                    PvPManager.GetInstance().OnUpdate(mThirtyDelta);
                    RankManager.GetInstance().Update(mThirtyDelta);
                    AIController.GetInstance().MakeOverGround();
                    PetHouseManager.GetInstance().OnUpdate(mThirtyDelta);

                    // 避免对象长期不存在指针异常
                    if (mUser == null)
                    {
                        // The user is looked up at most once every 30 frames. The delegate is
                        // registered once per successful fetch.
                        mUser = EntityManager.GetInstance().GetUserEntity();
                        if (mUser != null)
                        {
                            mUser.AddAnimitionChangedDelgate(new UserEntity.AnimitionChanged(this.AnimitionChanged));
                        }
                    }

                    PetHouseManager.Instance.PlayHatchFx(mThirtyDelta);

                    mThirtyDelta = 0f;
                }
            }
           
            }
	catch (System.NullReferenceException e) {
		UnityEngine.Debug.LogError ("MainGame NullReferenceException:" + e.ToString());
	} catch (System.ArgumentOutOfRangeException argEx) {
		UnityEngine.Debug.LogError ("MainGame ArgumentOutOfRangeException:" + argEx.ToString());
    } catch (Exception ex) {
		UnityEngine.Debug.LogError ("MainGame OtherException:" + ex.ToString());
	}
    }
    
    public void OnLateUpdate(float deltaTime)
    {
		try
		{
            //首先要把所有缓存着的事件发送出去
            RSingleton<DBRoot>.GetInstance().FlushObserversCalls();
            ProjectileManager.GetInstance().Update();
                // 对于手机端来说，这些脚本可以降低频率执行
                if (Time.frameCount % 2 != 0)
                {
                    UIFrameFxManager.GetInstance().OnUpdate();
                    UIParticleFxManager.GetInstance().OnUpdate();
                    SceneFxManager.GetInstance().OnUpdate();
                    ChatManager.GetInstance().Update();
                }
                else
                {
                    float fDelta = deltaTime * 2;
                    AudioManager.GetInstance().Update(fDelta);
                    FxManager.GetInstance().Update(fDelta);
                    PickManager.GetInstance().OnUpdate();
                    GuideManager.GetInstance().Update();
                    GuideFx.GetInstance().Update();
                }
        }
        catch (System.NullReferenceException e)
        {
            UnityEngine.Debug.LogError ("MainGame NullReferenceException:" + e.ToString());
        }
        catch (System.ArgumentOutOfRangeException argEx)
        {
            UnityEngine.Debug.LogError ("MainGame ArgumentOutOfRangeException:" + argEx.ToString());
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError ("MainGame OtherException:" + ex.ToString());
        }
    }
    
    public void OnExit ()
    {
        
    }
}
