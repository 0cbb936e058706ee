/*
 * The auto-play button. It stays visible while auto-play time remains, while auto play is running,
 * or once the tutorial has finished. Its active and inactive object sets follow the auto-play
 * flag. Clicking opens the auto-play popup when time remains, and otherwise opens the auto-stage
 * shop tab.
 */
using UnityEngine;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
public class UIButtonAutoPlay : MonoBehaviour
{
    [SerializeField] GameObject[] m_objActives;
    [SerializeField] GameObject[] m_objInactives;
    bool m_bRemainTime;
    bool m_bAutoPlay;

    //--------------------
    //  Function
    //--------------------
    void ApplyButton()
        {
        // The tutorial flag is not observed here, so this is rechecked on every game state change
        // as well as on time and auto-play changes.
        gameObject.SetActive(m_bRemainTime || m_bAutoPlay || TutorialManager.isFinished);
        m_objActives.SetActiveAll(m_bAutoPlay);
        m_objInactives.SetActiveAll(!m_bAutoPlay);
        }
    //--------------------
    //  UI Callback
    //--------------------
    public void OnClickAutoPlay()
        {
        if (m_bRemainTime) {
            UIAutoPlay.RequestOpen();
        }else {
            UIShop.RequestOpen(SHOP_TAB.AUTO_STAGE);
        }
        }

    //--------------------
    //  Event
    //--------------------
    void OnRemainSeconds(ObInt argRemainSec)
        {
        // Any time above 0 counts as remaining, so 0 sends the click to the shop.
        m_bRemainTime = (argRemainSec > 0);
        ApplyButton();
        }
    void OnAutoPlaying(ObEncBool argAutoPlay)
        {
        m_bAutoPlay = argAutoPlay;
        ApplyButton();
        }
    void OnGameState(GameState argGameState)
        {
        // The state itself is unused; the change only triggers a recheck of visibility.
        ApplyButton();
        }

    //--------------------
    //  Life Cycle
    //--------------------
    void OnDestroy()
        {
        NGameController.onGameState.Delete(OnGameState);
        NUserManager.autoPlayRemainTime.DelObserver(OnRemainSeconds);
        NUserManager.isAutoPlay.DelObserver(OnAutoPlaying);
        }
    void Start()
        {
        NGameController.onGameState.Add(OnGameState);
        NUserManager.autoPlayRemainTime.AddObserver(OnRemainSeconds, true);
        NUserManager.isAutoPlay.AddObserver(OnAutoPlaying, true);
        }

} // class UIButtonAutoPlay
} // namespace FenbeTia
