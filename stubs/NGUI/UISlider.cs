// Stand-in for part of NGUI (the NGUI interface kit): UISlider, keeps its value (0..1, or steps) and reports changes to
// onValueChange and to eventReceiver.functionName; a foreground sprite is scaled to the value.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnValueChange(float val);

	public static UISlider current;

	public Transform foreground;
	public Transform thumb;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;
	public int numberOfSteps = 0;

	[SerializeField] float rawValue = 1f;

	Vector3 mFullScale = Vector3.one;
	bool mInit = false;

	public float sliderValue
	{
		get
		{
			float val = rawValue;
			if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return val;
		}
		set { Set(value, false); }
	}

	public Vector2 fullSize { get { return new Vector2(mFullScale.x, mFullScale.y); } set { mFullScale = new Vector3(value.x, value.y, 1f); } }

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (foreground != null) mFullScale = foreground.localScale;
	}

	protected virtual void Awake() { Init(); }

	protected virtual void Start()
	{
		Init();
		if (eventReceiver == null) eventReceiver = gameObject;
		Set(rawValue, true);
	}

	public void ForceUpdate() { Set(rawValue, true); }

	void Set(float input, bool force)
	{
		Init();
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		float prevStep = sliderValue;
		rawValue = val;
		float nextStep = sliderValue;
		if (force || prevStep != nextStep)
		{
			if (foreground != null)
			{
				Vector3 scale = mFullScale;
				if (direction == Direction.Horizontal) scale.x *= nextStep;
				else scale.y *= nextStep;
				foreground.localScale = scale;
			}
			current = this;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, nextStep, SendMessageOptions.DontRequireReceiver);
			if (onValueChange != null) onValueChange(nextStep);
			current = null;
		}
	}
}
