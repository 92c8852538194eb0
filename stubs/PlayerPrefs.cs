// Stand-in for Unity's PlayerPrefs: the values live in a small file in the working directory,
// so they outlive a restart of the program as they do on a phone.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
  public static class PlayerPrefs {
    private const string path = "PlayerPrefs.txt";

    private static Dictionary<string, int> Load() {
      if(!File.Exists(path)) return new Dictionary<string, int>();
      return File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
    }

    public static int GetInt(string key, int defaultValue) {
      return Load().TryGetValue(key, out int value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value) {
      Dictionary<string, int> prefs = Load();
      prefs[key] = value;
      File.WriteAllLines(path, prefs.Select(pair => pair.Key + "=" + pair.Value));
    }

    public static void DeleteAll() {
      File.Delete(path);
    }
  }
}
