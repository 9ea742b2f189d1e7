/*
 * Renders a chosen model through a secondary camera into one of three render textures and shows it
 * on screen, letting the mouse pan, orbit and zoom the view. Start and Init prepare the textures
 * and parent FullAvatarCam under this object's camera, so every move of the main camera carries it
 * along. Each Update reacts to a changed model or animation, handles one input action, then
 * renders FullAvatarCam manually, and OnGUI draws whichever texture RenderTargetType selects.
 * Shift+S copies the current camera pose into a CameraRenderProperty on the model and writes all
 * three framings to a per-model file.
 */
using UnityEngine;
using System.IO;

public class CameraRender : MonoBehaviour
{
	/// <summary>
	/// Selects which render texture FullAvatarCam targets and which framing's saved values are read
	/// and written.
	/// </summary>
	public enum ERenderTargetType
	{
		EFullRenderTarget,
		EHalfRenderTarget,
		EHeadRenderTarget,
	}

	public enum ECameraType
	{
		EOrthoGraphic,
		EProjectionGraphic,
	}

	public GameObject NewObj;
	/// <summary>
	/// Model seen on the previous frame; Update compares it with NewObj to detect a swap.
	/// </summary>
	private GameObject OldObj;
	public int DeltaScale = 1;
	public string NewPlayAnimName = "stand";
	/// <summary>
	/// Last animation played, compared each frame so that a change to NewPlayAnimName restarts
	/// playback.
	/// </summary>
	private string OldPlyAnimname = "stand";
	public Texture aTexture;
	/// <summary>
	/// Mouse position from the previous frame; each drag uses the per-frame difference and then
	/// overwrites it.
	/// </summary>
	private Vector3 OldPos;

	private RenderTexture mFullRenderTexture = null;
	private RenderTexture mHalfRenderTexture = null;
	private RenderTexture mHeadRenderTexture = null;
	private Texture2D FullSourceRender = null;
	private Texture2D HalfSourceRender = null;
	private Texture2D HeadSourceRender = null;
	private ERenderTargetType RenderTargetType = ERenderTargetType.EFullRenderTarget;
	public Camera FullAvatarCam;
	public Texture UITex;
	/// <summary>
	/// Project root ending in a slash, derived in Start, used as the prefix for the save folder.
	/// </summary>
	private string AssetPath;

	void Init ()
	{
		// Creates the three targets, 300, 256 and 80 pixels square with a 24-bit depth buffer, and
		// starts on the full framing.
		mFullRenderTexture = new RenderTexture(300, 300, 24);
		mHalfRenderTexture = new RenderTexture(256, 256, 24);
		mHeadRenderTexture = new RenderTexture(80, 80, 24);
		RenderTexture.active = mFullRenderTexture;
		FullAvatarCam.targetTexture = mFullRenderTexture;
		// Parenting makes FullAvatarCam follow this camera's pan and orbit; CameraInit then resets
		// or loads its pose.
		FullAvatarCam.transform.parent = gameObject.camera.transform;
		CameraInit();
	}

	// Use this for initialization
	void Start ()
	{
		// Without a model nothing is created, and Update keeps returning early because OldObj
		// stays null.
		if(NewObj == null)
		{
			return;
		}
		Init();
		OldObj = NewObj;
		// Default framing: one unit in front of the model along its forward axis, looking back at
		// its pivot.
		gameObject.camera.transform.position = NewObj.transform.position + NewObj.transform.forward;
		gameObject.camera.transform.LookAt(NewObj.transform.position);
		if(NewObj.animation != null && NewObj.animation[NewPlayAnimName] != null)
		{
			NewObj.animation.Play(NewPlayAnimName);
			NewObj.animation[NewPlayAnimName].wrapMode = WrapMode.Loop;
			OldPlyAnimname = NewPlayAnimName;
		}
		// Puts the model and its active children on the User layer; on a swap, Update returns the
		// previous model to layer 0.
		SetObjAllChildLayer(NewObj, LayerMask.NameToLayer("User"));

		AssetPath = Application.dataPath;
		// For example, a dataPath of C:/Proj/Assets gives C:/Proj/, cutting at the last
		// occurrence of Assets; without one, the data folder itself is used.
		int assetsIndex = AssetPath.LastIndexOf("Assets");
		AssetPath = assetsIndex >= 0 ? AssetPath.Substring(0, assetsIndex) : AssetPath + "/";
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(NewObj == null || OldObj == null)
		{
			return;
		}
		if(NewObj != OldObj)
		{
			// The outgoing model's hierarchy goes back to layer 0 before the new one takes the
			// User layer.
			SetObjAllChildLayer(OldObj, 0);
			OldObj = NewObj;
			if(NewObj.animation != null && NewObj.animation[NewPlayAnimName] != null)
			{
				NewObj.animation.Play(NewPlayAnimName);
				NewObj.animation[NewPlayAnimName].wrapMode = WrapMode.Loop;
			}
			SetObjAllChildLayer(NewObj, LayerMask.NameToLayer("User"));
			// A CameraRenderProperty on the new model restores its saved framing; otherwise the
			// default framing is used.
			CameraRenderProperty tem = NewObj.GetComponent<CameraRenderProperty>();
			if(tem == null)
			{
				gameObject.camera.transform.position = NewObj.transform.position + NewObj.transform.forward;
				gameObject.camera.transform.LookAt(NewObj.transform.position);
			}
			else
			{
				LoadObjCameraProperty(tem);
			}
		}
		// Replays only when the name changed and the clip exists; a missing clip leaves
		// OldPlyAnimname unchanged, so it is retried each frame.
		if(OldPlyAnimname != NewPlayAnimName && NewObj.animation != null && NewObj.animation[NewPlayAnimName] != null)
		{
			NewObj.animation.Play(NewPlayAnimName);
			NewObj.animation[NewPlayAnimName].wrapMode = WrapMode.Loop;
			OldPlyAnimname = NewPlayAnimName;
		}
		// The branches form one else-if chain, so only one action runs per frame; holding S, even
		// without Shift, blocks the number keys and all mouse handling.
		if(Input.GetKey(KeyCode.S))
		{
			if(Input.GetKey(KeyCode.LeftShift))
			{
				// GetKey is true on every frame the keys are held, so the save below repeats each
				// frame while Shift+S stays down.
				CameraRenderProperty tem = NewObj.GetComponent<CameraRenderProperty>();
				if(tem == null)
				{
					tem = NewObj.AddComponent<CameraRenderProperty>();
				}
				if(RenderTargetType == ERenderTargetType.EFullRenderTarget)
				{
					// Position is stored relative to the model so it can be reapplied wherever the
					// model stands.
					tem.FullCameraPos = FullAvatarCam.transform.position - NewObj.transform.position;
					tem.FullCameraRot = FullAvatarCam.transform.rotation;
					tem.FullCameraOrthoGraphicSize = FullAvatarCam.orthographicSize;
					tem.FullCameraIsProjection = !FullAvatarCam.isOrthoGraphic;
				}
				else if(RenderTargetType == ERenderTargetType.EHalfRenderTarget)
				{
					tem.HalfCameraPos = FullAvatarCam.transform.position - NewObj.transform.position;
					tem.HalfCameraRot = FullAvatarCam.transform.rotation;
					tem.HalfCameraOrthoGraphicSize = FullAvatarCam.orthographicSize;
					tem.HalfCameraIsProjection = !FullAvatarCam.isOrthoGraphic;
				}
				else if(RenderTargetType == ERenderTargetType.EHeadRenderTarget)
				{
					tem.HeadCameraPos = FullAvatarCam.transform.position - NewObj.transform.position;
					tem.HeadCameraRot = FullAvatarCam.transform.rotation;
					tem.HeadCameraOrthoGraphicSize = FullAvatarCam.orthographicSize;
					tem.HeadCameraIsProjection = !FullAvatarCam.isOrthoGraphic;
				}
				// SetProperty copies all three framings, so the file always holds every framing,
				// not just the one being edited.
				CameraTemProperty Camtem = new CameraTemProperty();
				SetProperty(Camtem, tem);
				string Path = AssetPath + "/AssetsData/RenderTarget";
				if(Directory.Exists(Path) == false)
				{
					Directory.CreateDirectory(Path);
				}
				// One file per model name; another model with the same name overwrites it.
				Path = Path + "/" + NewObj.name + ".dat";
				Camtem.Save(Path);
			}
		}
		else if(Input.GetKey(KeyCode.Alpha1))
		{
			RenderTargetType = ERenderTargetType.EFullRenderTarget;
			FullAvatarCam.targetTexture = mFullRenderTexture;
			CameraInit();
		}
		else if(Input.GetKey(KeyCode.Alpha2))
		{
			RenderTargetType = ERenderTargetType.EHalfRenderTarget;
			FullAvatarCam.targetTexture = mHalfRenderTexture;
			CameraInit();
		}
		else if(Input.GetKey(KeyCode.Alpha3))
		{
			RenderTargetType = ERenderTargetType.EHeadRenderTarget;
			FullAvatarCam.targetTexture = mHeadRenderTexture;
			CameraInit();
		}
		else if(Input.GetMouseButtonDown(0))
		{
			OldPos = Input.mousePosition;
		}
		else if(Input.GetMouseButton(0))
		{
			// Y is inverted because screen Y grows upward; dragging right by 100 pixels moves the
			// camera 1 unit along world X.
			Vector3 pos = new Vector3(Input.mousePosition.x - OldPos.x, OldPos.y - Input.mousePosition.y, 0);
			gameObject.camera.transform.position += pos * 0.01f;
			OldPos = Input.mousePosition;
		}
		else if(Input.GetMouseButtonDown(1))
		{
			OldPos = Input.mousePosition;
		}
		else if(Input.GetMouseButton(1))
		{
			Vector3 pos = new Vector3(Input.mousePosition.x - OldPos.x, OldPos.y - Input.mousePosition.y, 0);
			// Horizontal motion orbits around the world up axis through the model and vertical
			// motion around the camera's left axis, one degree per pixel.
			if(Mathf.Abs(pos.x) > 0.01f)
			{
				gameObject.camera.transform.RotateAround(NewObj.transform.position, Vector3.up, pos.x);
			}
			if(Mathf.Abs(pos.y) > 0.01f)
			{
				gameObject.camera.transform.RotateAround(NewObj.transform.position, -gameObject.camera.transform.right, pos.y);
			}
			OldPos = Input.mousePosition;
		}
		else if(Input.GetMouseButtonDown(2))
		{
			OldPos = Input.mousePosition;
		}
		else if(Input.GetMouseButton(2))
		{
			Vector3 pos = new Vector3(Input.mousePosition.x - OldPos.x, OldPos.y - Input.mousePosition.y, 0);
			// Dragging down 100 pixels gives pos.y = 100 and shrinks the size by 0.1, zooming in;
			// a step that would bring the size to 0 or below is ignored.
			float oldSize = FullAvatarCam.orthographicSize;
			FullAvatarCam.orthographicSize -= pos.y * 0.001f;
			if(FullAvatarCam.orthographicSize <= 0)
			{
				FullAvatarCam.orthographicSize = oldSize;
			}
			OldPos = Input.mousePosition;
		}
		// Rendered manually every frame, including frames when no input branch ran.
		FullAvatarCam.Render();
	}

	void OnGUI()
	{
		// Draws the selected target at the top left with a label at mid-screen; the full target is
		// drawn over UITex and stretched from 300 to 310 pixels.
		if(RenderTargetType == ERenderTargetType.EFullRenderTarget)
		{
			if(UITex != null)
			{
				GUI.DrawTexture(new Rect(10,10,UITex.width,UITex.height), UITex);
			}
			GUI.DrawTexture(new Rect(10, 10, 310, 310), mFullRenderTexture);
			GUI.TextArea(new Rect(Screen.width/2, 30, 120, 20), "full rendertarget");
		}
		else if(RenderTargetType == ERenderTargetType.EHalfRenderTarget)
		{
			GUI.DrawTexture(new Rect(0, 0, 256, 256), mHalfRenderTexture);
			GUI.TextArea(new Rect(Screen.width/2, 30, 120, 20), "half rendertarget");
		}
		else if(RenderTargetType == ERenderTargetType.EHeadRenderTarget)
		{
			// The 80-pixel head target is shown at 64 pixels, with aTexture drawn over it when one
			// is assigned.
			GUI.DrawTexture(new Rect(0, 0, 64, 64), mHeadRenderTexture);
			GUI.TextArea(new Rect(Screen.width/2, 30, 120, 20), "head rendertarget");
			if(aTexture)
			{
				GUI.DrawTexture(new Rect(0, 0, 64, 64), aTexture);
			}
		}
	}

	/// <summary>
	/// Reads only the framing selected by RenderTargetType. An identity rotation, the default in
	/// CameraRenderProperty, counts as never saved and gives the default framing. Saved position
	/// and rotation go to this object's camera, which carries FullAvatarCam, while the size and
	/// projection go to FullAvatarCam.
	/// </summary>
	private void LoadObjCameraProperty(CameraRenderProperty property)
	{
		if(RenderTargetType == ERenderTargetType.EFullRenderTarget)
		{
			if(property.FullCameraRot == Quaternion.identity)
			{
				gameObject.camera.transform.position = NewObj.transform.position + NewObj.transform.forward;
				gameObject.camera.transform.LookAt(NewObj.transform.position);
			}
			else
			{
				gameObject.camera.transform.position = property.FullCameraPos + NewObj.transform.position;
				gameObject.camera.transform.rotation = property.FullCameraRot;
				FullAvatarCam.orthographicSize = property.FullCameraOrthoGraphicSize;
				FullAvatarCam.isOrthoGraphic = !property.FullCameraIsProjection;
			}
		}
		else if(RenderTargetType == ERenderTargetType.EHalfRenderTarget)
		{
			if(property.HalfCameraRot == Quaternion.identity)
			{
				gameObject.camera.transform.position = NewObj.transform.position + NewObj.transform.forward;
				gameObject.camera.transform.LookAt(NewObj.transform.position);
			}
			else
			{
				gameObject.camera.transform.position = property.HalfCameraPos + NewObj.transform.position;
				gameObject.camera.transform.rotation = property.HalfCameraRot;
				FullAvatarCam.orthographicSize = property.HalfCameraOrthoGraphicSize;
				FullAvatarCam.isOrthoGraphic = !property.HalfCameraIsProjection;
			}
		}
		else if(RenderTargetType == ERenderTargetType.EHeadRenderTarget)
		{
			if(property.HeadCameraRot == Quaternion.identity)
			{
				gameObject.camera.transform.position = NewObj.transform.position + NewObj.transform.forward;
				gameObject.camera.transform.LookAt(NewObj.transform.position);
			}
			else
			{
				gameObject.camera.transform.position = property.HeadCameraPos + NewObj.transform.position;
				gameObject.camera.transform.rotation = property.HeadCameraRot;
				FullAvatarCam.orthographicSize = property.HeadCameraOrthoGraphicSize;
				FullAvatarCam.isOrthoGraphic = !property.HeadCameraIsProjection;
			}
		}
	}

	/// <summary>
	/// Without saved data, FullAvatarCam snaps onto its parent camera's pose; this runs in Init and
	/// on each framing switch.
	/// </summary>
	private void CameraInit()
	{
		CameraRenderProperty tem = NewObj.GetComponent<CameraRenderProperty>();
		if(tem == null)
		{
			FullAvatarCam.transform.localPosition = Vector3.zero;
			FullAvatarCam.transform.localRotation = Quaternion.identity;
		}
		else
		{
			LoadObjCameraProperty(tem);
		}
	}

	/// <summary>
	/// Flattens the vectors and quaternions into separate float fields of CameraTemProperty for the
	/// head, half and full framings.
	/// </summary>
	public void SetProperty(CameraTemProperty tem, CameraRenderProperty property)
	{
		tem.HeadCameraPosX = property.HeadCameraPos.x;
		tem.HeadCameraPosY = property.HeadCameraPos.y;
		tem.HeadCameraPosZ = property.HeadCameraPos.z;
		tem.HeadCameraRotX = property.HeadCameraRot.x;
		tem.HeadCameraRotY = property.HeadCameraRot.y;
		tem.HeadCameraRotZ = property.HeadCameraRot.z;
		tem.HeadCameraRotW = property.HeadCameraRot.w;
		tem.HeadCameraIsProjection = property.HeadCameraIsProjection;
		tem.HeadCameraOrthoGraphicSize = property.HeadCameraOrthoGraphicSize;

		tem.HalfCameraPosX = property.HalfCameraPos.x;
		tem.HalfCameraPosY = property.HalfCameraPos.y;
		tem.HalfCameraPosZ = property.HalfCameraPos.z;
		tem.HalfCameraRotX = property.HalfCameraRot.x;
		tem.HalfCameraRotY = property.HalfCameraRot.y;
		tem.HalfCameraRotZ = property.HalfCameraRot.z;
		tem.HalfCameraRotW = property.HalfCameraRot.w;
		tem.HalfCameraIsProjection = property.HalfCameraIsProjection;
		tem.HalfCameraOrthoGraphicSize = property.HalfCameraOrthoGraphicSize;

		tem.FullCameraPosX = property.FullCameraPos.x;
		tem.FullCameraPosY = property.FullCameraPos.y;
		tem.FullCameraPosZ = property.FullCameraPos.z;
		tem.FullCameraRotX = property.FullCameraRot.x;
		tem.FullCameraRotY = property.FullCameraRot.y;
		tem.FullCameraRotZ = property.FullCameraRot.z;
		tem.FullCameraRotW = property.FullCameraRot.w;
		tem.FullCameraIsProjection = property.FullCameraIsProjection;
		tem.FullCameraOrthoGraphicSize = property.FullCameraOrthoGraphicSize;
	}

	void OnDestroy()
	{
		// The model and its active children are set back to Default (0).
		if(NewObj)
		{
			SetObjAllChildLayer(NewObj, 0);
		}
		if(FullAvatarCam != null)
		{
			FullAvatarCam.targetTexture = null;
		}
		RenderTexture.active = null;
		if(mFullRenderTexture != null) Destroy(mFullRenderTexture);
		if(mHalfRenderTexture != null) Destroy(mHalfRenderTexture);
		if(mHeadRenderTexture != null) Destroy(mHeadRenderTexture);
	}

	/// <summary>
	/// Returns false for a null object. GetComponentsInChildren includes the parent's own transform
	/// and, with this overload, only active objects.
	/// </summary>
	public bool SetObjAllChildLayer(GameObject parentObj, int layer)
	{
		if(parentObj == null)
		{
			return false;
		}
		parentObj.layer = layer;
		Transform[] Children = parentObj.GetComponentsInChildren<Transform>();
		foreach(Transform tem in Children)
		{
			tem.gameObject.layer = layer;
		}
		return true;
	}
}
