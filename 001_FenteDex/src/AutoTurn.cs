/*
 * Spins mControlObject about its Y axis at speed degrees per second while this object is pressed;
 * SetTransform must be called first, because until then nothing rotates.
 */
using UnityEngine;

public class AutoTurn : MonoBehaviour {

	public float speed;
	public GameObject mControlObject;
	Transform mTrans;
	bool mAutoTurn = false;
	public void SetTransform()
	{
		if (mControlObject != null)
		{
			mTrans = mControlObject.transform;
		}
		
	}
	// Use this for initialization
	void Start () {
	}

	void  OnPress (bool isPressed){
		if (isPressed)
		{
			mAutoTurn = true;	
		}
		else
		{
			mAutoTurn = false;	
		}
	}

	// Update is called once per frame
	void Update () {

		if(mAutoTurn && mTrans != null)
		{
			mTrans.localRotation=Quaternion.Euler(0, speed*Time.deltaTime , 0)* mTrans.localRotation;  
		}
	}
}
