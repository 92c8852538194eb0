// Stand-in for Unity's scene loading: a scene is built by the builder that the start registers
// under its name, since no scene files are read here.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
  public static class SceneManager {
    public static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
    private static string pending;

    public static void LoadScene(string name) {
      pending = name;
    }

    // At the end of the frame: destroys every object of the scene, their coroutines with them,
    // and builds the pending scene.
    internal static void EndFrame() {
      if(pending == null) return;
      foreach(GameObject go in PlayerLoop.objects) {
        go.destroyed = true;
        go.components.ForEach(c => c.destroyed = true);
      }
      PlayerLoop.objects.Clear();
      PlayerLoop.fresh.Clear();
      PlayerLoop.waiting.Clear();
      string name = pending;
      pending = null;
      sceneBuilders[name]();
    }
  }
}
