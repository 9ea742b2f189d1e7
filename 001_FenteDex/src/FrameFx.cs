/*
 * A loaded frame-animation effect resource: the atlas and the sprite names of its frames, the
 * time between frames and the size of one frame. SetParent chooses the object the next effect is
 * hung under, and CreateAFx makes a new animated sprite there that shows the frames once.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrameFx : MonoBehaviour
{
    public UIAtlas atlas;
    public List<string> spriteNames = new List<string>();
    public float interSec = 0.0333f;
    public Vector2 size = new Vector2(64f, 64f);
    public int depth = 10;
    public bool loop = false;

    private Transform mParent;

    public void SetParent(Transform parent)
    {
        mParent = parent;
    }

    public UIExFrameASprite CreateAFx()
    {
        if (mParent == null || atlas == null || spriteNames.Count == 0)
        {
            return null;
        }

        GameObject go = NGUITools.AddChild(mParent.gameObject);
        go.name = gameObject.name;
        go.transform.localScale = new Vector3(size.x, size.y, 1f);

        UIExFrameASprite sprite = go.AddComponent<UIExFrameASprite>();
        sprite.depth = depth;
        sprite.mPlayStype = loop ? UIExFrameASprite.PlayStyle.Loop : UIExFrameASprite.PlayStyle.Once;
        for (int i = 0; i < spriteNames.Count; ++i)
        {
            UIExFrameASprite.FASprite frame = new UIExFrameASprite.FASprite();
            frame.atlas = atlas;
            frame.spriteName = spriteNames[i];
            sprite.mSprites.Add(frame);
        }
        sprite.atlas = atlas;
        sprite.spriteName = spriteNames[0];
        return sprite;
    }
}
