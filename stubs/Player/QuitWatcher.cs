// Stand-in for the engine's player: notices that the game quit (Application.Quit, or the player's `quit`), as the
// engine stops its player then. Sits on a root object of its own that PlayerSession adds to the scene.
using UnityEngine;

namespace HeadlessPlayer
{
    public class QuitWatcher : MonoBehaviour
    {
        public const string ObjectName = "[HeadlessPlayer]";

        public static bool QuitRequested;

        void OnApplicationQuit()
        {
            QuitRequested = true;
        }
    }
}
