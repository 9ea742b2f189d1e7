/*
 * Keeps a cursor sprite on the mouse position in NGUI space and lets other code swap its sprites
 * through a static instance. Start records each sprite's original atlas and sprite name, which
 * Clear later restores through Set and SetQuality. Each setter calls Update at once, so the cursor
 * moves without waiting a frame.
 */
#define USE_MOUSE
using UnityEngine;

/// <summary>
/// Helper script that moves the specified transform to match the current [NGUI] mouse position.
/// </summary>

public class GameUICursor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static calls do nothing while it is null.
    /// </summary>
    private static GameUICursor mInstance;

	public static GameUICursor instance
	{
		get{return mInstance;}
	}

	public Camera uiCamera;

	Transform mTrans;
	public UISprite mSprite;
	UIAtlas mAtlas;
	string mSpriteName;

    // Quality mouse pointer controls
    public UISprite mQualitySprite;
    UIAtlas mQualityAtlas;
    string mQualitySpriteName;

    private void Awake()
    {
        mInstance = this;
    }

    private void OnDestroy()
    {
        mInstance = null;
    }

	private void Start()
	{
		mTrans = transform;

        if (mSprite != null)
        {
            mSprite.pivot = UIWidget.Pivot.TopLeft;
            mAtlas = mSprite.atlas;
            mSpriteName = mSprite.spriteName;
            // Depth 10 draws the main cursor above the quality sprite at depth 8.
            mSprite.depth = 10;
        }

        // Quality pointer handling
        if (mQualitySprite != null)
        {
            mQualitySprite.pivot = UIWidget.Pivot.TopLeft;
            mQualityAtlas = mQualitySprite.atlas;
            mQualitySpriteName = mQualitySprite.spriteName;
            mQualitySprite.depth = 8;
        }

		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	private void Update()
	{
		if (mSprite != null && mSprite.atlas != null)
		{
			Vector3 pos = Input.mousePosition;

			if (uiCamera != null)
			{
				// Since the screen can be of different than expected size, we want to convert
				// mouse coordinates to view space, then convert that to world position.
				pos.x = Mathf.Clamp01(pos.x / Screen.width);
				pos.y = Mathf.Clamp01(pos.y / Screen.height);

				// On a 1920x1080 screen, mouse (960, 540) becomes viewport (0.5, 0.5), and
				// positions outside the window clamp to the edges before conversion to world
				// space.
				mTrans.position = uiCamera.ViewportToWorldPoint(pos);

				// For pixel-perfect values, we need to round off the value
				if (uiCamera.isOrthoGraphic)
				{
					Vector3 vec = NGUIMath.ApplyHalfPixelOffset(mTrans.localPosition, mTrans.localScale);
					// A z of -300 keeps the cursor at a fixed local depth.
					vec.z = -300f;
					mTrans.localPosition = vec;
				}
			}
			else
			{
				// Simple calculation that assumes that the camera is of fixed size
				pos.x -= Screen.width * 0.5f;
				pos.y -= Screen.height * 0.5f;
				// Coordinates are taken relative to the screen centre, so (960, 540) on 1920x1080
				// becomes (0, 0).
				Vector3 vec = NGUIMath.ApplyHalfPixelOffset(pos, mTrans.localScale);
				vec.z = -300f;
				mTrans.localPosition = vec;
			}
		}
	}

    /// <summary>
    /// Restores the sprites captured in Start; before Start runs, the stored atlas and names are
    /// null.
    /// </summary>
    public static void Clear()
    {
        if (mInstance == null) return;
        Set(mInstance.mAtlas, mInstance.mSpriteName);
        // Quality mouse pointer handling
        SetQuality(mInstance.mQualityAtlas, mInstance.mQualitySpriteName);
    }

    public static void Set(UIAtlas atlas, string sprite)
    {
        if (mInstance != null && mInstance.mSprite != null)
        {
            mInstance.mSprite.atlas = atlas;
            mInstance.mSprite.spriteName = sprite;
            mInstance.Update();
        }
    }

    public static void SetQuality(UIAtlas atlas, string sprite)
    {
        if (mInstance != null && mInstance.mQualitySprite != null)
        {
            mInstance.mQualitySprite.atlas = atlas;
            mInstance.mQualitySprite.spriteName = sprite;
            mInstance.Update();
        }
    }
}
