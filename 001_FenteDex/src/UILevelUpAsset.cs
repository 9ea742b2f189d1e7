/*
 * Kept on the level-up window's prefab: the sound played when the player levels up.
 */
using UnityEngine;

public class UILevelUpAsset : MonoBehaviour
{
    public AudioSource mLevelupSound;
}
