// Stand-in for part of NGUI (the NGUI interface kit): SpinWithMouse, turns a target around the vertical axis while dragged.
using UnityEngine;

public class SpinWithMouse : MonoBehaviour
{
	public Transform target;
	public float speed = 1f;

	Transform mTrans;

	protected virtual void Start() { mTrans = transform; }

	void OnDrag(Vector2 delta)
	{
		if (mTrans == null) mTrans = transform;
		Transform t = (target != null) ? target : mTrans;
		t.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * speed, 0f) * t.localRotation;
	}
}
