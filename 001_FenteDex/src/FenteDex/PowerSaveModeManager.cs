/*
 * Power saving in the world: after IdleSeconds without a touch, key or mouse move the low-power
 * panel (PLP_LowPower, PowerSaveMode) is shown; the panel itself ends it.
 */
using Common;
using UnityEngine;

namespace FenteDex
{
    public class PowerSaveModeManager : Singleton<PowerSaveModeManager>
    {
        public const float IdleSeconds = 300.0f;
        public const string PanelName = "PLP_LowPower";

        private float mIdleTime = 0.0f;
        private Vector3 mLastMousePos = Vector3.zero;

        public void OnUpdate()
        {
            Vector3 mousePos = Input.mousePosition;
            if (Input.anyKey || Input.touchCount > 0 || mousePos != mLastMousePos)
            {
                mIdleTime = 0.0f;
                mLastMousePos = mousePos;
                return;
            }

            if (Singleton<GameStateManager>.GetInstance().GetCurrentStateType() != GameStateType.EMainGame)
            {
                mIdleTime = 0.0f;
                return;
            }

            mIdleTime += Time.deltaTime;
            if (mIdleTime < IdleSeconds)
                return;

            mIdleTime = 0.0f;
            if (!GameUIManager.instance.IsPanelVisible(PanelName))
                GameUIManager.instance.ShowWindow(PanelName, true);
        }
    }
}
