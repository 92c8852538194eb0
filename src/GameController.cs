/*
 * Runs one round of the fake call as a small state machine, coordinating the audio, UI and ads
 * singletons. After wait_music_time the call rings. Accepting starts two coroutines, one for
 * horror sounds at random intervals and one for ads every wait_ads_time, and both run while the
 * state stays CallAccepted. Either cancel path moves the state away from CallAccepted.
 * UIController calls OnCallFinished when its closing animation ends, and the scene reloads four
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : Singleton<GameController> {
  private enum State { Waiting, IncomingCall, CallAccepted, CallCancelled };
  private State state;
  public int call_num;
  [SerializeField] private float wait_music_time = 5f;
  [SerializeField] private float wait_ads_time = 15f;
  [SerializeField] private float wait_next_sound_time_min = 2f;
  [SerializeField] private float wait_next_sound_time_max = 6f;

  void Awake () {
    // Read in Awake so that the Start methods of AudioController and UIController already see the
    // stored count.
    call_num = PlayerPrefs.GetInt("CallNumber", 0);
    print("call num: " + call_num);
  }

	// Use this for initialization
	void Start () {
    StartCoroutine(WaitForCall());
  }
	
	// Update is called once per frame
	void Update () {
	}

  private void StartUpdateCall() {
    StartCoroutine(DoUpdateSounds());
    StartCoroutine(DoUpdateAds());
  }

  private IEnumerator DoUpdateSounds() {
    // Both loops end only after state leaves CallAccepted, and each checks it just once per pass,
    // so one more sound or ad can follow a hangup. The first sound waits, so that the accept clip on
    // the same source is heard.
    yield return new WaitForSeconds(wait_next_sound_time_min);
    while(state == State.CallAccepted) {
      print("Play horror");
      AudioController.Instance.PlayRandomHorror();
      float time = Random.Range(wait_next_sound_time_min, wait_next_sound_time_max);
      yield return new WaitForSeconds(time);
    }
  }

  private IEnumerator DoUpdateAds() {
    // The first ad appears only after a full wait_ads_time has passed since the call was accepted.
    while(state == State.CallAccepted) {
      yield return new WaitForSeconds(wait_ads_time);
      AdsController.Instance.ShowAds();
    }
  }

  private IEnumerator WaitForCall() {
    yield return new WaitForSeconds(wait_music_time);
    state = State.IncomingCall;
    AudioController.Instance.DecreaseMusicVolume();
    AudioController.Instance.PlayIncomingCall();
    UIController.Instance.ShowMomoCall();
  }

  public void OnCallAccept() {
    print("call accept");
    state = State.CallAccepted;
    AudioController.Instance.PlayCallAccept();
    StartUpdateCall();
    UIController.Instance.OnCallAccepted();
  }

  public void OnCallCancel() {
    print("call cancel");
    state = State.CallCancelled;
    AudioController.Instance.PlayCallCancel();
    UIController.Instance.OnCallCancelled();
  }

  public void OnCallDialogCancel() {
    print("call dialog cancel");
    state = State.CallCancelled;
    // Only the stored value is incremented. call_num in memory keeps its old value until the scene
    // reloads and Awake reads it again.
    PlayerPrefs.SetInt("CallNumber", call_num + 1);
    AdsController.Instance.ShowAds();
    UIController.Instance.OnCallDialogCancelled();
  }

  public void OnCallFinished() {
    AudioController.Instance.IncreaseMusicVolume();
    AudioController.Instance.PlayCallCancel();
    StartCoroutine(WaitForRestart());
  }

  private IEnumerator WaitForRestart() {
    yield return new WaitForSeconds(4f);
    // Reloading the scene starts a new round, with the updated call count read again in Awake.
    SceneManager.LoadScene("Game");
  }

  public void ResetPrefs() {
    // Deletes every PlayerPrefs key, including "CallNumber", so the next load starts from call 0.
    PlayerPrefs.DeleteAll();
  }
}
