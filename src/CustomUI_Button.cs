/*
 * A UI button that plays its configured touch sound effect each time it is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Custom/Button")]
public class CustomUI_Button : Button
{
  public SoundList touchSound;
  protected override void Awake()
  {
    base.Awake();
    this.onClick.AddListener(()=>{
      SoundManager.PlayEffectSound(touchSound, false);
    });
  }
}
