// Stand-in for part of NGUI (the NGUI interface kit): UIInput, a text field. Keeps its text (shown through its label);
// a headless driver types with Insert(string) or by setting text, and Submit() raises onSubmit and sends functionName
// (default "OnSubmit") to eventReceiver (default: its own object). This project's copy also calls OnStrChanged with the
// new text after typing.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char Validator(string currentText, char nextChar);
	public delegate void OnSubmit(string inputString);
	public delegate void OnStrChangedDelegate(string text);

	public static UIInput current;

	public UILabel label;
	public int maxChars = 0;
	public string caratChar = "|";
	public Validator validator;
	public bool isPassword = false;
	public bool autoCorrect = false;
	public bool useLabelTextAtStart = false;
	public Color activeColor = Color.white;
	public GameObject selectOnTab;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;
	/// <summary>Called with the new text whenever typing changes it.</summary>
	public OnStrChangedDelegate OnStrChanged;

	string mText = "";
	string mDefaultText = "";
	Color mDefaultColor = Color.white;
	bool mSelected = false;
	bool mInit = false;

	public string defaultText
	{
		get { Init(); return mDefaultText; }
		set
		{
			Init();
			if (label != null && (label.text == mDefaultText || string.IsNullOrEmpty(mText)) && !mSelected) label.text = value;
			mDefaultText = value;
		}
	}

	/// <summary>The entered text (the label shows it, or the default text when empty and not selected).</summary>
	public virtual string text
	{
		get
		{
			Init();
			return mText;
		}
		set
		{
			Init();
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			UpdateLabel();
		}
	}

	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (!value && UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
			else if (value) UICamera.selectedObject = gameObject;
		}
	}

	protected void Init()
	{
		if (mInit) return;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label == null) return;
		mInit = true;
		if (useLabelTextAtStart) mText = label.text;
		mDefaultText = label.text;
		mDefaultColor = label.color;
		label.password = isPassword;
		if (!string.IsNullOrEmpty(mText)) UpdateLabel();
	}

	protected virtual void Awake() { Init(); }

	protected virtual void Start() { Init(); }

	protected virtual void OnEnable() { if (selected) OnSelect(true); }

	protected virtual void OnDisable() { if (selected) OnSelect(false); }

	protected virtual void OnSelect(bool isSelected)
	{
		Init();
		if (mSelected == isSelected) return;
		mSelected = isSelected;
		if (label != null && enabled && gameObject.activeInHierarchy)
		{
			if (isSelected)
			{
				if (string.IsNullOrEmpty(mText) && label.text == mDefaultText) label.text = "";
				label.color = activeColor;
			}
			else
			{
				label.color = mDefaultColor;
			}
			UpdateLabel();
		}
	}

	/// <summary>Types the characters as if entered on a keyboard: backspace ('\b') removes one, a line break submits
	/// (single-line fields), the validator and maxChars apply. OnStrChanged gets the new text.</summary>
	public virtual void Insert(string input)
	{
		Init();
		if (string.IsNullOrEmpty(input)) return;
		string before = mText;
		for (int i = 0; i < input.Length; ++i)
		{
			char c = input[i];
			if (c == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
				continue;
			}
			if (c == '\r' || c == '\n')
			{
				if (label != null && !label.multiLine)
				{
					if (mText != before) Changed();
					before = mText;
					Submit();
					continue;
				}
			}
			if (c < ' ' && c != '\n') continue;
			if (validator != null) c = validator(mText, c);
			if (c == 0) continue;
			if (maxChars > 0 && mText.Length >= maxChars) continue;
			mText += c;
		}
		if (mText != before) Changed();
	}

	void Changed()
	{
		UpdateLabel();
		if (label != null) SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
		if (OnStrChanged != null) OnStrChanged(mText);
	}

	/// <summary>Submits the current text: onSubmit, then functionName sent to eventReceiver (or this object).</summary>
	public virtual void Submit()
	{
		Init();
		current = this;
		if (onSubmit != null) onSubmit(mText);
		GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName)) receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		current = null;
	}

	protected void UpdateLabel()
	{
		if (label == null) return;
		if (string.IsNullOrEmpty(mText) && !mSelected)
		{
			label.text = mDefaultText;
			label.color = mDefaultColor;
			return;
		}
		label.password = isPassword;
		label.text = mText;
	}
}
