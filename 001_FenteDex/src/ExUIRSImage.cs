/*
 * Image piece of a rich label: a frame-animated sprite for one "<I=...>symbol</I>" node.
 * GetSpriteHandler, filled by UIResourceManager, turns the symbol into the sprite frames and calls
 * the given function once their atlases are loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExUIRSImage : MonoBehaviour
{
    public delegate void GetSpriteDelegate(string symbol, ref List<UIExFrameASprite.FASprite> sprites, UISprite sprite, ExUIRichLabel.VoidDelegate fun);
    public static GetSpriteDelegate GetSpriteHandler = null;

    public UIExFrameASprite mSprite;
    public string mSymbol = string.Empty;

    /// <summary>
    /// Adds the animated sprite, asks for its frames and sizes it to width by height. Without a
    /// handler the sprite stays empty.
    /// </summary>
    public void Create(string symbol, int width, int height, int interval)
    {
        mSymbol = symbol;
        mSprite = gameObject.AddComponent<UIExFrameASprite>();
        mSprite.pivot = UIWidget.Pivot.TopLeft;
        mSprite.mInterval = interval;
        transform.localScale = new Vector3(width, height, 1f);

        if (GetSpriteHandler != null)
        {
            List<UIExFrameASprite.FASprite> sprites = new List<UIExFrameASprite.FASprite>();
            GetSpriteHandler(symbol, ref sprites, mSprite, null);
            mSprite.mSprites = sprites;
            if (sprites.Count > 0)
            {
                mSprite.atlas = sprites[0].atlas;
                mSprite.spriteName = sprites[0].spriteName;
            }
        }
    }
}
