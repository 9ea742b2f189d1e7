/*
 * Converts UI messages received by its object into actions. Click and hover messages, filtered by
 * the trigger field, are packed into a parameter list and passed to a delegate installed through
 * SetDelegate. Tooltip, drag, press and drop messages are forwarded to the parent object as
 * OnItem... messages.
 */
using UnityEngine;
using System.Collections.Generic;

#region UISendEvent

public class SendEventBase : MonoBehaviour
{
    #region trigger
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,

        OnLeftClick,
        OnLeftDbclick,
        OnRightClick,
        OnRightDBclick
    }
    #endregion

    /// <summary>
    /// Clicks pass the object name followed by the Trigger. Hover passes only the isOver flag.
    /// </summary>
    public delegate void VoidDelegate(List<object> parameters);
    VoidDelegate mDelegateFun = null;
    
    public Trigger trigger = Trigger.OnClick;
    public bool isDelegate = false;

    float mLastClickTime = 0f;
    float mDBClickTime = 0.25f;
    int mLastMouseID = -1;

    /// <summary>
    /// Drops the delegate and returns the remaining fields to their initial values.
    /// </summary>
    void OnDestroy()
    {
        mDelegateFun = null;
        isDelegate = false;

        mLastClickTime = 0f;
        mDBClickTime = 0.25f;
        mLastMouseID = -1;

    }

    /// <summary>
    /// Installing a delegate also turns on dispatch through isDelegate.
    /// </summary>
    public void SetDelegate(VoidDelegate fun){
		isDelegate = true;
		mDelegateFun = fun;
	}

	// Use this for initialization
	void Start () {
	
	}

    void Click(Trigger click)
    {
        List<object> parameters = new List<object>();
        parameters.Add(gameObject.name);
        parameters.Add(click);

        disposalEvent(parameters);
    }

    /// <summary>
    /// True only when the same button as the last recorded click is pressed within mDBClickTime
    /// (0.25 s) of it. A value of -1 means no click has been recorded.
    /// </summary>
    bool InInterval(int nButton)
    {
        if (-1 == mLastMouseID || nButton != mLastMouseID)
        {
            return false;
        }

        if (Time.time - mLastClickTime <= mDBClickTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Acts only when trigger is OnClick. Releasing the left button reports OnLeftClick and
    /// releasing the right button reports OnRightClick. A click with neither button released this
    /// frame reports nothing.
    /// </summary>
    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            int nState = -1;

            if (Input.GetMouseButtonUp(0))
            {
                nState = 0;
            }
            else if (Input.GetMouseButtonUp(1))
            {
                nState = 1;
            }
            else
            {
                return;
            }
            if (nState == 0)
            {
                Click(Trigger.OnLeftClick);
            }
            else if (nState == 1)
            {
                Click(Trigger.OnRightClick);
            }
        }
    }

    /// <summary>
    /// Fires both on entering (true) and on leaving (false) when trigger is OnMouseOver.
    /// </summary>
    void OnHover(bool isOver)
    {
        if (enabled && trigger == Trigger.OnMouseOver)
        {
            List<object> parameters = new List<object>();
            parameters.Add(isOver);

            disposalEvent(parameters);
        }
    }
    /// <summary>
    /// Nothing is sent until SetDelegate has installed a handler.
    /// </summary>
    void disposalEvent(List<object> parameters)
    {
        if (isDelegate)
        {
           if (mDelegateFun != null)
               mDelegateFun(parameters);
        }
    }
  
    void OnTooltip(bool val)
    {
        // Tooltips are forwarded only when the Platform setting is 0.
        if (0 == xyjClient.Setting.Platform)
        {
            GameObject GOitem = gameObject.transform.parent.gameObject;
            if (GOitem != null)
            {
                GOitem.SendMessage("OnItemGameUITooltip", val, SendMessageOptions.DontRequireReceiver);
            }
       }
    }

    /// <summary>
    /// Drag, press and drop forward their argument unchanged to the parent. DontRequireReceiver
    /// means a parent without the method is ignored.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        GameObject GOitem = gameObject.transform.parent.gameObject;
        if (GOitem != null)
        {
            GOitem.SendMessage("OnItemDrag", delta, SendMessageOptions.DontRequireReceiver);
        }

    }
    void OnPress(bool isPressed)
    {
        GameObject GOitem = gameObject.transform.parent.gameObject;
        if (GOitem != null)
        {
            GOitem.SendMessage("OnItemPress", isPressed, SendMessageOptions.DontRequireReceiver);
        }
    }
    void OnDrop(GameObject go)
    {
        GameObject GOitem = gameObject.transform.parent.gameObject;
        if (GOitem != null)
        {
            GOitem.SendMessage("OnItemDrop", go, SendMessageOptions.DontRequireReceiver);
        }
    }
}
#endregion
