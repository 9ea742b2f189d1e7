/*
 * Rotates its object continuously. It goes through the Rigidbody in FixedUpdate when one exists,
 * and through the Transform in Update otherwise.
 */
using UnityEngine;


//! 简单场景物件脚本, 做物件循环自转用.
public class Spin : MonoBehaviour
{
  public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);

  Rigidbody mRb;
  Transform mTrans;

  void Start()
  {
    mTrans = transform;
    mRb = rigidbody;
  }

  void Update()
  {
    if (mRb == null)
    {
      ApplyDelta(Time.deltaTime);
    }
  }
  void FixedUpdate()
  {
    if (mRb != null)
    {
      ApplyDelta(Time.deltaTime);
    }
  }

  public void ApplyDelta(float delta)
  {
    // Converts turns per second into degrees: 0.1 turns over a 0.02 s step gives 0.72 degrees.
    delta *= 360f;
    Quaternion q = Quaternion.Euler(rotationsPerSecond * delta);

    if (mRb == null)
      mTrans.rotation = mTrans.rotation * q;
    else
      mRb.MoveRotation(mRb.rotation * q);
  }
}
