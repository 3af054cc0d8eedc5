/*
 * Writes the player's credit balance from PlayerPrefsObject into the sibling Text, once at Start
 * and again whenever UpdateCredits is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CreditsText : MonoBehaviour {
  protected Text text;

  protected virtual void Awake() {
    this.text = this.GetComponent<Text>();
  }

  protected virtual void Start() {
    this.UpdateCredits();
  }

  public virtual void UpdateCredits() {
    // Covers calls made before Awake has cached the Text.
    if (this.text == null) {
      this.text = this.GetComponent<Text>();
    }
    // A balance of 250 displays as "250.00 cr.".
    this.text.text = String.Format("{0}.00 cr.", PlayerPrefsObject.credits());
  }
}
