// The engine's part: builds the scene "Game" as its scene file would, runs its frames in real
// time, passes taps from standard input to the shown buttons and prints what the screen shows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {
  /// <summary>
  /// Length of one frame in seconds. Main sleeps about as long after each frame, so game time
  /// roughly keeps pace with the clock, and Show, called every 30 frames, prints about once per
  /// game second.
  /// </summary>
  public const float dt = 1f / 30;
  // Each tap's panel, its button under Control_panel, and the method wired to it.
  private static Dictionary<string, (string panel, string button, Action<GameController> click)> buttons = new() {
    ["accept"] = ("panel_call", "Accept", game => game.OnCallAccept()),
    ["cancel"] = ("panel_call", "Cancel", game => game.OnCallCancel()),
    ["hangup"] = ("panel_call_dialog", "Cancel", game => game.OnCallDialogCancel()),
  };

  public static void Load() {
    // The builder must be registered before LoadScene, which only records the name. The scene is
    // built at the end of the first PlayerLoop.Run, and its behaviours get Awake and Start on the
    // frame after that.
    SceneManager.sceneBuilders["Game"] = Build;
    SceneManager.LoadScene("Game");
  }

  private static void Build() {
    // The call comes one second in: `dotnet run` itself takes about four before the first frame.
    Set(new GameObject("GameController").AddComponent<GameController>(), "wait_music_time", 1f);
    new GameObject("AdsController").AddComponent<AdsController>();
    AudioController audio = new GameObject("AudioController").AddComponent<AudioController>();
    AudioSource music = Child(audio.gameObject, "Music").AddComponent<AudioSource>();
    music.clip = new AudioClip { name = "music" };
    music.loop = true;
    music.Play();
    Set(audio, "audio_source_music", music);
    Set(audio, "audio_source_sounds", Child(audio.gameObject, "Sounds").AddComponent<AudioSource>());
    foreach(string clip in new[] { "incoming_call", "call_accept", "call_cancel" }) {
      Set(audio, clip, new AudioClip { name = clip });
    }
    Set(audio, "horror_effects", Array.ConvertAll(new[] { "scream", "whisper", "knock", "laugh" },
                                                  clip => new AudioClip { name = clip }));
    Set(audio, "horror_inds", new[] { 2, 3, 4 });

    UIController ui = new GameObject("UI").AddComponent<UIController>();
    Set(ui, "bg", Child(ui.gameObject, "bg").AddComponent<Image>());
    // Both panels start inactive, so Shown reports their buttons hidden and Tap refuses them until
    // the game activates a panel.
    GameObject panel_call = Child(ui.gameObject, "panel_call", false);
    GameObject dialog = Child(ui.gameObject, "panel_call_dialog", false);
    // These names must match the Control_panel lookup in Shown and the button names in the table
    // above.
    GameObject controls = Child(panel_call, "Control_panel");
    Child(controls, "Accept");
    Child(controls, "Cancel");
    Child(Child(dialog, "Control_panel"), "Cancel");
    Set(ui, "panel_call", panel_call);
    Set(ui, "panel_call_dialog", dialog);
    Set(ui, "img_momo_dialog", Child(dialog, "img_momo_dialog").AddComponent<Image>());
    foreach(string name in new[] { "text_cancel_call", "text_end_dialog" }) {
      // Both texts start inactive at y -150 with full alpha; the decline test reads these as its
      // starting values.
      Text text = Child(ui.gameObject, name, false).AddComponent<Text>();
      text.text = "Call declined";
      text.color = new Color(1, 1, 1, 1);
      text.transform.position = new Vector3(0, -150, 0);
      Set(ui, name, text);
    }
    Set(ui, "text_move_speed", 100f);
    Set(ui, "bg_color_start", new[] { new Color(0.1f, 0.1f, 0.3f, 1), new Color(0.3f, 0, 0.2f, 1) });
    Set(ui, "bg_color_end", new Color(0, 0, 0, 1));
    Set(ui, "mult_transform", new[] { 1f, 1.5f, 2f });
    Set(ui, "end_dialog_phrases", new[] { "See you soon", "I am behind you", "Do not look back" });
  }

  private static GameObject Child(GameObject parent, string name, bool shown = true) {
    GameObject child = new GameObject(name);
    // Setting parent also adds the child to the parent's list, which Transform.Find searches.
    child.transform.parent = parent.transform;
    child.SetActive(shown);
    return child;
  }

  // Sets a private [SerializeField] field, as Unity's serialiser does.
  public static void Set(object target, string field, object value) {
    Field(target, field).SetValue(target, value);
  }

  public static T Get<T>(object target, string field) {
    return (T)Field(target, field).GetValue(target);
  }

  private static FieldInfo Field(object target, string field) {
    // A field that is missing, or private to a base class, gives null here, and Set or Get then
    // throws a NullReferenceException.
    return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
  }

  // Shown when it and all its parents are active: the event system clicks nothing else.
  public static bool Shown(Transform transform) {
    // A null transform ends the walk above the root and counts as shown. For example, an active
    // Accept under an active Control_panel inside an inactive panel_call gives false.
    return transform == null || transform.gameObject.activeSelf && Shown(transform.parent);
  }

  public static bool Shown(string word) {
    // The panel comes from UIController's private field, and the button is then looked up as a
    // direct child of its Control_panel.
    GameObject panel = Get<GameObject>(UIController.Instance, buttons[word].panel);
    return Shown(panel.transform.Find("Control_panel").Find(buttons[word].button));
  }

  public static void Tap(string word) {
    // reset is not in the table, so it is checked first; it calls ResetPrefs whatever is on
    // screen.
    if(word == "reset") GameController.Instance.ResetPrefs();
    else if(!buttons.ContainsKey(word)) Console.WriteLine("no button " + word);
    else if(!Shown(word)) Console.WriteLine("tap on hidden button " + word);
    else buttons[word].click(GameController.Instance);
  }

  private static void Show() {
    UIController ui = UIController.Instance;
    AudioSource music = Get<AudioSource>(AudioController.Instance, "audio_source_music");
    Color bg = Get<Image>(ui, "bg").color;
    // Time is rounded to whole seconds, and colour, pitch and volume to two places.
    string line = $"t={Time.time:F0} bg=({bg.r:F2} {bg.g:F2} {bg.b:F2}) pitch={music.pitch:F2}" +
                  $" volume={music.volume:F2}";
    foreach(string panel in new[] { "panel_call", "panel_call_dialog" }) {
      if(Get<GameObject>(ui, panel).activeSelf) line += " " + panel;
    }
    foreach(string word in buttons.Keys) {
      if(Shown(word)) line += " [" + word + "]";
    }
    Transform image = Get<Image>(ui, "img_momo_dialog").transform;
    if(Shown(image)) line += $" image scale={image.localScale.x:F2} rotation={image.rotation.eulerAngles.z:F0}";
    foreach(string name in new[] { "text_cancel_call", "text_end_dialog" }) {
      Text text = Get<Text>(ui, name);
      if(Shown(text.transform)) line += $" \"{text.text}\" y={text.transform.position.y:F0} alpha={text.color.a:F2}";
    }
    Console.WriteLine(line);
  }

  public static void Main() {
    Load();
    var taps = new BlockingCollection<string>();
    new Thread(() => {
      // Input is read on its own thread so that waiting for it never stalls frames. End of input
      // or the word quit stops reading, and CompleteAdding lets the frame loop end.
      for(string line; (line = Console.ReadLine()?.Trim()) != null && line != "quit";) taps.Add(line);
      taps.CompleteAdding();
    }) { IsBackground = true }.Start();
    // IsCompleted turns true only after CompleteAdding and once every queued tap is taken, so
    // pending taps still run.
    for(int frame = 1; !taps.IsCompleted; frame++) {
      while(taps.TryTake(out string word)) Tap(word);
      PlayerLoop.Run(dt);
      // Run has already advanced Time.time, so frame 30 prints t=1.
      if(frame % 30 == 0) Show();
      Thread.Sleep(1000 / 30);
    }
  }
}
