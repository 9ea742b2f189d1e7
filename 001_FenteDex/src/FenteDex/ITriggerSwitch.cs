/*
 * Scene door switch: a component on a door object that a server notice (BOSS_SAY_ALL_MAP_SCENE_DOOR)
 * opens or closes. An open door hides its child parts (the blocking geometry); a closed one shows
 * them again.
 */
using UnityEngine;

namespace FenteDex
{
    public class ITriggerSwitch : MonoBehaviour
    {
        public bool mIsOpen = false;

        public virtual void switchDoor(bool open)
        {
            mIsOpen = open;
            Transform root = transform;
            for (int i = 0; i < root.childCount; i++)
            {
                root.GetChild(i).gameObject.SetActive(!open);
            }
        }
    }
}
