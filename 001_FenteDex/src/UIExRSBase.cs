/*
 * Base of the pieces (text, image, link) that one rich label lays out as child objects. Each
 * piece keeps the label that owns it and the source text it shows, and reports its type and its
 * size once created.
 */
using UnityEngine;

public abstract class UIExRSBase : MonoBehaviour
{
    public ExUIRichLabel mRichLabel;
    public string richText = string.Empty;

    public abstract UiRichType GetRichType();

    public abstract float GetWidth();

    public abstract float GetHeight();
}
