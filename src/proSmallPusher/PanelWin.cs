/*
 * Win panel that moves on to the next level. The move is triggered either two seconds after init
 * by ToolsManager.DelayCall or by the Next button. Both triggers run the same guarded method.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher
{
    public class PanelWin : BasePanel
    {
        private Button m_btnBack;
        private Button m_btnNext;
        public PanelWin()
        {
            ABpath("Panel/PanelWin");
        }

        protected override void _OnInit()
        {
            m_btnBack = m_myTran.Find("btnBack").GetComponent<Button>();
            m_btnNext = m_myTran.Find("btnNext").GetComponent<Button>();
            // The timer starts as soon as the panel is initialised, so the player does not have to
            // press Next.
            ToolsManager.Instance.DelayCall(2, __NextGame);
        }

        protected override void _AddEvent()
        {
            base._AddEvent();
            m_btnNext.onClick.AddListener(__NextGame);
        }

        private void __NextGame()
        {
            // The check skips the whole sequence when UIManager returns no PanelWin at that
            // moment.
            if (UIManager.Instance.GetPanel<PanelWin>() != null)
            {
                // The red-envelope panel is shown and given the amount from HB_DataManager. Then
                // this panel is hidden, the game panel is shown, a PassLevel daily task is
                // counted, and the next level is entered.
                UIManager.Instance.ShowPanel<PanelRedEnvelope>(panelLevel.Normal);
                UIManager.Instance.SetRedEnvelopeCur(Singleton<HB_DataManager>.Instance.GetRedEnvelopeAmount(), false);
                ToolsManager.Instance.PlayAudio(0, false);
                UIManager.Instance.HidePanel<PanelWin>();
                UIManager.Instance.ShowPanel<PanelGame>(panelLevel.Normal);
                Singleton<HB_DataManager>.Instance.UpdateDailyTaskData(DailyTaskType.PassLevel.ToInt());
                MainManager.Instance.EnterNext();
            }
        }
        
        private void __BackHome()
        {
            ToolsManager.Instance.PlayAudio(0, false);
            UIManager.Instance.HidePanel<PanelWin>();
            UIManager.Instance.ShowPanel<PanelGame>(panelLevel.Normal);
            MainManager.Instance.EnterNext();
        }
        
        protected override void _RemoveAtAll()
        {
        }
    }
}
