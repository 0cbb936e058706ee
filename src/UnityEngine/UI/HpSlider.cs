/*
 * An HP bar with shield, hit and heal layers. Setting Hp starts a one-second eased fill tween on
 * one bar and sets the other bars at once, then updates the percent text. Only one tween runs at a
 * time. Setting ShieldHp shows the shield bar filled to HP plus shield over MaxHp.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace UnityEngine.UI {
[RequireComponent(typeof(RectTransform))]
public class HpSlider : MonoBehaviour {

    public Image HpBar;
    public Image ShieldBar;
    public Image HitBar;
    public Image HealBar;
    public Text  HpPercent;

    private Tweener _currentTweener;

    public float MaxHp;

    private float _hp;
    public float Hp {
        get {
            return _hp;
        }
        set {
            var currentHp = _hp;
            _hp = value;
            ShowHpSliderEffect(currentHp, _hp);
            ShowHpPercent(_hp);
        }
    }
    private void ShowHpPercent(float newHp) {
        if (HpPercent != null) {
            var percent = newHp/(float)MaxHp;
            // Clamped to 0..100 and printed without decimals. Example: Hp 45 with MaxHp 60 shows
            // "75%".
            HpPercent.text = string.Format("{0:###0}%", Mathf.Clamp(percent, 0f, 1f) * 100f);
        }
    }

    private void ShowHpSliderEffect(float currentHp, float newHp) {
        var percent = newHp/(float)MaxHp;
        // Stops an unfinished tween so that two tweens never drive the bars at once.
        if (_currentTweener != null && !_currentTweener.IsComplete()) {
            _currentTweener.Kill();
        }

        if (newHp > currentHp) {
            // On a heal, the HP bar rises over one second while the heal and hit bars jump
            // straight to the new level.
            _currentTweener = HpBar.DOFillAmount(percent, 1.0f).SetEase(Ease.OutCubic).Play();
            HealBar.fillAmount = percent;
            HitBar.fillAmount = percent;
        }else {
            // On damage or no change, the HP bar drops at once and the hit bar shrinks to it over
            // one second.
            _currentTweener = HitBar.DOFillAmount(percent, 1.0f).SetEase(Ease.OutCubic).Play();
            HpBar.fillAmount = percent;
            HealBar.fillAmount = percent;
        }
    }

    private float _shieldHp;
    public float ShieldHp {
        get {
            return _shieldHp;
        }
        set {
            _shieldHp = value;
            if (_shieldHp > 0) {
                ShieldBar.gameObject.SetActive(true);
                // Example: Hp 40 and shield 30 with MaxHp 100 fill the shield bar to 0.7.
                ShieldBar.fillAmount = (_hp + _shieldHp)/(float)MaxHp;
            }else {
                ShieldBar.gameObject.SetActive(false);
            }
        }
    }

}
} // namespace UnityEngine.UI
