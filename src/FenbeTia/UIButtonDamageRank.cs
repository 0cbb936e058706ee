/*
 * A toggle for the damage meter. Clicks write the shared UIDamageRank.isShowMeter value, and the
 * on and off objects follow that value through a subscription, so every button bound to it shows
 * the same state.
 */
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
public class UIButtonDamageRank : MonoBehaviour
{
    [SerializeField] GameObject m_objOn;
    [SerializeField] GameObject m_objOff;

    //--------------------
    //  UI Callback
    //--------------------
    public void OnClickShowMeter(bool argShow)
        {
        // The display changes through OnShowMeter, not here.
        UIDamageRank.isShowMeter.Value = argShow;
        }

    //--------------------
    //  Event Callback
    //--------------------
    void OnShowMeter(bool argShow)
        {
        m_objOn.SafeSetActive(argShow);
        m_objOff.SafeSetActive(!argShow);
        }

    //--------------------
    //  Life Cycle
    //--------------------
    void OnDestroy()
        {
        UIDamageRank.isShowMeter.Unsubscribe(OnShowMeter);
        }

    void Start()
        {
        UIDamageRank.isShowMeter.Subscribe(OnShowMeter, true);
        }
} // class UIButtonDamageRank
} // namespace FenbeTia
