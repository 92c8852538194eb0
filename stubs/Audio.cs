// Stand-in for Unity's audio: clips are named blank placeholders with no sound data, and
// AudioSource.Play writes one line in place of sound.
using System;

namespace UnityEngine {
  public class AudioClip : Object {
  }

  public class AudioSource : Component {
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
    public bool loop;

    public void Play() {
      Console.WriteLine(gameObject.name + " plays " + clip.name + " at pitch " +
                        pitch.ToString("F2") + (loop ? ", looping" : ""));
    }
  }
}
