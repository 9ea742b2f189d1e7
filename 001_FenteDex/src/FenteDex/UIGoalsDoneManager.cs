/*
 * Stores what the target-complete window should show and opens that window. One overload records a
 * mission event type; the other records the atlas and icon names that UIGoalsDonePanel reads in
 * OnShow.
 */
using UnityEngine;
using Common;

namespace FenteDex
{
    public class UIGoalsDoneManager : Singleton<UIGoalsDoneManager>
    {
        public TMissionEventType eventType;
        public string atlasName;
        public string IconName;

        public void ShowGoalsDonePanel(TMissionEventType type)
        {
            eventType = type;
            GameUIManager.instance.ShowWindow("PTC_TargetComplete", true);
        }

        public void ShowGoalsDonePanel(string atlasName, string iconName)
        {
            // The names are stored before the window is opened, so the panel finds them already
            // set when it is shown.
            this.atlasName = atlasName;
            this.IconName  = iconName;
            GameUIManager.instance.ShowWindow("PTC_TargetComplete", true);
        }
    }
}
