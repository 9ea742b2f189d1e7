// Stand-in for the game's first engine scene (the engine loads it from the build; here it is laid out in code): the
// objects the client looks up by name. "Main" carries the Main script that starts the game on its first frame;
// "GUI/UI Root" (UIRoot) with its "Camera" (Camera, UICamera; its child "Cursor" holds GameUICursor) is where GameUIManager puts the windows; "GUI/PLS_LoadScene"
// is the loading screen that stands in the scene from the start (texts and progress bar; GameUIManager adds its panel).
//   HeadlessEngine.Reset();                       // a fresh scene (in-process tests)
//   GameObject main = HeadlessScene.Build();
//   HeadlessEngine.Step(1f / 30f);                // Main.Start runs here
using UnityEngine;

namespace HeadlessPlayer
{
    public static class HeadlessScene
    {
        public const string UILayerName = "UI";

        /// <summary>Creates the scene objects and returns the "Main" object.</summary>
        public static GameObject Build()
        {
            int uiLayer = LayerMask.NameToLayer(UILayerName);

            GameObject gui = new GameObject("GUI");
            GameObject uiRoot = AddChild(gui, "UI Root");
            uiRoot.AddComponent<UIRoot>();

            GameObject cameraObject = AddChild(uiRoot, "Camera");
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 1f;
            camera.nearClipPlane = -10f;
            camera.farClipPlane = 10f;
            camera.clearFlags = CameraClearFlags.Depth;
            camera.depth = 1f;
            if (uiLayer >= 0) camera.cullingMask = 1 << uiLayer;
            cameraObject.AddComponent<UICamera>();

            // The UI cursor (GameUICursor.instance): the panels that turn screen points into UI places read its camera.
            AddChild(cameraObject, "Cursor").AddComponent<GameUICursor>().uiCamera = camera;

            BuildLoadScene(AddChild(gui, "PLS_LoadScene"));

            if (uiLayer >= 0) SetLayer(gui.transform, uiLayer);

            GameObject main = new GameObject("Main");
            main.AddComponent<Main>();
            return main;
        }

        /// <summary>The loading screen's parts that its panel (UILoadSceneEx, added by GameUIManager) looks up: below
        /// Anchor/Window the top text l1, the download count l2 and the progress bar with its sprite fg and centre label.</summary>
        static void BuildLoadScene(GameObject window)
        {
            GameObject anchor = AddChild(window, "Anchor");
            anchor.AddComponent<UIAnchor>();
            GameObject inner = AddChild(anchor, "Window");
            AddChild(inner, "l1").AddComponent<UILabel>();
            AddChild(inner, "l2").AddComponent<UILabel>();
            GameObject bar = AddChild(inner, "bar");
            AddChild(bar, "fg").AddComponent<UISprite>();
            AddChild(bar, "center").AddComponent<UILabel>();
            bar.AddComponent<ExUIProgressBar>();
        }

        static GameObject AddChild(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            return go;
        }

        static void SetLayer(Transform t, int layer)
        {
            t.gameObject.layer = layer;
            for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i), layer);
        }
    }
}
