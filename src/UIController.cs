/*
 * Animates the call screens and hands control back to GameController when a call ends. The
 * background pulses between a start color chosen by call count and a shared end color. Accepting a
 * call swaps the ringing panel for the dialog panel, then grows and spins the dialog image over
 * and over, scaled by a per-call multiplier, until is_call is cleared. Both cancel paths float a
 * fading text upward and then call OnCallFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIController : Singleton<UIController> {
  [Header("Panels")]
  [SerializeField] private GameObject panel_call;
  [SerializeField] private GameObject panel_call_dialog;
  [Space]
  [SerializeField] private Image bg;
  [SerializeField] private Image img_momo_dialog;
  [SerializeField] private Text text_cancel_call;
  [SerializeField] private Text text_end_dialog;

  [Header("Params")]
  [SerializeField] private Color[] bg_color_start;
  [SerializeField] private Color bg_color_end;
  [SerializeField] private float wait_move_momo_time = 0.5f;
  [SerializeField] private float momo_scale_speed = 1f;
  [SerializeField] private float momo_rotate_speed = 2f;
  [SerializeField] private float momo_target_scale = 2f;
  [SerializeField] private float text_target_pos = 50f;
  [SerializeField] private float text_move_speed = 2f;
  [Space]
  [SerializeField] private float[] mult_transform;
  [Space]
  [SerializeField] private string[] end_dialog_phrases;

  private Color cur_bg_color;
  private bool is_call;

  // Use this for initialization
  void Start () {
    int cnum = GameController.Instance.call_num;
    cnum = Mathf.Clamp(cnum, 0, bg_color_start.Length - 1);
    cur_bg_color = bg_color_start[cnum];
  }
	
	// Update is called once per frame
	void Update () {
    UpdateBg();
	}

  void UpdateBg() {
    // PingPong of Time.time*0.25 rises from 0 to 1 over 4 seconds and falls back by 8, so one full
    // start-end-start cycle takes 8 seconds.
    bg.color = Color.Lerp(cur_bg_color, bg_color_end, Mathf.PingPong(Time.time * 0.25f, 1f));
  }

  public void ShowMomoCall() {
    panel_call.SetActive(true);
  }

  public void OnCallAccepted() {
    is_call = true;
    StartCoroutine(DoShowCallAccepted());
  }

  IEnumerator DoShowCallAccepted() {
    int cnum = GameController.Instance.call_num;
    cnum = Mathf.Clamp(cnum, 0, mult_transform.Length - 1);
    float mult = mult_transform[cnum];

    panel_call.SetActive(false);
    panel_call_dialog.SetActive(true);

    yield return new WaitForSeconds(wait_move_momo_time);

    // is_call is checked once per cycle, so after a hangup the current growth and the following
    // wait (six times wait_move_momo_time, 3 seconds by default) still finish.
    while(is_call) {
      // Every cycle restarts from half scale with no rotation.
      img_momo_dialog.transform.localScale = Vector3.one * 0.5f;
      img_momo_dialog.transform.rotation = Quaternion.identity;
      float scale_speed = mult * Random.Range(0.5f * momo_scale_speed, 2f * momo_scale_speed);
      float rotate_speed = mult * Random.Range(0.25f * momo_rotate_speed, 4f * momo_rotate_speed);
      int dir_rot = Random.Range(0f, 1f) < 0.5f ? 1 : -1;
      // With mult 1 and the default of 2, the target falls between 1.5 and 4. If the target is 0.5
      // or less, the growth loop is skipped.
      float target_scale = mult * Random.Range(0.75f * momo_target_scale, 2f * momo_target_scale);

      // Only x is compared, because the image is always scaled evenly on all axes.
      while(img_momo_dialog.transform.localScale.x < target_scale) {
        img_momo_dialog.transform.localScale += Vector3.one * scale_speed * Time.deltaTime;
        img_momo_dialog.transform.Rotate(0, 0, dir_rot * rotate_speed * Time.deltaTime);
        yield return new WaitForEndOfFrame();
      }

      yield return new WaitForSeconds(wait_move_momo_time * 6f);
    }
  }

  public void OnCallCancelled() {
    is_call = false;
    StartCoroutine(DoShowCallCancelled());
  }

  IEnumerator DoShowCallCancelled() {
    text_cancel_call.gameObject.SetActive(true);
    // Hides both buttons, found by child name, so the call cannot be answered or cancelled again.
    panel_call.transform.Find("Control_panel").Find("Accept").gameObject.SetActive(false);
    panel_call.transform.Find("Control_panel").Find("Cancel").gameObject.SetActive(false);

    print("text pos: " + text_cancel_call.transform.position.y);

    // Alpha falls by 0.0035 for each unit the text rises. For example, rising 200 units removes
    // 0.7 of its alpha.
    while(text_cancel_call.transform.position.y < text_target_pos) {
      text_cancel_call.transform.position += Vector3.up * text_move_speed * Time.deltaTime;
      text_cancel_call.color -= new Color(0, 0, 0, 0.0035f * text_move_speed * Time.deltaTime);
      yield return new WaitForEndOfFrame();
    }

    yield return new WaitForSeconds(1f);

    panel_call.SetActive(false);

    // Restores the music volume and schedules the scene reload.
    GameController.Instance.OnCallFinished();
  }

  public void OnCallDialogCancelled() {
    is_call = false;
    StartCoroutine(DoShowCallDialogCancelled());
  }

  IEnumerator DoShowCallDialogCancelled() {
    panel_call_dialog.transform.Find("Control_panel").Find("Cancel").gameObject.SetActive(false);

    yield return new WaitForSeconds(1f);
    text_end_dialog.gameObject.SetActive(true);
    // The integer Random.Range excludes the upper bound, so any phrase index it returns is valid.
    int ip = Random.Range(0, end_dialog_phrases.Length);
    text_end_dialog.text = end_dialog_phrases[ip];

    while(text_end_dialog.transform.position.y < text_target_pos) {
      text_end_dialog.transform.position += Vector3.up * text_move_speed * Time.deltaTime;
      // Alpha falls by 0.0031 for each unit the text rises, a little slower than on the ringing
      // panel.
      text_end_dialog.color -= new Color(0, 0, 0, 0.0031f * text_move_speed * Time.deltaTime);
      yield return new WaitForEndOfFrame();
    }
    yield return new WaitForSeconds(1f);

    GameController.Instance.OnCallFinished();
  }
}
