/*
 * Stores the audio clips assigned for a panel's open and close sounds.
 */
using UnityEngine;

[AddComponentMenu("NGUIEx/Interaction/Panel Sound")]
public class ExUIPanelSound : MonoBehaviour
{
    [SerializeField]
    public AudioClip mOpenAudio = null;

    [SerializeField]
    public AudioClip mCloseAudio = null;
}
