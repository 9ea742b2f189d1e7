/*
 * Hides a set of objects while a scrolled content block sits outside a clipping panel's visible
 * window, and shows them again as soon as it returns. Update makes this check every frame using
 * the transforms cached in Awake. Hiding waits until the content has stayed out of range for the
 * delay, while showing happens at once. isHidding remembers the last state, so the objects are
 * toggled only when it changes.
 */
using UnityEngine;
using System.Collections.Generic;
public class UIDragConentHider : MonoBehaviour
{
    public UIPanel cliperPanle;
    public float height;
    public ExUIDragPanelContents content;
    public float constHideDelay;

    private Transform cliperPanelTransform;
    private Transform contentTransform;
    private bool isHidding;

    public List<GameObject> hideObjList = new List<GameObject>();
    /// <summary>
    /// Starts at 1 rather than constHideDelay, so the first hide can come after one second if the
    /// content never enters range.
    /// </summary>
    private float hideDelay = 1;
	
    void OnOutRange()
    {
        for (int i = 0; i < hideObjList.Count; ++i)
        {
            if (hideObjList[i] != null)
            {
                hideObjList[i].SetActive(false);
            }
        }
    }

    void OnInRange()
    {
        for (int i = 0; i < hideObjList.Count; ++i)
        {
            if (hideObjList[i] != null)
            {
                hideObjList[i].SetActive(true);
            }
        }
    }

    void Awake()
    {
        // References assigned after Awake are never cached, and Update then returns early every
        // frame.
        if (cliperPanle != null)
        {
            cliperPanelTransform = cliperPanle.transform;            
        }

        if (content != null)
        {
            contentTransform = content.transform;  
        }

        isHidding = false;
    }

	void Update () 
    {
        if (cliperPanle == null || cliperPanelTransform == null)
        {
            return;
        }

        if (content == null || contentTransform == null)
        {
            return;
        }

        // clipRange.y is taken as the top edge and w as the height. The content spans from
        // localPosition.y down to y minus height, and counts as in range when that span overlaps
        // the window.
        float upper = cliperPanle.clipRange.y;
        float low = upper - cliperPanle.clipRange.w;

        bool inRange = false;

        if (contentTransform.localPosition.y - height <= upper)
        {
            if (contentTransform.localPosition.y >= low)
            {
                inRange = true;
                // Every in-range frame restarts the countdown, so only continuous time out of
                // range leads to hiding.
                this.hideDelay = this.constHideDelay;
            }
            else
            {
                inRange = false;
                this.hideDelay -= Time.deltaTime;
            }
        }
        else
        {
            inRange = false;
            this.hideDelay -= Time.deltaTime;
        }


        
        if (isHidding && inRange)
        {
            isHidding = false;
            OnInRange();
        }
        else if (!isHidding && !inRange && this.hideDelay <= 0)
        {
            isHidding = true;
            OnOutRange();
        }
	}
}
