/*
 * Plays one configured audio clip through NGUITools.PlaySound when the NGUI event matching the
 * chosen trigger reaches this object. Hover, press and click handlers each check that the
 * component is enabled and that the event fits the trigger. Clicks also stay silent when an
 * ExUIButton or ExUITab on the same object is disabled.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/Interaction/Button Sound")]
public class ExUIButtonSound : MonoBehaviour
{
	public enum Trigger
	{
		OnClick =0,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}

	[SerializeField]
	[HideInInspector]
	public string mAudioClipName;

	public AudioClip audioClip;
	public Trigger trigger;
	public float volume = 1f;
	public float pitch = 1f;

	void OnHover (bool isOver)
	{
		if (enabled)
		{
			// OnHover(true) plays only for OnMouseOver and OnHover(false) only for OnMouseOut, so
			// one component serves a single trigger.
			if ((isOver && trigger == Trigger.OnMouseOver) ||
			    (!isOver && trigger == Trigger.OnMouseOut))
			{
				NGUITools.PlaySound(audioClip, volume, pitch);
			}
		}
	}

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) ||
				(!isPressed && trigger == Trigger.OnRelease))
			{
				NGUITools.PlaySound(audioClip, volume, pitch);
			}
		}
	}

	void OnClick ()
	{
        // These disable checks run before the enabled check, so a disabled button or tab silences
        // the click even while this component is active.
        ExUIButton btn = gameObject.GetComponent<ExUIButton>();
        if(btn != null && btn.disable)
            return;

        ExUITab tab = gameObject.GetComponent<ExUITab>();
        if (tab != null && tab.disable)
            return;

		if (enabled && trigger == Trigger.OnClick)
		{
			NGUITools.PlaySound(audioClip, volume, pitch);
		}
	}
}
