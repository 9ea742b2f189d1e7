/*
 * Keeps a child's bottom offset and height fixed in parent-scaled units while the parent's y scale
 * changes. For TYPE_BOTTOM, Start measures the offset from local y -0.5 and the child's height,
 * both multiplied by the parent's y scale. Whenever that scale differs from the last value seen,
 * Update divides both back by the new scale.
 */
using UnityEngine;

public class KeepLocalPosition : MonoBehaviour
{
  public enum LOCATION_TYPE
  {
    TYPE_NULL = 0,
    TYPE_BOTTOM
  }
  public LOCATION_TYPE mType = LOCATION_TYPE.TYPE_NULL;

  float mScaleY = 0f;
  float mAbsY = 0f;
  float mSizeY = 0f;
  float mOldParentSizeY = 0f;
  void Start()
  {
    if (null == gameObject)
      return;

    if (null == gameObject.transform.parent)
      return;
    GameObject parentgo = gameObject.transform.parent.gameObject;
    if (null == parentgo)
      return;

    switch (mType)
    {
      case LOCATION_TYPE.TYPE_NULL:
        {
          break;
        }
      case LOCATION_TYPE.TYPE_BOTTOM:
        {
          mScaleY = -0.5f;
          // Example: a parent scale of 100, a local y of -0.4 and an own scale of 0.2 give mAbsY
          // 10 and mSizeY 20. If the parent scale becomes 200, Update sets local y to -0.45 and
          // the scale to 0.1.
          mAbsY = (gameObject.transform.localPosition.y - mScaleY) * parentgo.transform.localScale.y;
          mSizeY = transform.localScale.y * parentgo.transform.localScale.y;
          mOldParentSizeY = parentgo.transform.localScale.y;
          break;
        }

    }
  }
  void Update()
  {
    if (null == gameObject)
      return;

    if (null == gameObject.transform.parent)
      return;
    GameObject parentgo = gameObject.transform.parent.gameObject;
    if (null == parentgo)
      return;

    switch (mType)
    {
      case LOCATION_TYPE.TYPE_NULL:
        break;
      case LOCATION_TYPE.TYPE_BOTTOM:

        if (mOldParentSizeY != parentgo.transform.localScale.y)
        {
          float newPosY = mAbsY / parentgo.transform.localScale.y + mScaleY;
          gameObject.transform.localPosition = new Vector3(transform.localPosition.x, newPosY, transform.localPosition.z);

          float scaleY = mSizeY / parentgo.transform.localScale.y;
          gameObject.transform.localScale = new Vector3(transform.localScale.x, scaleY, transform.localScale.z);
          mOldParentSizeY = parentgo.transform.localScale.y;
        }

        break;
    }
  }

}
