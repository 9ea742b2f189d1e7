/*
 * Places a camera behind and above a target and eases it toward that spot on each OnUpdate. The
 * SightType setter writes a preset of Distance, Height and Pitch. OnInit reapplies the preset for
 * the stored sight, and changeCameraData can then overwrite those values along with Yaw.
 * SetCameraTransfom must give a target before OnUpdate moves anything, and it snaps the camera
 * into place at once. The static mControlActive is shared by every instance, so turning it off
 * freezes all of them.
 */
using System;
using UnityEngine;

/// <summary>
/// Camera that follows the user from behind and above. The sight type picks the preset
/// distance, height and pitch; changeCameraData (GM command) overrides them with
/// "distance height pitch". While mControlActive is false the camera keeps still.
/// </summary>
public class SmoothCameraAdvanced : MonoBehaviour
{
    public enum CameraSight
    {
        Default = 0,
        Near = 1,
        Far = 2,
    }

    /// <summary>
    /// Set by the most recent Awake. OnDestroy clears it only if it still points at the object
    /// being destroyed, so destroying an older camera leaves a newer one registered.
    /// </summary>
    public static SmoothCameraAdvanced Instance;
    public static bool mControlActive = true;

    public float Distance = 10f;
    public float Height = 8f;
    public float Pitch = 40f;
    public float Yaw = 0f;
    public float Damping = 5f;

    private CameraSight mSightType = CameraSight.Default;
    private Transform mTarget;

    public CameraSight SightType
    {
        get
        {
            return mSightType;
        }
        // Each assignment overwrites Distance, Height and Pitch, which discards any values set
        // earlier by changeCameraData or the inspector. Yaw is not touched.
        set
        {
            mSightType = value;
            switch (value)
            {
                case CameraSight.Near:
                    Distance = 6f;
                    Height = 5f;
                    Pitch = 35f;
                    break;
                case CameraSight.Far:
                    Distance = 14f;
                    Height = 11f;
                    Pitch = 45f;
                    break;
                default:
                    Distance = 10f;
                    Height = 8f;
                    Pitch = 40f;
                    break;
            }
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Pushes the current sight through the setter so the preset replaces any inspector values; for
    /// Default this gives 10, 8 and 40.
    /// </summary>
    public void OnInit()
    {
        SightType = mSightType;
    }

    public void SetCameraTransfom(Transform target)
    {
        mTarget = target;
        if (mTarget != null)
        {
            transform.position = WantPosition();
            transform.rotation = Quaternion.Euler(Pitch, Yaw, 0f);
        }
    }

    /// <summary>
    /// For example, with Yaw 0, Distance 10, Height 8 and the target at the origin, the result is
    /// (0, 8, -10). With Yaw 90 the offset turns to (-10, 0, 0), so the result is (-10, 8, 0).
    /// </summary>
    private Vector3 WantPosition()
    {
        Vector3 back = Quaternion.Euler(0f, Yaw, 0f) * new Vector3(0f, 0f, -Distance);
        return mTarget.position + back + new Vector3(0f, Height, 0f);
    }

    public void OnUpdate()
    {
        if (mTarget == null || !mControlActive)
        {
            return;
        }
        // Moves a fraction of the remaining gap each frame. With Damping 5 at 0.02 s per frame, t
        // is 0.1, so 10% of the gap is closed. A frame of 0.2 s or longer clamps t to 1 and snaps
        // the camera onto the target position.
        float t = Mathf.Clamp01(Damping * Time.deltaTime);
        Vector3 want = WantPosition();
        transform.position = transform.position + (want - transform.position) * t;
        // Only the position is eased; the rotation jumps straight to the current Pitch and Yaw.
        transform.rotation = Quaternion.Euler(Pitch, Yaw, 0f);
    }

    /// <summary>
    /// "distance height pitch [yaw]", separated by spaces or commas; missing values stay.
    /// </summary>
    public void changeCameraData(string args)
    {
        if (string.IsNullOrEmpty(args))
        {
            return;
        }
        // Empty entries are dropped, so "12, 9" gives ["12", "9"] and only Distance and Height
        // change.
        string[] parts = args.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        float value;
        // A value that fails to parse leaves its field as it was. All changed values hold until
        // SightType is set again.
        if (parts.Length > 0 && float.TryParse(parts[0], out value)) Distance = value;
        if (parts.Length > 1 && float.TryParse(parts[1], out value)) Height = value;
        if (parts.Length > 2 && float.TryParse(parts[2], out value)) Pitch = value;
        if (parts.Length > 3 && float.TryParse(parts[3], out value)) Yaw = value;
    }
}
