/*
 * A progress bar that scales a sliced sprite across a fraction of the object's box collider width
 * and shows a text label either always or only while hovered.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/Interaction/Progress")]
[ExecuteInEditMode]
public class ExUIProgress : MonoBehaviour
{
    public float rawValue = 1f;
    public string strLable = string.Empty;
    public UISlicedSprite mSprite = null;
    public UILabel mLabel = null;
    public bool mLabelAlwaysShow = false;

    private float oldRawValue = 1f;
    private string strOldLable = string.Empty;

    void OnHover(bool isOver)
    {
        // When the label is always shown, SetLabelText has already written the text, so hover
        // leaves it alone.
        if (mLabel == null || mLabelAlwaysShow) return;

        if (isOver)
        {
            mLabel.text = strLable;
        }
        else
        {
            mLabel.text = string.Empty;
        }
    }

    public void SetBackSize(float raw)
    {
        if (mSprite == null) return;

        // oldRawValue keeps the unclamped input; rawValue is clamped to the range 0 to 1.
        oldRawValue = rawValue = raw;

        if (rawValue > 1f)
        {
            rawValue = 1f;
        }
        else if (rawValue < 0f)
        {
            rawValue = 0f;
        }

        BoxCollider bc = gameObject.collider as BoxCollider;

        float fWidth = bc.size.x;

        float fNewWidth = fWidth * rawValue;

        // Example: width 200 and raw 0.25 give width 50 at x = -75, so the left edge stays at
        // -100, the left edge of a collider centred on the origin.
        float xPos = (fNewWidth - fWidth) / 2.0f;

        Vector3 vPos = new Vector3(xPos, mSprite.transform.localPosition.y, mSprite.transform.localPosition.z);


        Vector3 vScale = new Vector3(fNewWidth, mSprite.transform.localScale.y, mSprite.transform.localScale.z);
        
        mSprite.transform.localPosition = vPos;
        mSprite.transform.localScale = vScale;
    }

    public void SetLabelText(string labelText)
    {
        if (mLabel == null) return;

        strOldLable = strLable = labelText;

        // Otherwise the stored text appears only on the next hover.
        if (mLabelAlwaysShow)
        {
            mLabel.text = strLable;
        }
    }
}
