// Player: the "LoadingScene" scene: a camera, the loading text and LoadingApp, which loads "Game".
using TMPro;
using UnityEngine;

namespace Player
{
    public static class LoadingScene
    {
        public static void Build()
        {
            GameObject camera = Player.Build.Go("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
            camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
            GameObject canvas = Player.Build.Ui("Canvas", null, typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            // The stored text is not rendered; TextMesh Pro would rebuild the text mesh.
            TextMeshProUGUI text = Player.Build.Text("txtLoading", canvas.transform, "Loading...");
            LoadingApp app = Player.Build.Go("LoadingApp").AddComponent<LoadingApp>();
            Player.Build.Set(app, "_loadingText", text);
            Player.Build.Set(app, "_mainCamera", camera);
            Player.Build.Set(app, "_waitingProgressTextMsgs", new[] { "Loading...", "Charging batteries...", "Building mazes..." });
            Player.Build.Set(app, "_waitingProgressReceivingImageTextMsgs", new[] { "Receiving image..." });
        }
    }
}
