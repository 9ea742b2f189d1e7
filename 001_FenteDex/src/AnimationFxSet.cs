/*
 * Turns an AnimationFxSetSheet into runtime objects. Init wraps each entry of the sheet's FX list
 * in an AnimationFx, reusing the wrappers already in the list by index and adding new ones when
 * the list is shorter. It then builds a SpecialEffect when the sheet names one. Clear empties the
 * list and drops the sheet and effect so that Init can run again.
 */
using System.Collections.Generic;
using T3Sheets;

public class AnimationFx
{
    public AnimationFxSheet Sheet;

    public AnimationFx()
	{
	}

    public void Init(AnimationFxSheet sheet)
    {
        this.Sheet = sheet;
    }
}

public class AnimationFxSet
{
    public List<AnimationFx> FX;
	public AnimationFxSetSheet Sheet;
    public SpecialEffect mSpecialEffect;
	
	public AnimationFxSet()
	{
		Sheet = null;
		FX = new List<AnimationFx>();

        mSpecialEffect = null;
	}

	~AnimationFxSet()
	{
        Sheet = null;
        FX = null;

        mSpecialEffect = null;
	}

    public void Clear()
    {
        if (FX != null && FX.Count > 0)
        {
            FX.Clear();
        }

        Sheet = null;

        mSpecialEffect = null;
    }

	public void Init(AnimationFxSetSheet sheet)
	{
        // A null sheet leaves the set as it was, including any earlier Sheet.
        if (sheet == null)
        {
            return;
        }

		Sheet = sheet;

        if (sheet.FX != null)
        {
            for (int i = 0; i < sheet.FX.Count; ++i)
            {
                AnimationFx animationFx = null;
                // Wrappers are matched by position. With 3 wrappers held and 5 sheet entries,
                // indices 0–2 are re-pointed and 3–4 are appended. Wrappers past the sheet's count
                // stay in the list.
                if (FX.Count > i && FX[i] != null)
                {
                    animationFx = FX[i];
                    animationFx.Init(sheet.FX[i]);
                }
                else
                {
                    animationFx = new AnimationFx();
                    animationFx.Init(sheet.FX[i]);
                    FX.Add(animationFx);
                }
            }
        }

        // mSpecialEffect is only replaced when the named sheet resolves; otherwise it keeps the
        // value it had before Init.
        if (!string.IsNullOrEmpty(Sheet.GetSpecialEffect()))
        {
            SpecialEffectSheet sSheet = SheetManager.GetInstance().GetSpecialEffectSheet(Sheet.GetSpecialEffect());
            if (sSheet != null)
            {
                mSpecialEffect = SpecialEffect.GetBuiledSpecialEffect(sSheet);
            }
        }
	}

	public AudioSheet Audio
    {
        get
        {
            if (Sheet == null)
            {
                return null;
            }
            return Sheet.Audio;
        }
    }
}
