using UnityEngine;

/// <summary>
/// Keeps an object (selection effect) turning around its up axis.
/// </summary>
public class ObjRotate : MonoBehaviour
{
    public float Speed = 90f;

    private float mAngle = 0f;

    void Update()
    {
        mAngle += Speed * Time.deltaTime;
        if (mAngle >= 360f)
        {
            mAngle -= 360f;
        }
        transform.localEulerAngles = new Vector3(0f, mAngle, 0f);
    }
}
