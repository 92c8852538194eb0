using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static Program;

// One class, so that the static stand-in never runs two tests at once.
public class GameTests {
  private readonly StringWriter output = new StringWriter();

  public GameTests() {
    // xUnit makes a new instance per test, so each test's captured output starts empty.
    Console.SetOut(output);
  }

  // The scene's objects exist after one frame and wake on the next.
  private static void LoadScene(bool reset) {
    Load();
    PlayerLoop.Run(dt);
    if(reset) GameController.Instance.ResetPrefs();
  }

  private static void Frames(float seconds) {
    // Whole frames run until Time.time reaches the end, so this may overshoot by up to one frame;
    // from 0, Frames(0.4f) runs about twelve.
    for(float end = Time.time + seconds; Time.time < end;) PlayerLoop.Run(dt);
  }

  private static void Ring() {
    Frames(Get<float>(GameController.Instance, "wait_music_time") + 0.2f);
  }

  private int Ads() {
    return output.ToString().Split('\n').Count(line => line == "ad shown");
  }

  private static AudioSource Source(string name) {
    return Get<AudioSource>(AudioController.Instance, "audio_source_" + name);
  }

  private static GameObject Panel(string name) {
    return Get<GameObject>(UIController.Instance, name);
  }

  [Fact]
  public void TheCallRingsAfterTheWait() {
    LoadScene(false);
    AudioController audio = AudioController.Instance;
    AudioSource sounds = Source("sounds");
    // Stops 0.2 s before the wait, so the next 0.4 s crosses it.
    Frames(Get<float>(GameController.Instance, "wait_music_time") - 0.2f);
    Assert.False(Panel("panel_call").activeSelf);
    Assert.Null(sounds.clip);
    Frames(0.4f);
    Assert.True(Panel("panel_call").activeSelf);
    Assert.Same(Get<AudioClip>(audio, "incoming_call"), sounds.clip);
    Assert.True(sounds.loop && sounds.pitch == 1f);
    Assert.Equal(Get<float>(audio, "music_volume_min"), Source("music").volume);
  }

  [Fact]
  public void AcceptingShowsTheCallerPlaysHorrorAndLaterAnAd() {
    LoadScene(true);
    Ring();
    Tap("accept");
    AudioController audio = AudioController.Instance;
    Assert.False(Panel("panel_call").activeSelf);
    Assert.True(Panel("panel_call_dialog").activeSelf);
    Assert.Same(Get<AudioClip>(audio, "call_accept"), Source("sounds").clip);
    Frames(2.2f);
    // The first entry of horror_inds is taken as the number of eligible effects; with the scene's
    // 2, only scream or whisper pass.
    int eligible = Get<int[]>(audio, "horror_inds")[0];
    Assert.Contains(Source("sounds").clip, Get<AudioClip[]>(audio, "horror_effects").Take(eligible));
    Assert.InRange(Source("sounds").pitch, Get<float>(audio, "effects_pitch_min"),
                   Get<float>(audio, "effects_pitch_max"));
    Transform image = Get<Image>(UIController.Instance, "img_momo_dialog").transform;
    Assert.True(image.localScale.x > 0.5f && image.rotation.eulerAngles.z != 0);
    // 2.2 s have already passed since accepting, so this stops 0.2 s before wait_ads_time, and the
    // next 0.4 s passes it.
    Frames(Get<float>(GameController.Instance, "wait_ads_time") - 2.4f);
    Assert.Equal(0, Ads());
    Frames(0.4f);
    Assert.Equal(1, Ads());
  }

  [Fact]
  public void DecliningRaisesTheTextRestoresTheMusicAndReloads() {
    LoadScene(false);
    GameController game = GameController.Instance;
    AudioController audio = AudioController.Instance;
    UIController ui = UIController.Instance;
    Text text = Get<Text>(ui, "text_cancel_call");
    float y = text.transform.position.y, alpha = text.color.a, target = Get<float>(ui, "text_target_pos");
    Ring();
    Tap("cancel");
    Assert.True(Shown(text.transform));
    Assert.False(Shown("accept") || Shown("cancel"));
    // This is the travel time at text_move_speed, plus a 0.5 s margin.
    Frames((target - y) / Get<float>(ui, "text_move_speed") + 0.5f);
    Assert.True(text.transform.position.y >= target);
    // Alpha must fall by 0.0035 per unit risen, so a rise of 100 costs 0.35.
    Assert.Equal(alpha - 0.0035f * (text.transform.position.y - y), text.color.a, 0.001f);
    Frames(1);
    Assert.False(Panel("panel_call").activeSelf);
    Assert.Equal(Get<float>(audio, "music_volume_max"), Source("music").volume);
    Assert.Same(Get<AudioClip>(audio, "call_cancel"), Source("sounds").clip);
    // The reload falls between three and four seconds after this; the new scene brings a new
    // GameController.
    Frames(3);
    Assert.Same(game, GameController.Instance);
    Frames(1);
    Assert.NotSame(game, GameController.Instance);
    Assert.Equal(game.call_num, GameController.Instance.call_num);
  }

  [Fact]
  public void HangingUpStoresTheNextCountAndReloadsWithIt() {
    LoadScene(true);
    Ring();
    Tap("accept");
    Tap("hangup");
    // The count is stored as soon as the first hang-up is tapped.
    Assert.Equal(GameController.Instance.call_num + 1, PlayerPrefs.GetInt("CallNumber", 0));
    Tap("hangup");
    Assert.Equal(1, Ads());
    UIController ui = UIController.Instance;
    Text text = Get<Text>(ui, "text_end_dialog");
    float y = text.transform.position.y;
    Frames(1.5f);
    Assert.True(Shown(text.transform) && text.transform.position.y > y);
    Assert.Contains(text.text, Get<string[]>(ui, "end_dialog_phrases"));
    Frames(7);
    Assert.Equal(1, GameController.Instance.call_num);
    Assert.Equal(Get<Color[]>(ui, "bg_color_start")[1], Get<Color>(UIController.Instance, "cur_bg_color"));
  }

  [Fact]
  public void ResetClearsTheCount() {
    LoadScene(true);
    Ring();
    Tap("accept");
    Tap("hangup");
    Tap("reset");
    LoadScene(false);
    // LoadScene runs only the building frame; this frame wakes the new scene so it reads the
    // cleared prefs.
    PlayerLoop.Run(dt);
    Assert.Equal(0, GameController.Instance.call_num);
  }

  [Fact]
  public void MusicPitchWalksTowardItsTargetWithinItsBounds() {
    LoadScene(false);
    AudioController audio = AudioController.Instance;
    Set(audio, "pitch_range", 1f);
    Set(audio, "pitch_speed", 5f);
    Set(audio, "wait_change_pitch_time", 0.1f);
    AudioSource music = Source("music");
    int moves = 0;
    for(int i = 0; i < 600; i++) {
      float before = music.pitch;
      PlayerLoop.Run(dt);
      Assert.InRange(music.pitch, Get<float>(audio, "pitch_min"), Get<float>(audio, "pitch_max"));
      // One frame moves pitch by at most pitch_speed times dt, 5/30 ≈ 0.167, plus some float
      // slack.
      Assert.InRange(Math.Abs(music.pitch - before), 0f, 5f * dt + 1e-5f);
      moves += music.pitch == before ? 0 : 1;
    }
    Assert.True(moves > 30);
  }

  [Fact]
  public void BackgroundSwingsFromTheStartColourToTheEndAndBack() {
    LoadScene(true);
    UIController ui = UIController.Instance;
    Color start = Get<Color[]>(ui, "bg_color_start")[0], end = Get<Color>(ui, "bg_color_end");
    for(int i = 0; i < 240; i++) {
      PlayerLoop.Run(dt);
      // Run has already advanced Time.time, so dt is taken off. At 0.25 per second, 5 s gives
      // 1.25, which folds back to 0.75.
      float t = (Time.time - dt) * 0.25f % 2;
      t = t > 1 ? 2 - t : t;
      Assert.Equal(start.r + (end.r - start.r) * t, Get<Image>(ui, "bg").color.r, 0.001f);
    }
  }

  [Fact]
  public void CallCountsPastTheArraysUseTheirLastEntry() {
    LoadScene(false);
    // 9 is past the end of every array: two start colours, and three entries each in
    // mult_transform and horror_inds.
    PlayerPrefs.SetInt("CallNumber", 9);
    Ring();
    Assert.Equal(Get<Color[]>(UIController.Instance, "bg_color_start").Last(),
                 Get<Color>(UIController.Instance, "cur_bg_color"));
    // Accepting reads mult_transform, and the first horror sound horror_inds, at that count; either
    // throws if not clamped.
    Tap("accept");
    Frames(2.2f);
  }

  [Fact]
  public void AdsBeforeTheServiceIsInitialisedShowNothing() {
    // Statics outlive tests, so the stub's flag is cleared directly before the scene loads.
    typeof(Advertisement).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    LoadScene(false);
    AdsController.Instance.ShowAds();
    Assert.Equal(0, Ads());
  }
}
