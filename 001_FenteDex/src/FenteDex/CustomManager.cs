/*
 * Owns the world-view input object ("CustomJoystick": EasyTouch, EasyJoystick and the
 * CustomJoystickInput that turns them into move and touch events) and pumps it every frame.
 */
using UnityEngine;

namespace FenteDex
{
    public class CustomManager : Singleton<CustomManager>
    {
        private CustomJoystickInput mJoystickInput = null;

        public CustomJoystickInput CustomJoystickInput
        {
            get { return mJoystickInput; }
        }

        public void OnInit()
        {
            if (mJoystickInput != null)
                return;

            GameObject go = GameObject.Find("CustomJoystick");
            if (go == null)
            {
                go = new GameObject("CustomJoystick");
                Object.DontDestroyOnLoad(go);
            }

            mJoystickInput = go.GetComponent<CustomJoystickInput>();
            if (mJoystickInput == null)
                mJoystickInput = go.AddComponent<CustomJoystickInput>();
        }

        public void OnUpdate()
        {
            if (mJoystickInput != null)
                mJoystickInput.OnUpdate();
        }
    }
}
