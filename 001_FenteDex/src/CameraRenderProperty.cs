/*
 * Holds one camera pose per framing (head, half, full): position relative to the model, rotation,
 * orthographic size and a projection flag.
 */
using UnityEngine;

public class CameraRenderProperty : MonoBehaviour 
{
	public Vector3 HeadCameraPos = Vector3.zero;
	/// <summary>
	/// An identity rotation doubles as the marker that a framing was never saved.
	/// </summary>
	public Quaternion HeadCameraRot = Quaternion.identity;
	public float HeadCameraOrthoGraphicSize = 8.5f;
	public bool HeadCameraIsProjection = false;

	public Vector3 HalfCameraPos = Vector3.zero;
	public Quaternion HalfCameraRot = Quaternion.identity;
	public float HalfCameraOrthoGraphicSize = 8.5f;
	public bool HalfCameraIsProjection = false;

	public Vector3 FullCameraPos = Vector3.zero;
	public Quaternion FullCameraRot = Quaternion.identity;
	public float FullCameraOrthoGraphicSize = 8.5f;
	public bool FullCameraIsProjection = false;

}
