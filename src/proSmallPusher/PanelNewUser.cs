/*
 * New-user red-envelope panel with two views, an offer view and a result view. Dismissing the
 * offer counts the dismissal and returns to the game; opening it plays a rewarded ad and, only
 * when the ad grants its reward, switches to the result view and adds a fixed 20 to red-envelope
 * progress. Confirming the result returns to the game, may show the sign-in panel, then rolls
 * progress over at 100.
 */
using UnityEngine;
using UnityEngine.UI;
namespace proSmallPusher
{
    public class PanelNewUser : BasePanel
    {
		private GameObject m_panelBefore;
		private GameObject m_panelAfter;
		private Button m_btnClose;
		private Button m_btnOpen;
		private Button m_btnSure;
		private Text m_txtMoney;

		private HB_JsonData data;
		private float m_money = 20.00f;

		public PanelNewUser()
		{
			ABpath("Panel/PanelNewUser");
		}

		protected override void _OnInit()
		{
			data = Singleton<HB_DataManager>.Instance.data;
			m_panelBefore = m_myTran.Find("obtainUI").gameObject;
			m_panelAfter = m_myTran.Find("Show").gameObject;

			m_btnOpen = m_myTran.Find("obtainUI/btnOpen").GetComponent<Button>();
			m_btnClose = m_myTran.Find("obtainUI/btnClose").GetComponent<Button>();
			m_btnSure = m_myTran.Find("Show/btnSure").GetComponent<Button>();
			m_txtMoney = m_myTran.Find("Show/CurTxt").GetComponent<Text>();
		}

		protected override void _AddEvent()
		{
			base._AddEvent();
			m_btnOpen.onClick.AddListener(__Open);
			m_btnSure.onClick.AddListener(__Close);
			m_btnClose.onClick.AddListener(__CloseBefore);
		}

		/// <summary>
		/// 关闭页面-未播放广告情况下
		/// </summary>
		private void __CloseBefore()
		{
			ToolsManager.Instance.PlayAudio(0);
			// Counts how often the offer was dismissed without watching; saved right away.
			data.closePageCount ++;

			Singleton<HB_DataManager>.Instance.SaveByJson();
			UIManager.Instance.ShowPanel<PanelGame>(panelLevel.Normal);
			UIManager.Instance.HidePanel<PanelNewUser>();
		}

		/// <summary>
		/// 播放广告,开启打开功能-播放广告回调监听
		/// </summary>
		private void __Open()
		{
			ToolsManager.Instance.PlayAudio(0);

			lygame.OpenAdResultCallback cb1 = (isSucces) =>
			{
				if (!isSucces)
					lygame.LyGames.showToast("暂无视频广告，请稍后再试");
			};

			lygame.OnAdClosedCallback cb = (isReward) =>
			{
				// A close without reward changes nothing, so the offer view stays and the user can
				// try again.
				if (isReward)
				{
					m_panelBefore.SetActive(false);
					m_panelAfter.SetActive(true);

					// With m_money at 20 this reads "+20.00%".
					m_txtMoney.text = "+" + m_money.ToString("0.00") + "%";
					data.isNewUser = false;
					data.TotleRedMoney += m_money;

					Singleton<HB_DataManager>.Instance.SaveByJson();
					Singleton<HB_DataManager>.Instance.UpdateVedioData();
				}
			};

			lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[(int)AD.RewardEnvelope], cb1, cb);
		}

		/// <summary>
		/// 展示页面Close点击回调
		/// </summary>
		private void __Close()
		{
			ToolsManager.Instance.PlayAudio(0);

			UIManager.Instance.HidePanel<PanelNewUser>();
			UIManager.Instance.ShowPanel<PanelGame>(panelLevel.Normal);

			// The sign-in panel appears only when JudgeTime rejects the stored signDate.
			if (!Singleton<HB_DataManager>.Instance.JudgeTime(data.signDate))
			{
				UIManager.Instance.ShowPanel<PanelSign>(panelLevel.Normal);
			}

			__CheckMoneySchedule();
		}

		/// <summary>
		/// 检测当前红包进度是否满足要求
		/// </summary>
		private void __CheckMoneySchedule()
		{
			// Example: TotleRedMoney 105 with index 3 becomes index 4 and progress 0, dropping the
			// extra 5; once the index reaches 11, progress keeps growing past 100.
			if (data.TotleRedMoney>=100 && data.currentMoneyIndex <11)
			{
				data.currentMoneyIndex++;
				data.TotleRedMoney = 0;
			}
			Singleton<HB_DataManager>.Instance.SaveByJson();
		}

		protected override void _RemoveAtAll()
		{

		}
	}
}
