/*
 * Confirmation dialog for restarting the game. The reset button closes the dialog and then calls
 * MainManager.RestartGame, while both cancel buttons share one handler that only closes it. Each
 * click plays sound 0 first.
 */
using UnityEngine.UI;

namespace proSmallPusher
{
    public class PanelReset : BasePanel
    {
        private Button m_btnReset;
        private Button m_btnCancel;
        private Button m_btnCancel2;
        public PanelReset() : base()
        {
            ABpath("Panel/PanelReset");
        }

        protected override void _OnInit()
        {
            m_btnReset = m_myTran.Find("window/btnReset").GetComponent<Button>();
            m_btnCancel = m_myTran.Find("window/btnCancel").GetComponent<Button>();
            m_btnCancel2 = m_myTran.Find("window/btnCancel2").GetComponent<Button>();
        }
        protected override void _AddEvent()
        {
            base._AddEvent();
            m_btnReset.onClick.AddListener(__ResetGame);
            m_btnCancel.onClick.AddListener(__Cancel);
            // The second cancel button reuses __Cancel, so both close the dialog the same way.
            m_btnCancel2.onClick.AddListener(__Cancel);
        }
        // 重置游戏
        private void __ResetGame()
        {
            ToolsManager.Instance.PlayAudio(0);
            // The dialog is hidden before the restart is requested.
            UIManager.Instance.HidePanel<PanelReset>();
            MainManager.Instance.RestartGame();
        }
        // 取消
        private void __Cancel()
        {
            ToolsManager.Instance.PlayAudio(0);
            UIManager.Instance.HidePanel<PanelReset>();
        }

        protected override void _RemoveAtAll()
        {
        }
    } 
}
