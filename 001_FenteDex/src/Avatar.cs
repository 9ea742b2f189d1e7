/*
 * Renders a character's head-and-shoulders view into a texture and hands it out through a mask
 * material. Init calls InitCamera, which creates the mask material, a 300x300 render texture and
 * an orthographic camera that draws one layer, reusing any of these that already exist. Init then
 * records the character's position and calls SetFullCamera to parent the camera to the character
 * and place it. GetFullAvatar renders that camera on demand and returns the material with the
 * fresh texture. Clear destroys the texture, material and camera, so a later Init builds them
 * again.
 */
using UnityEngine;

public class Avatar
{
    private Material FullAvatarMat = null;	//머리 + 어깨 마스크용 마테리얼
    private RenderTexture mFullRenderTexture = null;	// 머리+어깨 텍스쳐
    private Camera FullAvatarCam = null;
    private Material mAvatarMat = null;	//아바타 마테리얼
    private RenderTexture mRenderTexture = null;	// 아바타 텍스쳐
    private Camera mAvatarCam = null;
    private Vector3 ObjPos = Vector3.zero;

    public Avatar()
    {
    }

    /// <summary>
    /// Gives the head-and-shoulders camera, which is null before InitCamera succeeds and after
    /// Clear.
    /// </summary>
    public Camera AvatarCamera
    {
        get
        {
            return FullAvatarCam;
        }
    }

    public void Clear()
    {
        GameObject.Destroy(mFullRenderTexture);
        mFullRenderTexture = null;

        GameObject.Destroy(FullAvatarMat);
        FullAvatarMat = null;

        // Unbinds the active render target before the camera is destroyed, so the destroyed
        // texture does not stay bound.
        RenderTexture.active = null;

        if (FullAvatarCam != null)
        {
            FullAvatarCam.targetTexture = null;
            GameObject.Destroy(FullAvatarCam.gameObject);
            FullAvatarCam = null;
        }
    }

    public bool Init(GameObject characterObj, int layer)
    {
        if (characterObj == null)
        {
            return false;
        }

        if (!InitCamera(layer))
        {
            return false;
        }
        // World position at Init time; SetFullCamera adds the per-character camera offset to it.
        ObjPos = characterObj.transform.position;

        SetFullCamera(characterObj);

        return true;
    }

    public Material GetFullAvatar()
    {
        // This runs before the null checks, so the texture becomes the active target even when
        // null is returned.
        RenderTexture.active = mFullRenderTexture;

        if (FullAvatarCam == null || FullAvatarMat == null)
        {
            return null;
        }

        // Manual render into the texture that InitCamera set as the camera's target.
        FullAvatarCam.Render();
        FullAvatarMat.SetTexture("_MainTex", mFullRenderTexture);
        return FullAvatarMat;
    }

    public void SetFullCamera(GameObject characterObj)
    {
        if (FullAvatarCam == null)
        {
            return;
        }
        FullAvatarCam.transform.position = Vector3.zero;
        FullAvatarCam.transform.rotation = Quaternion.identity;

        CameraRenderProperty comp = characterObj.GetComponent<CameraRenderProperty>();
        if (comp)
        {
            // The parent is set first and the world position after, so the camera sits at the
            // offset from where the character stood at Init.
            FullAvatarCam.transform.parent = characterObj.transform;
            FullAvatarCam.transform.position = comp.FullCameraPos + ObjPos;
            FullAvatarCam.transform.rotation = comp.FullCameraRot;
            FullAvatarCam.orthographicSize = comp.FullCameraOrthoGraphicSize;
            return;
        }
        FullAvatarCam.transform.parent = characterObj.transform;
        // The fallback puts the camera 2 units along the character's local forward, turned 180
        // degrees to face back at it; an ortho size of 0.5 shows 1 world unit vertically.
        FullAvatarCam.transform.localPosition = Vector3.forward * 2.0f;
        FullAvatarCam.orthographicSize = 0.5f;
        FullAvatarCam.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
    }

    public void InitializeCamera(ref Camera camera, Color color, int layer, float orthographicSize)
    {
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = color;
        camera.orthographic = true;
        camera.aspect = 1.0f;
        // Only the given layer is drawn; layer 8, for example, gives mask 256. The layer must lie
        // in 0 to 31.
        camera.cullingMask = 1 << layer;
        camera.orthographicSize = orthographicSize;
        camera.nearClipPlane = 0.0f;
    }

    public bool InitCamera(int layer)
    {
        if (FullAvatarMat == null)
        {
            Shader _shader = Shader.Find("TELMELIX/Custom/HeadMask");
            if (_shader == null)
            {
                return false;
            }
            FullAvatarMat = new Material(_shader);
            if (FullAvatarMat == null)
            {
                return false;
            }
        }

        if (mFullRenderTexture == null)
        {
            mFullRenderTexture = new RenderTexture(300, 300, 16);
            mFullRenderTexture.format = RenderTextureFormat.ARGB4444;
        }

        if (FullAvatarCam == null)
        {
            GameObject newCameraObj = new GameObject("FullAvatarCam");
            newCameraObj.AddComponent(typeof(Camera));
            GameObject.DontDestroyOnLoad(newCameraObj);
            FullAvatarCam = newCameraObj.camera;
            Color color = Color.white;
            // The clear colour is transparent white, so pixels the character doesn't cover have
            // alpha 0.
            color.a = 0;
            InitializeCamera(ref FullAvatarCam, color, layer, 0.85f);
            FullAvatarCam.targetTexture = mFullRenderTexture;
        }
        else
        {
            FullAvatarCam.cullingMask = 1 << layer;
        }

        return true;
    }
}
