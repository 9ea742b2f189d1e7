/*
 * Hangs an equipment object (weapon, wing) on a character: the object becomes a child of the
 * character's slot bone (ownerSlot). With alignObjSlot the object is moved so that its own attach
 * point (objSlot) sits on the bone; otherwise its origin does. Fails when the bone is not found.
 */
using UnityEngine;

namespace FenteDex
{
    public static class EquipmentAttachUtil
    {
        public static bool AttachObjectTo(EntityInstance owner, string ownerSlot, GameObject obj, string objSlot, bool alignObjSlot = true)
        {
            if (owner == null)
                return false;
            return AttachObjectTo(owner.InstanceObject, ownerSlot, obj, objSlot, alignObjSlot);
        }

        public static bool AttachObjectTo(GameObject owner, string ownerSlot, GameObject obj, string objSlot, bool alignObjSlot = true)
        {
            if (owner == null || obj == null)
                return false;

            GameObject bone = string.IsNullOrEmpty(ownerSlot) ? owner : ObjectCommon.GetChild(owner, ownerSlot, true);
            if (bone == null)
                return false;

            Transform tr = obj.transform;
            Vector3 scale = tr.localScale;
            tr.parent = bone.transform;
            tr.localRotation = Quaternion.identity;
            tr.localScale = scale;
            tr.localPosition = Vector3.zero;

            if (alignObjSlot && !string.IsNullOrEmpty(objSlot))
            {
                GameObject point = ObjectCommon.GetChild(obj, objSlot, true);
                if (point != null && point != obj)
                {
                    Vector3 offset = tr.InverseTransformPoint(point.transform.position);
                    tr.localPosition = -Vector3.Scale(offset, scale);
                }
            }
            return true;
        }
    }
}
