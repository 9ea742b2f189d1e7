// Stand-in for part of NGUI (the NGUI interface kit): UITexture, a widget showing a whole texture. Keeps its values only.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] protected Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; mChanged = true; }
	}

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null)
		{
			Vector3 scale = cachedTransform.localScale;
			scale.x = tex.width * mRect.width;
			scale.y = tex.height * mRect.height;
			scale.z = 1f;
			cachedTransform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}
