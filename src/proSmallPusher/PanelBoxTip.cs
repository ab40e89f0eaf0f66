/*
 * Tip panel loaded from "Panel/PanelBoxTip" that shows today's box video-watch count and closes on
 * its confirm button.
 */
using UnityEngine.UI;
namespace proSmallPusher
{
    public class PanelBoxTip : BasePanel
    {
		private UnityEngine.UI.Button  m_btnSure;
		private UnityEngine.UI.Text  m_txtVedioCount;

		public PanelBoxTip()
		{
			ABpath("Panel/PanelBoxTip");
		}

		protected override void _OnInit()
		{
			m_btnSure = m_myTran.Find("bg/btnSure").GetComponent<UnityEngine.UI.Button>();
			m_txtVedioCount = m_myTran.Find("bg/Text").GetComponent<UnityEngine.UI.Text>();

			m_txtVedioCount.text = "今日观看视频次数:"+Singleton<HB_DataManager>.Instance.data.vedioCountForAddBox;
		}

		protected override void _AddEvent()
		{
			base._AddEvent();
			m_btnSure.onClick.AddListener(__CloseSelf);
		}

		private void __CloseSelf()
		{
			ToolsManager.Instance.PlayAudio(0);

			UIManager.Instance.HidePanel<PanelBoxTip>();
			// PanelRedBox hides its box objects before opening this tip; its AnimatorCol re-shows
			// them, and this call follows the hide.
			UIManager.Instance.AnimatorCol();
		}

		protected override void _RemoveAtAll()
		{

		}
	}
}
