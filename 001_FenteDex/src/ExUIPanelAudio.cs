/*
 * Keeps two clips as public fields that any script can read or set, though the inspector hides
 * them.
 */
using UnityEngine;

public class ExUIPanelAudio : MonoBehaviour {
    #region common

    [HideInInspector]
    [SerializeField]
    public AudioClip mOpenAudio;

    [HideInInspector]
    [SerializeField]
    public AudioClip mCloseAudio;
    #endregion
}
