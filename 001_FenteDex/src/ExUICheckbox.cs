/*
 * Toggles a check sprite's alpha between 1 and 0 on click. In radio mode, checking a box unchecks
 * every other box of the same type that shares its radioButtonRoot, which defaults to the parent
 * transform. Before Start, Set only records the requested state. Start gathers the group and then
 * applies startsChecked. A click toggles the state when the component is enabled, then invokes
 * onClickEvent.
 */
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("NGUIEx/UI/Checkbox")]
public class ExUICheckbox : ExUIWidget
{
    public delegate void VoidFun();
    public VoidFun onClickEvent;

    public enum CheckboxType
    {
        Type_Checkbox = 0,
        Type_Radiobox = 1,
    }

	public CheckboxType type = CheckboxType.Type_Checkbox;
	public UISprite checkSprite;
    public UISprite backSprite;
	public Transform radioButtonRoot;
    //对于radiobox是否可以没有选项为真
    public bool optionCanBeNone = false;

	bool mStarted = false;
	bool mChecked = true;
	Transform mTrans;

	public bool startsChecked = true;
    public List<ExUICheckbox> mCheckboxGroup = new List<ExUICheckbox>();

	public bool isChecked
	{
		get { return mChecked; }
		set { Set(value); }
	}

    UIWidget.Pivot mPivot = UIWidget.Pivot.Center;

    public UIWidget.Pivot pivot
    {
        get
        {
            return mPivot;
        }
        set
        {
            if (value != mPivot)
            {
                mPivot = value;
                if (backSprite != null)
                {
                    backSprite.pivot = mPivot;
                }
                if (checkSprite != null)
                {
                    checkSprite.pivot = mPivot;
                }

                // The collider is recomputed after both sprites take the new pivot, so it matches
                // their new placement.
                NGUITools.AddWidgetCollider(gameObject);
            }
        }
    }

    protected override void OnExWidgetDestroy()
    {
        onClickEvent = null;
        checkSprite = null;
        backSprite = null;
        radioButtonRoot = null;
        mTrans = null;

        mCheckboxGroup.Clear();
        mCheckboxGroup = null;

        base.OnExWidgetDestroy();
    }

	void Awake ()
	{
		mTrans = transform;

		if (checkSprite != null)
            checkSprite.alpha = startsChecked ? 1f : 0f;

        if (radioButtonRoot == null)
            radioButtonRoot = mTrans.parent;
	}

	void Start ()
	{
		// Inverting first makes mChecked differ from startsChecked, so the Set call below takes
		// the started branch, clears other radio members and refreshes the sprite.
		mChecked = !startsChecked;
		mStarted = true;

        //找到组然后
        if (radioButtonRoot != null)
        {
            mCheckboxGroup.Clear();

            // Passing true includes inactive children. The list also holds this box, and boxes
            // whose type or root differs are left out.
            ExUICheckbox[] allBoxes = radioButtonRoot.GetComponentsInChildren<ExUICheckbox>(true);
            for (int i = 0, imax = allBoxes.Length; i < imax; ++i)
            {
                ExUICheckbox box = allBoxes[i];
                if (box.type != this.type) continue;
                if (box.radioButtonRoot != radioButtonRoot) continue;
                mCheckboxGroup.Add(box);
            }
        }

        Set(startsChecked);
	}

	void OnClick ()
	{
		if (enabled)
            isChecked = !isChecked;

        // The callback fires even when the component is disabled; only the toggle is skipped.
        if (onClickEvent != null)
            onClickEvent();
	}

	void Set (bool state)
	{
		// Writing startsChecked as well means Start later reapplies this value instead of the
		// inspector default.
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;

            if (checkSprite != null)
                checkSprite.alpha = state ? 1f : 0f;
		}
		else if (mChecked != state)
		{
            // Only turning a radiobox on affects siblings. Set(false) on an already unchecked box
            // changes nothing, because its mChecked already equals the state.
            if (radioButtonRoot != null && state && type == CheckboxType.Type_Radiobox)
			{
                foreach (ExUICheckbox box in mCheckboxGroup)
                {
                        if (box != this)
                            box.Set(false);
                }
			}

			mChecked = state;

            if (checkSprite != null)
                checkSprite.alpha = mChecked ? 1f : 0f;
		}
	}
}
