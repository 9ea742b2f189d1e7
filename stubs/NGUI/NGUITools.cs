// Stand-in for part of NGUI (the NGUI interface kit): NGUITools, helpers to add children and widgets, walk the hierarchy,
// toggle objects, broadcast messages and play sounds.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static AudioListener mListener;
	static bool mLoaded = false;
	static float mGlobalVolume = 1f;

	public static float soundVolume
	{
		get
		{
			if (!mLoaded)
			{
				mLoaded = true;
				mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return mGlobalVolume;
		}
		set
		{
			if (mGlobalVolume != value)
			{
				mLoaded = true;
				mGlobalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	/// <summary>Sets (or with null, forgets) the listener PlaySound plays at; this project's addition.</summary>
	public static void SetAudioListener(AudioListener listener) { mListener = listener; }

	public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }

	public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }

	/// <summary>Plays the clip once at the scene's audio listener (found once and kept).</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip != null && volume > 0.01f)
		{
			if (mListener == null || !mListener.gameObject.activeInHierarchy)
			{
				mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
				if (mListener == null)
				{
					Camera cam = Camera.main;
					if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
					if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
				}
			}
			if (mListener != null && mListener.enabled && mListener.gameObject.activeInHierarchy)
			{
				AudioSource source = mListener.GetComponent<AudioSource>();
				if (source == null) source = mListener.gameObject.AddComponent<AudioSource>();
				source.pitch = pitch;
				source.PlayOneShot(clip, volume);
				return source;
			}
		}
		return null;
	}

	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		return Random.Range(min, max + 1);
	}

	/// <summary>Path of the object in the hierarchy, "root/child/..".</summary>
	public static string GetHierarchy(GameObject obj)
	{
		string path = obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			path = obj.name + "/" + path;
		}
		return path;
	}

	/// <summary>Every active component of type T in the scene.</summary>
	public static T[] FindActive<T>() where T : Component
	{
		Object[] all = Object.FindObjectsOfType(typeof(T));
		List<T> list = new List<T>();
		for (int i = 0; i < all.Length; ++i)
		{
			T c = all[i] as T;
			if (c != null) list.Add(c);
		}
		return list.ToArray();
	}

	/// <summary>The camera that draws this layer: the main camera when it does, else the first one that does.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		Camera cam = Camera.main;
		if (cam != null && (cam.cullingMask & layerMask) != 0) return cam;
		Camera[] cameras = FindActive<Camera>();
		for (int i = 0, imax = cameras.Length; i < imax; ++i)
		{
			if ((cameras[i].cullingMask & layerMask) != 0) return cameras[i];
		}
		return null;
	}

	/// <summary>A box collider around the object's widgets (reused when present).</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		Collider col = go.GetComponent<Collider>();
		BoxCollider box = col as BoxCollider;
		if (box == null)
		{
			if (col != null) Object.DestroyImmediate(col);
			box = go.AddComponent<BoxCollider>();
		}
		int depth = CalculateNextDepth(go);
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.isTrigger = true;
		box.center = b.center + Vector3.back * (depth * 0.25f);
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	public static string GetName<T>() where T : Component
	{
		string s = typeof(T).ToString();
		if (s.StartsWith("UI")) s = s.Substring(2);
		else if (s.StartsWith("UnityEngine.")) s = s.Substring(12);
		return s;
	}

	/// <summary>A new empty child of parent, at the origin with unit scale and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>A copy of prefab as a child of parent, at the origin with unit scale and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>A new child holding a component of type T.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = GetName<T>();
		return go.AddComponent<T>();
	}

	/// <summary>One above the highest widget depth under go.</summary>
	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		for (int i = 0, imax = widgets.Length; i < imax; ++i) depth = Mathf.Max(depth, widgets[i].depth);
		return depth + 1;
	}

	/// <summary>A new child widget of type T placed on top (next depth).</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.depth = depth;
		Transform t = widget.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = new Vector3(100f, 100f, 1f);
		widget.gameObject.layer = go.layer;
		return widget;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.spriteName = spriteName;
		sprite.atlas = atlas;
		return sprite;
	}

	/// <summary>The topmost object above go (go itself when it has no parent).</summary>
	public static GameObject GetRoot(GameObject go)
	{
		Transform t = go.transform;
		for (; ; )
		{
			Transform parent = t.parent;
			if (parent == null) break;
			t = parent;
		}
		return t.gameObject;
	}

	/// <summary>The first T on go or one of its parents, nearest first; null when none or go is null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			Transform t = go.transform.parent;
			while (t != null && comp == null)
			{
				comp = t.gameObject.GetComponent<T>();
				t = t.parent;
			}
		}
		return comp;
	}

	public static void Destroy(Object obj)
	{
		if (obj != null)
		{
			GameObject go = obj as GameObject;
			if (go != null) go.transform.parent = null;
			Object.Destroy(obj);
		}
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}

	/// <summary>Sends the message to every object in the scene.</summary>
	public static void Broadcast(string funcName)
	{
		GameObject[] gos = Object.FindObjectsOfType<GameObject>();
		for (int i = 0, imax = gos.Length; i < imax; ++i) gos[i].SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}

	public static void Broadcast(string funcName, object param)
	{
		GameObject[] gos = Object.FindObjectsOfType<GameObject>();
		for (int i = 0, imax = gos.Length; i < imax; ++i) gos[i].SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>True when child is parent or lies beneath it.</summary>
	public static bool IsChild(Transform parent, Transform child)
	{
		if (parent == null || child == null) return false;
		while (child != null)
		{
			if (child == parent) return true;
			child = child.parent;
		}
		return false;
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null && go.activeSelf != state) go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i) t.GetChild(i).gameObject.SetActive(state);
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>Tells the widgets under go that they changed.</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		for (int i = 0, imax = widgets.Length; i < imax; ++i) widgets[i].MarkAsChanged();
	}

	public static Vector3 Round(Vector3 v)
	{
		v.x = Mathf.Round(v.x);
		v.y = Mathf.Round(v.y);
		v.z = Mathf.Round(v.z);
		return v;
	}

	public static void MakePixelPerfect(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null) w.MakePixelPerfect();
		else
		{
			t.localPosition = Round(t.localPosition);
			t.localScale = Round(t.localScale);
		}
		for (int i = 0, imax = t.childCount; i < imax; ++i) MakePixelPerfect(t.GetChild(i));
	}
}
