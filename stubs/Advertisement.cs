// Stand-in for the Unity Ads service: it shows no real ad, only writes a line where one would show.
using System;

namespace UnityEngine.Advertisements {
  public static class Advertisement {
    private static bool initialized;

    public static void Initialize(string gameId, bool testMode) {
      initialized = true;
    }

    public static bool IsReady() {
      return initialized;
    }

    public static void Show() {
      Console.WriteLine("ad shown");
    }
  }
}
