/*
 * Drives the low-health and scene-entry screen effects through a ScreenBlendModes component. The
 * constructor subscribes to GEUserHpOrMpTooLow; for a low-health event it starts the pulsing alpha
 * blend and a warning sound attached to the camera, and otherwise it resets the effect and stops
 * the sound. ScreenStepOnStepShow, called at the end of a scene load, adds the component to the
 * main camera and fades its intensity from 0 to 1 over mBlendTime, then disables it. The mask
 * texture is loaded once and reused for later scenes.
 */
using UnityEngine;
using FenteDex;
using Common;

public class ScreenEffectManager : RealSingleton<ScreenEffectManager>
{

    /// <summary>
    /// Refers to the component added by the latest ScreenStepOnStepShow call. It is null before the
    /// first call, so health events that arrive earlier are ignored.
    /// </summary>
    private ScreenBlendModes mScreenBlendModes;
    private AudioManager.AudioInof info;

    private Texture2D mMaskTex;
    private float mBlendTime = 1.5f;

    public ScreenEffectManager()
    {
        ClientEventManager.Instance.AddProcessFunction(GameEventID.GEUserHpOrMpTooLow, OnUserHpOrMpTooLow);
    }

    public void OnInit()
    {
    }

    private void OnUserHpOrMpTooLow(ClientEvent eve)
    {
        if (eve == null)
        {
            return;
        }

        bool isLow = false;
        ScoresType scoresType = ScoresType.NB_SocresType;

        // Parameter 0 carries the low flag and parameter 1 carries the stat type.
        eve.GetParameter(ref isLow, 0);
        eve.GetParameter(ref scoresType, 1);

        // Only health events change the effect; other stat types are ignored.
        if (scoresType == ScoresType.SocresType_Health && mScreenBlendModes != null)
        {
            if (isLow)
            {
                mScreenBlendModes.blendMode = ScreenBlendModes.SceneBlendTypes.AlphaBlend;
                mScreenBlendModes.enabled = true;
                PlayAudio();
            }
            else
            {
                // Recovery restores the resting state: intensity at 1, Additive mode, and the
                // component disabled.
                mScreenBlendModes.intensity = 1;
                mScreenBlendModes.blendMode = ScreenBlendModes.SceneBlendTypes.Additive;
                mScreenBlendModes.enabled = false;
                StopAudio();
            }
        }
    }

    private void PlayAudio()
    {
        info = FenteDex.Singleton<AudioManager>.GetInstance().CreateAudioInfo(xyjClient.Setting.ScreenBlendAudio, Vector3.zero, 10);
        if (info == null || SmoothCameraAdvanced.Instance == null || SmoothCameraAdvanced.Instance.gameObject == null)
        {
            return;
        }
        
        // Attaching the sound to the camera at local zero makes it follow the camera.
        info.Parent(SmoothCameraAdvanced.Instance.gameObject.transform);
        info.GetTransform().localPosition = Vector3.zero;
        info.PlayAudio(true, 0f);
    }

    private void StopAudio()
    {
        if (info != null)
        {
            info.StopAudio();
            // The audio info is returned to the AudioManager and cleared, so calling StopAudio
            // again does nothing.
            FenteDex.Singleton<AudioManager>.GetInstance().GiveBackAudioInfo(info, 0f);
            info = null;
        }
    }

    /// <summary>
    /// Uses only the first collected asset. If no component exists when loading finishes, the
    /// texture is not stored, and the next ScreenStepOnStepShow requests it again.
    /// </summary>
    private void _onAssetLoadingComplete(BatchAssetEx batch)
    {
        if (batch != null && batch.collectDepAssets.Count > 0)
        {
            AssetCollectDepEx col = batch.collectDepAssets[0];
            if (col == null)
            {
                return;
            }
            if (mScreenBlendModes != null)
            {
                mMaskTex = col.GetAsset().Instantiate() as Texture2D;
                mScreenBlendModes.texture = mMaskTex;
            }
        }
    }

    private void OnTimeChange(float remainTime)
    {
        if (mScreenBlendModes != null && mBlendTime != 0)
        {
            // Intensity rises as the countdown runs out; with 0.75 seconds left of 1.5 it is 1 -
            // 0.5 = 0.5.
            mScreenBlendModes.intensity = 1 - remainTime / mBlendTime;
        }
    }

    private void OnTimeUp()
    {
        if (mScreenBlendModes != null)
        {
            // The component is disabled but stays on the camera.
            mScreenBlendModes.enabled = false;
        }
    }

    public void ScreenStepOnStepShow()
    {
        // 大世界主摄像机身上挂的组件
        mScreenBlendModes = Camera.main.gameObject.AddComponent<ScreenBlendModes>();
        // A new component is added on every call, starting fully transparent.
        if (mScreenBlendModes != null)
        {
            mScreenBlendModes.intensity = 0;
            // The shader is looked up by name, so it must be available at runtime under
            // "Hidden/ScreenBlendModes".
            mScreenBlendModes.overlayShader = Shader.Find("Hidden/ScreenBlendModes");

            // The countdown reports every frame, which gives a smooth fade.
            Singleton<CountDownManager>.GetInstance().RegisterCountDown(mBlendTime, OnTimeChange, OnTimeUp, CountDownManager.TimeChangeType.EveryFrame);

            // The mask is requested only when it is not cached yet; otherwise the cached texture
            // is assigned at once.
            if (mMaskTex == null)
            {
                string path = Singleton<CharacterVersionManager>.GetInstance().GetAssetPath("bg_xueliang");
                if (!string.IsNullOrEmpty(path))
                {
                    BatchAssetEx batch = AssetManager.instance.CreateBatchAsset(_onAssetLoadingComplete);
                    AssetManager.instance.AddAsset2Batch(batch, path, null, AssetPRI.DownloadPRI_Plain);
                    batch.FoundComplete();
                }
            }
            else
            {
                mScreenBlendModes.texture = mMaskTex;
            }
        }
    }


}
