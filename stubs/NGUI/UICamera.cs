// Stand-in for part of NGUI (the NGUI interface kit): UICamera, the event source of the UI. Events are sent as messages
// to the touched object's components (Notify); its statics (current touch, hovered/selected object, current camera) are
// plain values. No screen ray casting is done: a headless driver delivers touches to objects with Click / Press / Drag /
// Submit / Hover / Drop / Scroll / Key below.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	/// <summary>One mouse button or finger: where it is, what it touches and what it pressed.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public Camera pressedCam;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float clickTime = 0f;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true;
		public bool pressStarted = false;
		public bool dragStarted = false;
	}

	static List<UICamera> mList = new List<UICamera>();

	public static bool showTooltips = true;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static RaycastHit lastHit;
	public static UICamera current = null;
	public static Camera currentCamera = null;
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch = null;
	public static bool inputHasFocus = false;
	public static GameObject genericEventHandler;
	public static GameObject fallThrough;
	public static GameObject hoveredObject;

	static GameObject mSel = null;
	static GameObject mPressed = null;
	static GameObject mLastClicked = null;
	static float mLastClickTime = 0f;

	public bool useMouse = true;
	public bool useTouch = true;
	public bool allowMultiTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;
	public LayerMask eventReceiverMask = -1;
	public float tooltipDelay = 1f;
	public bool stickyTooltip = true;
	public float mouseDragThreshold = 4f;
	public float mouseClickThreshold = 10f;
	public float touchDragThreshold = 40f;
	public float touchClickThreshold = 40f;
	public float rangeDistance = -1f;
	public string scrollAxisName = "Mouse ScrollWheel";
	public string verticalAxisName = "Vertical";
	public string horizontalAxisName = "Horizontal";
	public KeyCode submitKey0 = KeyCode.Return;
	public KeyCode submitKey1 = KeyCode.JoystickButton0;
	public KeyCode cancelKey0 = KeyCode.Escape;
	public KeyCode cancelKey1 = KeyCode.JoystickButton1;

	Camera mCam = null;

	public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

	/// <summary>The first enabled UI camera.</summary>
	public static UICamera eventHandler
	{
		get
		{
			for (int i = 0; i < mList.Count; ++i)
			{
				UICamera cam = mList[i];
				if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy) continue;
				return cam;
			}
			return null;
		}
	}

	public static Camera mainCamera
	{
		get
		{
			UICamera mouse = eventHandler;
			return (mouse != null) ? mouse.cachedCamera : null;
		}
	}

	public static int touchCount { get { return (currentTouch != null || mPressed != null) ? 1 : 0; } }

	/// <summary>The selected object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel != value)
			{
				GameObject old = mSel;
				mSel = value;
				if (old != null) Notify(old, "OnSelect", false);
				if (mSel != null) Notify(mSel, "OnSelect", true);
			}
		}
	}

	public static bool IsPressed(GameObject go) { return go != null && mPressed == go; }

	public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }

	/// <summary>The UI camera that draws this layer, or null.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		for (int i = 0; i < mList.Count; ++i)
		{
			UICamera cam = mList[i];
			if (cam == null) continue;
			Camera uc = cam.cachedCamera;
			if (uc != null && (uc.cullingMask & layerMask) != 0) return cam;
		}
		return null;
	}

	/// <summary>Sends the message to the object's components (nothing required) and to the generic handler.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			if (genericEventHandler != null && genericEventHandler != go)
			{
				genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	protected virtual void Awake()
	{
		if (!mList.Contains(this)) mList.Add(this);
		mList.Sort(delegate(UICamera a, UICamera b)
		{
			Camera ca = a.cachedCamera, cb = b.cachedCamera;
			float da = (ca != null) ? ca.depth : 0f, db = (cb != null) ? cb.depth : 0f;
			return db.CompareTo(da);
		});
		if (currentCamera == null) currentCamera = cachedCamera;
	}

	protected virtual void OnDestroy()
	{
		mList.Remove(this);
		if (currentCamera == mCam && mCam != null) currentCamera = mainCamera;
	}

	protected virtual void Update()
	{
		if (eventHandler != this) return;
		current = this;
		currentCamera = cachedCamera;
	}

	// ---- entry points for a headless driver: deliver a touch straight to an object ----

	static MouseOrTouch BeginTouch(GameObject go)
	{
		MouseOrTouch t = new MouseOrTouch();
		t.pos = lastTouchPosition;
		t.current = go;
		t.pressed = go;
		currentTouch = t;
		currentTouchID = -1;
		if (currentCamera == null) currentCamera = mainCamera;
		t.pressedCam = currentCamera;
		hoveredObject = go;
		return t;
	}

	static void EndTouch()
	{
		currentTouch = null;
		hoveredObject = null;
	}

	/// <summary>Press (true) or release (false) on the object: OnPress(state); a press also selects it.</summary>
	public static void Press(GameObject go, bool pressed)
	{
		if (go == null) return;
		MouseOrTouch t = BeginTouch(go);
		if (pressed)
		{
			t.pressStarted = true;
			mPressed = go;
			Notify(go, "OnPress", true);
			selectedObject = go;
		}
		else
		{
			Notify(go, "OnPress", false);
			if (mPressed == go) mPressed = null;
		}
		EndTouch();
	}

	/// <summary>A tap on the object (read in a frame, as on the device: the scripts made since the last frame start
	/// first, so a window shown in that frame has its buttons wired): OnPress(true), selection, OnPress(false), OnClick (and OnDoubleClick when tapped again
	/// within a quarter second of game time), with currentTouch / hoveredObject pointing at it meanwhile.</summary>
	public static void Click(GameObject go)
	{
		if (go == null) return;
		HeadlessEngine.RunStarts();
		MouseOrTouch t = BeginTouch(go);
		t.pressStarted = true;
		mPressed = go;
		Notify(go, "OnPress", true);
		selectedObject = go;
		Notify(go, "OnPress", false);
		mPressed = null;
		float now = Time.realtimeSinceStartup;
		t.clickTime = now;
		UnityEngine.Input.TapEnded();
		Notify(go, "OnClick", null);
		if (mLastClicked == go && now - mLastClickTime < 0.25f)
		{
			Notify(go, "OnDoubleClick", null);
			mLastClicked = null;
		}
		else
		{
			mLastClicked = go;
			mLastClickTime = now;
		}
		EndTouch();
	}

	/// <summary>Submit on the object: an input field submits its text; any other object gets OnSubmit.</summary>
	public static void Submit(GameObject go)
	{
		if (go == null) return;
		UIInput input = go.GetComponent<UIInput>();
		if (input != null)
		{
			input.Submit();
			return;
		}
		Notify(go, "OnSubmit", null);
	}

	/// <summary>Types text into the object: an input field gets the characters, any other object OnInput(text).</summary>
	public static void Type(GameObject go, string text)
	{
		if (go == null) return;
		UIInput input = go.GetComponent<UIInput>();
		if (input != null)
		{
			selectedObject = go;
			input.Insert(text);
			return;
		}
		Notify(go, "OnInput", text);
	}

	/// <summary>A drag of the pressed object by delta (screen pixels): OnPress(true), OnDrag(delta), OnPress(false).</summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		if (go == null) return;
		MouseOrTouch t = BeginTouch(go);
		t.pressStarted = true;
		t.dragStarted = true;
		t.dragged = go;
		mPressed = go;
		Notify(go, "OnPress", true);
		t.delta = delta;
		t.totalDelta = delta;
		t.pos = lastTouchPosition + delta;
		Notify(go, "OnDrag", delta);
		lastTouchPosition = t.pos;
		Notify(go, "OnPress", false);
		mPressed = null;
		EndTouch();
	}

	/// <summary>A drag and drop from one object to another as NGUI delivers it: OnPress(true) on the source, OnDrag(delta)
	/// there with the target hovered (OnHover), then on release OnPress(false) on the source and OnDrop(source) on the
	/// target.</summary>
	public static void DragAndDrop(GameObject from, GameObject to, Vector2 delta)
	{
		if (from == null || to == null) return;
		MouseOrTouch t = BeginTouch(from);
		t.pressStarted = true;
		mPressed = from;
		Notify(from, "OnPress", true);
		selectedObject = from;
		t.dragStarted = true;
		t.dragged = from;
		t.delta = delta;
		t.totalDelta = delta;
		t.pos = lastTouchPosition + delta;
		Notify(from, "OnDrag", delta);
		lastTouchPosition = t.pos;
		t.current = to;
		hoveredObject = to;
		Notify(to, "OnHover", true);
		Notify(from, "OnPress", false);
		mPressed = null;
		Notify(to, "OnDrop", from);
		Notify(to, "OnHover", false);
		EndTouch();
	}

	/// <summary>Drops dragged onto target: OnDrop(dragged) on the target.</summary>
	public static void Drop(GameObject target, GameObject dragged)
	{
		if (target == null) return;
		BeginTouch(target);
		currentTouch.dragged = dragged;
		Notify(target, "OnDrop", dragged);
		EndTouch();
	}

	public static void Hover(GameObject go, bool isOver)
	{
		if (go == null) return;
		hoveredObject = isOver ? go : null;
		Notify(go, "OnHover", isOver);
	}

	public static void Scroll(GameObject go, float delta)
	{
		if (go == null) return;
		Notify(go, "OnScroll", delta);
	}

	public static void Key(GameObject go, KeyCode key)
	{
		if (go == null) return;
		Notify(go, "OnKey", key);
	}
}
