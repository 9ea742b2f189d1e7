/*
 * Builds a clickable link label whose text is wrapped in an NGUI colour tag and recolours it on
 * hover and press. CreateLabel must run before GetWidth, GetHeight, SetHover or SetPress, because
 * they all use the label it adds. The added BoxCollider lets NGUI deliver OnHover and OnPress,
 * which are forwarded to every entry in mRelatingRsEvents so that linked pieces change colour
 * together.
 */
using UnityEngine;
using System.Collections.Generic;
public class UIExRSEvent : UIExRSBase
{
    UILabel				label;
    public int			eventID = -1;
    public string		eventParam = string.Empty;
    public string       labelText = string.Empty;
    /// <summary>
    /// Pieces that recolour together. An object reacts to its own hover or press only if it is
    /// listed here too, because the handlers touch nothing but this list.
    /// </summary>
    public List<UIExRSEvent> mRelatingRsEvents = new List<UIExRSEvent>();
    string				colorLabelText = string.Empty;
    /// <summary>
    /// Colours use NGUI's [RRGGBB] tag form, and each text is closed with [-] so the colour stops
    /// at the end of labelText.
    /// </summary>
    string              normalColor = "[00FF00]";
    string              hoverColor = "[FF0000]";
    string              pressColor = "[0000FF]";

	void Start ()
	{
	}
	
	void Update()
    {
	}

    public void CreateLabel()
    {
        colorLabelText = normalColor + labelText + "[-]";
        label = gameObject.AddComponent<UILabel>();
        label.text = colorLabelText;
        label.font = mRichLabel.font;
        label.multiLine = mRichLabel.multiLine;
        label.password = false;
        label.supportEncoding = true;
        label.effectStyle = mRichLabel.effectStyle;
        label.color = mRichLabel.color;
        label.pivot = UIWidget.Pivot.TopLeft;

        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        // The label's pivot is TopLeft, so the collider is centred half a width right and half a
        // height down. For example, a size of 120 by 20 gives a centre of (60, -10). The size is
        // read only once, here, so later text changes do not resize the collider.
        collider.size = new Vector3(label.relativeSize.x, label.relativeSize.y, 1);
        collider.center = new Vector3(label.relativeSize.x / 2, -label.relativeSize.y / 2, 0);
    }

    public override UiRichType GetRichType()
    {
        return UiRichType.UiRichTypeEvent;
    }

    public override float GetWidth()
    {
        return transform.localScale.x * label.relativeSize.x;
    }

    public override float GetHeight()
    {
        return transform.localScale.y * label.relativeSize.y;
    }

    public void SetHover(bool isOver)
    {
        if (isOver)
        {
            colorLabelText = hoverColor + labelText + "[-]";
        }
        else
        {
            colorLabelText = normalColor + labelText + "[-]";
        }
        label.text = colorLabelText;
    }

    public void SetPress(bool isPressed)
    {
        if (isPressed)
        {
            colorLabelText = pressColor + labelText + "[-]";
        }
        else
        {
            colorLabelText = normalColor + labelText + "[-]";
        }
        label.text = colorLabelText;
    }

    void OnClick()
    {

    }

    void OnHover(bool isOver)
    {
        foreach (UIExRSEvent rsEvent in mRelatingRsEvents)
        {
            rsEvent.SetHover(isOver);
        }
    }

    void OnPress(bool isPressed)
    {
        foreach (UIExRSEvent rsEvent in mRelatingRsEvents)
        {
            rsEvent.SetPress(isPressed);
        }
    }
}
