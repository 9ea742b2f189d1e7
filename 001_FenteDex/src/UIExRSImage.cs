/*
 * Holds the frame interval and the sprite frames for an animated image, and CreateSprite hands
 * them to a newly added UIExFrameASprite anchored at its top-left corner.
 */
using UnityEngine;
using System.Collections.Generic;
public class UIExRSImage : UIExRSBase
{
    public int										mInterval;
    public List<UIExFrameASprite.FASprite>		mFASpriteList = new List<UIExFrameASprite.FASprite>();

	void Start ()
	{
	}
	
	void Update()
    {
	    
	}

    public override UiRichType GetRichType()
    {
        return UiRichType.UiRichTypeImage;
    }

    public override float GetWidth()
    {
        return 0;
    }

    public override float GetHeight()
    {
        return 0;
    }

    public void CreateSprite()
    {
        UIExFrameASprite sprite = gameObject.AddComponent<UIExFrameASprite>();
        sprite.pivot = UIWidget.Pivot.TopLeft;
        sprite.mInterval = mInterval;
        // The same list object is assigned, so later changes to mFASpriteList reach the sprite.
        sprite.mSprites = mFASpriteList;
    }
}
