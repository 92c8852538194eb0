/*
 * Plays the game's audio on two sources: a music source whose pitch drifts in random steps between
 * bounds, and an effects source for the call clips and random horror clips. Each frame the music
 * pitch moves toward a target. Once it gets there, a coroutine waits a random time and picks a new
 * clamped target. The can_change flag stops a second coroutine from starting while one is waiting.
 * How many horror clips can play depends on the call count read from GameController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioController : Singleton<AudioController> {
  [SerializeField] private AudioSource audio_source_sounds;
  [SerializeField] private AudioSource audio_source_music;
  [SerializeField] private AudioClip incoming_call;
  [SerializeField] private AudioClip call_accept;
  [SerializeField] private AudioClip call_cancel;
  [SerializeField] private AudioClip[] horror_effects;
  /// <summary>
  /// Indexed by call count, clamped to its last entry. Each value is the exclusive upper bound on
  /// horror_effects indices, so it must not exceed horror_effects.Length.
  /// </summary>
  [SerializeField] private int[] horror_inds;
  [SerializeField] private float music_volume_min = 0.25f;
  [SerializeField] private float music_volume_max = 0.75f;
  [SerializeField] private float pitch_speed = 0.1f;
  [SerializeField] private float pitch_min = 0.5f;
  [SerializeField] private float pitch_max = 2f;
  [SerializeField] private float pitch_range = 0.2f;
  [SerializeField] private float wait_change_pitch_time = 5f;
  [SerializeField] private float effects_pitch_min = 0.5f;
  [SerializeField] private float effects_pitch_max = 2f;

  private static bool spawned = false;
  private float target_pitch = 1f;
  private bool can_change = true;

  void Awake () {
  }

	// Use this for initialization
	void Start () {
    target_pitch = 1f;
    audio_source_music.volume = music_volume_max;
	}
	
	// Update is called once per frame
	void Update () {
    if(Input.GetMouseButtonDown(0)) {
    }

    UpdateMusic();
	}

  private void UpdateMusic() {
    audio_source_music.pitch = Mathf.MoveTowards(audio_source_music.pitch, target_pitch,
                                                 pitch_speed * Time.deltaTime);
    // MoveTowards returns the target exactly once it is within one step, so this float equality
    // does become true.
    if(audio_source_music.pitch == target_pitch && can_change) {
      print("pitch =");
      can_change = false;
      StartCoroutine(WaitForChangePitch());
    }
  }

  IEnumerator WaitForChangePitch() {
    // The wait is 80 to 120 percent of wait_change_pitch_time, so 4 to 6 seconds with the default
    // of 5.
    yield return new WaitForSeconds(Random.Range(0.8f * wait_change_pitch_time, 1.2f * wait_change_pitch_time));
    float dpitch = Random.Range(-pitch_range, pitch_range);
    target_pitch += dpitch;
    // Keeps the target within pitch_min..pitch_max. For example, a target of 1.95 plus a step of
    // 0.2 gives 2.15, which is cut to 2.
    if(target_pitch < pitch_min)  target_pitch = pitch_min;
    if(target_pitch > pitch_max)  target_pitch = pitch_max;
    can_change = true;
  }

  public void DecreaseMusicVolume() {
    audio_source_music.volume = music_volume_min;
  }

  public void IncreaseMusicVolume() {
    audio_source_music.volume = music_volume_max;
  }

  public void PlayButtonSound() {
  }

  public void PlayIncomingCall() {
    // Loops until another clip replaces it on the same source. Pitch is reset because horror
    // effects leave the source at a random pitch.
    audio_source_sounds.loop = true;
    audio_source_sounds.pitch = 1f;
    audio_source_sounds.clip = incoming_call;
    audio_source_sounds.Play();
  }

  public void PlayCallAccept() {
    audio_source_sounds.loop = false;
    audio_source_sounds.pitch = 1f;
    audio_source_sounds.clip = call_accept;
    audio_source_sounds.Play();
  }

  public void PlayCallCancel() {
    audio_source_sounds.loop = false;
    audio_source_sounds.pitch = 1f;
    audio_source_sounds.clip = call_cancel;
    audio_source_sounds.Play();
  }

  public void PlayRandomHorror() {
    int cnum = GameController.Instance.call_num;
    // A negative call count uses entry 0, and a count past the end uses the last entry.
    cnum = Mathf.Clamp(cnum, 0, horror_inds.Length - 1);

    // Random.Range with ints excludes the upper bound, so horror_inds[cnum] is how many leading
    // clips are eligible; a larger call count can unlock more clips.
    int ind = Random.Range(0, horror_inds[cnum]);
    PlayHorrorSound(ind);
  }

  private void PlayHorrorSound(int ind) {
    audio_source_sounds.clip = horror_effects[ind];
    audio_source_sounds.loop = false;
    // Each horror effect gets its own random pitch between effects_pitch_min and
    // effects_pitch_max.
    audio_source_sounds.pitch = Random.Range(effects_pitch_min, effects_pitch_max);
    audio_source_sounds.Play();
  }
}
