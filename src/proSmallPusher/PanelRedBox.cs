/*
 * Red-box panel with two ways to open a box plus a prize page. The free box spends freeCountByBox,
 * plays its open animation and, a second later, grants an amount from GetTripleAmount and shows
 * the red-envelope panel; the ad box spends dayBoxCount after a rewarded ad, adds a tiered random
 * cash amount and a progress amount, and reveals the prize page after three seconds. The prize
 * page can triple both amounts with one more ad. Counters live in the shared HB_DataManager data
 * and are saved after changes; __UpdateUI copies them to texts and button states.
 */
using UnityEngine;
using UnityEngine.UI;
namespace proSmallPusher
{
    public class PanelRedBox : BasePanel
    {
		private GameObject m_panelBox;//红包开启页面
		private GameObject m_panelPrize;//奖励页面
		private GameObject m_objNormal;
		private GameObject m_objSpecial;
		private Animator m_aniNormal;
		private Animator m_aniSpecialMove;
		private Animator m_aniSpecial;
		private Button m_btnWithdraw;//提现按钮
		private Button m_btnopenByFree;//免费开启
		private Button m_btnOpneByAd;//看视频开启按钮
		private Button m_btnTip;//开启提示按钮
		private Button m_btnClose;
		private Button m_btnTriple;
		private Button m_btnReceive;
		private Text m_txtTotalAmount;
		private Text m_txtBoxCount;
		private Text m_txtCashCount;
		private Text m_txtRedEnvelopeCount;
		private GameObject m_objNormalLight;
		private GameObject m_objSpecialLight;
		private Text m_txtFreeCount;
		private ParticleSystem m_normal;
		private ParticleSystem m_special;
		/// <summary>
		/// Cash and progress from the last ad-opened box, kept so the triple reward can add twice
		/// each again; both stay 0 until a box is opened by ad.
		/// </summary>
		private float __money;
		private float __schedule;
        private HB_JsonData data;

        public void AnimatorCol()
        {
            __AnimatorCol();
        }
        public void DeepCount()
		{
            __DeepCount();
        }

        public PanelRedBox()
		{
			ABpath("Panel/PanelRedBox");
		}

		protected override void _OnInit()
		{
			data = Singleton<HB_DataManager>.Instance.data;
			m_panelBox = m_myTran.Find("panelBox").gameObject;
			m_panelPrize = m_myTran.Find("panelPrize").gameObject;

			m_objNormal = m_myTran.Find("panelBox/boxNormal").gameObject;
			m_aniNormal = m_myTran.Find("panelBox/boxNormal").GetComponent<Animator>();
			m_objNormalLight = m_myTran.Find("panelBox/boxNormal/Saoguan").gameObject;

			m_objSpecial = m_myTran.Find("boxSpecial/box").gameObject;
			m_aniSpecial = m_myTran.Find("boxSpecial/box").GetComponent<Animator>();
			m_aniSpecialMove = m_myTran.Find("boxSpecial").GetComponent<Animator>();
			m_objSpecialLight = m_myTran.Find("boxSpecial/box/Saoguan").gameObject;

			m_btnWithdraw = m_myTran.Find("panelBox/btnWithdraw").GetComponent<Button>();
			m_btnopenByFree = m_myTran.Find("panelBox/btnFree").GetComponent<Button>();
			m_btnOpneByAd = m_myTran.Find("panelBox/btnOpen").GetComponent<Button>();
			m_btnTip = m_myTran.Find("panelBox/btnTip").GetComponent<Button>();
			m_btnClose = m_myGo.transform.Find("panelBox/btnClose").GetComponent<Button>();

			m_btnTriple = m_myTran.Find("panelPrize/btnTriple").GetComponent<Button>();
			m_btnReceive = m_myTran.Find("panelPrize/btnGet").GetComponent<Button>();

			m_txtTotalAmount = m_myTran.Find("panelBox/imgbg/Text").GetComponent<Text>();
			m_txtBoxCount = m_myTran.Find("panelBox/txtCount").GetComponent<Text>();

			m_txtCashCount = m_myTran.Find("panelPrize/img1/Text").GetComponent<Text>();
			m_txtRedEnvelopeCount = m_myTran.Find("panelPrize/img2/Text").GetComponent<Text>();

			m_txtFreeCount = m_myTran.Find("panelBox/btnFree/Text").GetComponent<Text>();
			m_normal = m_myTran.Find("panelBox/boxNormal/particle").GetComponent<ParticleSystem>();
			m_special = m_myTran.Find("boxSpecial/box/particle").GetComponent<ParticleSystem>();
			// Texts and buttons are filled once the references above exist; later counter changes
			// call __UpdateUI again.
			__UpdateUI();
		}

		protected override void _AddEvent()
		{
			base._AddEvent();
			m_btnWithdraw.onClick.AddListener(__WithdrawTip);
			m_btnopenByFree.onClick.AddListener(__OpenForFree);
			m_btnOpneByAd.onClick.AddListener(__OpenByAd);
			m_btnTip.onClick.AddListener(__OpenTipPanel);
			m_btnClose.onClick.AddListener(__BackHome);
			m_btnTriple.onClick.AddListener(__TripleRecevie);
			m_btnReceive.onClick.AddListener(__Recevie);
		}

		public void __UpdateUI()
		{
			m_txtFreeCount.text = data.freeCountByBox.ToString();
			m_txtTotalAmount.text = "¥"+data.cashCountByBox.ToString("0.00");
			m_txtBoxCount.text = data.dayBoxCount.ToString();
			// Each open button is usable only while its counter is above zero.
			m_btnopenByFree.interactable = (data.freeCountByBox >0);
			m_btnOpneByAd.interactable = (data.dayBoxCount > 0);
		}

		private void __WithdrawTip()
		{
			lygame.LyGames.showToast("余额不足，无法提现");
		}

		//CLOSE 常驻状态判断
		private void __DeepCount()
		{
			// The panel counts as on top when its transform is the last child of its parent, which
			// UGUI draws last; e.g. index 4 of 5 children is on top, index 3 is not. Both boxes
			// are hidden while any later sibling exists.
			bool _isCurPanel = (m_myTran.GetSiblingIndex() >= (m_myTran.parent.childCount - 1));

			// SetActive runs only on a change, so repeated calls do nothing once the boxes match.
			if (m_objNormal.activeSelf != _isCurPanel)
			{
				m_objNormal.SetActive(_isCurPanel);
			}
			if (m_objSpecial.activeSelf != _isCurPanel)
			{
				m_objSpecial.SetActive(_isCurPanel);
			}
		}

		//免费开启
		private void __OpenForFree()
		{
			ToolsManager.Instance.PlayAudio(0);
			if (data.freeCountByBox > 0)
			{
				m_aniNormal.Play("Open");
				// The button stays disabled through the one-second delay so the box can't be
				// opened twice; __NormalPrizeCol re-enables it.
				m_btnopenByFree.interactable = false;
				data.freeCountByBox -= 1;
				ToolsManager.Instance.PlayAudio(11);
				ToolsManager.Instance.DelayCall(1f, __NormalPrizeCol);
				Singleton<HB_DataManager>.Instance.UpdateDailyTaskData(DailyTaskType.FreeBoxOpen.ToInt());
				m_objNormalLight.SetActive(false);
				m_objSpecialLight.SetActive(false);
			}
		}

		//看广告开启
		private void __OpenByAd()
		{
			ToolsManager.Instance.PlayAudio(0);

			//如果没有加载到广告，就不关闭当前窗口
			lygame.OpenAdResultCallback cb1 = (isSucces) =>
			{
				if (!isSucces)
				{
					lygame.LyGames.showToast("暂无视频广告，请稍后再试");
					return;
				}
				// Disabled only once the ad actually starts; a failed load leaves it clickable.
				m_btnOpneByAd.interactable = false;
			};

			lygame.OnAdClosedCallback cb = (isReward) =>
			{
				// Re-enabled on every close, rewarded or not; only a rewarded close consumes a
				// daily box.
				m_btnOpneByAd.interactable = true;
				if (isReward)
				{
					data.dayBoxCount -= 1;
					m_aniSpecial.enabled = true;
					m_aniSpecialMove.enabled = true;
					// Only panelBox is hidden; the special box sits outside it under boxSpecial,
					// so its animation stays visible until the prize page appears 3 seconds later.
					m_panelBox.SetActive(false);
					ToolsManager.Instance.DelayCall(1f, __PlayerAudio);
					ToolsManager.Instance.DelayCall(3f, __PanelCol);

					//红包结果计算
					__money = __CalculateAmount();
					data.cashCountByBox += __money;

					m_txtCashCount.text = __money.ToString("0.00") + "元";
					__schedule = Singleton<HB_DataManager>.Instance.GetTripleAmount();
					data.TotleRedMoney += __schedule;
					m_txtRedEnvelopeCount.text = "+" + __schedule.ToString("0.00") + "%";

					Singleton<HB_DataManager>.Instance.SaveByJson();
					Singleton<HB_DataManager>.Instance.UpdateVedioData();
					Singleton<HB_DataManager>.Instance.UpdateDailyTaskData(DailyTaskType.OpenRedBox.ToInt());
					Singleton<HB_DataManager>.Instance.UpdateWithdrawTaskDate(WithdrawTaskDateType.boxLottery);

					m_objNormalLight.SetActive(false);
					m_objSpecialLight.SetActive(false);
				}
			};
			lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[(int)AD.RewardVideo], cb1, cb);
		}

		//开启提示按钮
		private void __OpenTipPanel()
		{
			ToolsManager.Instance.PlayAudio(0);
			UIManager.Instance.ShowPanel<PanelBoxTip>(panelLevel.Normal);
			// Both box objects stay hidden while the tip is shown; AnimatorCol brings them back.
			m_aniNormal.gameObject.SetActive(false);
			m_aniSpecialMove.gameObject.SetActive(false);
		}

		// 返回按钮
		private void __BackHome()
		{
			ToolsManager.Instance.PlayAudio(0);
			UIManager.Instance.HidePanel<PanelRedBox>();
			UIManager.Instance.UpdateBtnsInfo();
		}

		//三倍领取回调
		private void __TripleRecevie()
		{
			ToolsManager.Instance.PlayAudio(0);
			//如果没有加载到广告，就不关闭当前窗口
			lygame.OpenAdResultCallback cb1 = (isSucces) =>
			{
				if (!isSucces)
				{
					lygame.LyGames.showToast("暂无视频广告，请稍后再试");
					return;
				}
				m_btnTriple.interactable = false;
			};

			lygame.OnAdClosedCallback cb = (isReward) =>
			{
				m_btnTriple.interactable = true;
				if (isReward)
				{

					// The first reward was already added, so adding twice more makes three in
					// total; e.g. __money 0.25 adds 0.50 and shows 0.75.
					data.cashCountByBox += __money * 2;
					m_txtCashCount.text = (__money * 3).ToString("0.00") + "元";
					data.TotleRedMoney += __schedule * 2;
					m_txtRedEnvelopeCount.text = "+" + (__schedule * 3).ToString("0.00") + "%";

					Singleton<HB_DataManager>.Instance.SaveByJson();
					Singleton<HB_DataManager>.Instance.UpdateVedioData();
					m_btnTriple.gameObject.SetActive(false);
				}
			};
			lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[(int)AD.RewardVideo], cb1, cb);
		}

		//领取按钮回调
		private void __Recevie()
		{
			ToolsManager.Instance.PlayAudio(0);
			UIManager.Instance.HidePanel<PanelRedBox>();
			UIManager.Instance.UpdateBtnsInfo();
			UIManager.Instance.UpdateMoneyTxt();
			MonoSingleton<OnExist>.Instance.InitImg(m_btnReceive.transform.position);
		}

		// 大礼包奖励
		private void __PanelCol()
		{
			if (m_panelPrize != null)
			{
				m_special.Play();
				m_panelPrize.SetActive(true);
			}
		}

		private void __PlayerAudio()
		{
			ToolsManager.Instance.PlayAudio(11);
		}

		// 小红包奖励
		private void __NormalPrizeCol()
		{
			// Runs one second after a free open: re-enables the free button, hides both boxes and
			// shows the red-envelope panel.
			m_normal.Play();
			m_btnopenByFree.interactable = true;
			m_aniNormal.gameObject.SetActive(false);
			m_aniSpecialMove.gameObject.SetActive(false);
			UIManager.Instance.ShowPanel<PanelRedEnvelope>(panelLevel.Normal);
			float money = Singleton<HB_DataManager>.Instance.GetTripleAmount();
			// The free-box reward goes through UIManager.GetMoney, not cashCountByBox, which only
			// ad-opened boxes raise.
			UIManager.Instance.GetMoney(money, true);
			Singleton<HB_DataManager>.Instance.SaveByJson();
			// __UpdateUI resets the free button from the decremented count, overriding the enable
			// above when no free opens remain.
			__UpdateUI();
		}

		// 根据大礼包红包量 计算当前开启红包
		private float __CalculateAmount()
		{
			// Tiers by current box cash: up to 10 gives 0.1–0.4, up to 20 gives 0.1–0.2, up to 25
			// gives 0.03–0.05, up to 29.6 gives 0.01–0.03, above that 0. E.g. a total of 29.59 can
			// receive 0.03 and reach 29.62, after which every ad-opened box gives 0.
			float _amount = 0;
			if (data.cashCountByBox <= 10)
			{
				_amount = Random.Range(0.1f, 0.4f);
			}
			else if (data.cashCountByBox <= 20)
			{
				_amount = Random.Range(0.1f, 0.2f);
			}
			else if (data.cashCountByBox <= 25)
			{
				_amount = Random.Range(0.03f, 0.05f);
			}
			else if (data.cashCountByBox <= 29.6)
			{
				_amount = Random.Range(0.01f, 0.03f);
			}
			return _amount;
		}

		/// <summary>
		/// Undoes the hiding done by __OpenTipPanel and __NormalPrizeCol: refreshes counters,
		/// re-shows both box objects and plays the normal box's Close animation.
		/// </summary>
		private void __AnimatorCol()
		{
			__UpdateUI();
			m_aniNormal.gameObject.SetActive(true);
			m_aniNormal.Play("Close");
			m_aniSpecialMove.gameObject.SetActive(true);
		}

		protected override void _RemoveAtAll()
		{

		}
	}
}
