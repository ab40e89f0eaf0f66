/*
 * Shows a red-envelope reward in two stages: the unopened "obtainUI" view and the opened "Show"
 * view, which displays the amount as a percentage. The amount comes in through SetCurGet, which
 * leaves the envelope unopened, or through GetMoney, which opens it at once. Opening the envelope
 * adds m_flCur to data.TotleRedMoney through __SaveTotleMoney and resets data.closePageCount. If
 * the triple flag is not set, opening needs a rewarded ad first. The triple button plays another
 * ad and credits twice the amount again, and closing the panel runs __CheckMoneySchedule.
 */
using DG.Tweening;
using lygame;
using UnityEngine;
using UnityEngine.UI;
namespace proSmallPusher
{
    public class PanelRedEnvelope : BasePanel
    {
        public int packIndex;
        #region 控件字段
        private GameObject m_ObjBefore;
        private GameObject m_objAfter;

        private Button m_btnBeforeOpen;
        private Button m_btnBeforeExit;
        private Button m_btnClose;
        private Button m_btnAfterExit;
        private Button m_btnTriple;

        private Text m_txtCur;
        /// <summary>
        /// Amount of the current envelope as shown with a "%" suffix. After a triple claim it holds
        /// twice the original amount.
        /// </summary>
        private float m_flCur;
        private float m_flTotle;
        private HB_JsonData data;
        /// <summary>
        /// When true, __Open reveals the envelope without an ad and shows the triple button.
        /// </summary>
        private bool m_isTriple;
        private GameState m_originState;
        #endregion
        /// <summary>
        /// 传入的指数（用于三倍领取红包程序）
        /// </summary>
        /// <param name="fl"></param>
        /// <param name="isTriple"></param>
        public void SetCurGet(float fl, bool isTriple)
        {
            __SetCurGet(fl, isTriple);
        }
        /// <summary>
        /// 领取一定数量的红包
        /// </summary>
        /// <param name="num"></param>
        public void GetMoney(float num, bool isTriple)
        {
            __GetMoney(num, isTriple);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PanelRedEnvelope()
        {
            ABpath("Panel/PanelRedEnvelope");
        }

        #region 部分生命周期函数
        protected override void _OnInit()
        {
            data = HB_DataManager.Instance.data;
            // packIndex is reset each time the panel initialises.
            packIndex = -1;
            #region 获得控件
            m_ObjBefore = m_myTran.Find("obtainUI").gameObject;
            m_btnBeforeOpen = m_myTran.Find("obtainUI/openBtn").GetComponent<Button>();
            m_btnBeforeExit = m_myTran.Find("obtainUI/closeBtn").GetComponent<Button>();

            m_objAfter = m_myTran.Find("Show").gameObject;
            m_txtCur = m_myTran.Find("Show/Cur").GetComponent<Text>();
            m_btnClose = m_myTran.Find("Show/btns/BtnSure").GetComponent<Button>();
            m_btnAfterExit = m_myTran.Find("Show/btns/BtnExit").GetComponent<Button>();
            m_btnTriple = m_myTran.Find("Show/btns/BtnTriple").GetComponent<Button>();
            #endregion
            // Re-enabled here because __CloseBeforeOpen disables the open button.
            m_btnBeforeOpen.interactable = true;
            // The triple button starts hidden. Only __Open in triple mode or __GetMoney with
            // isTriple shows it.
            if (m_btnTriple.gameObject.activeSelf)
            {
                m_btnTriple.gameObject.SetActive(false);
            }
            m_isTriple = false;
        }


        protected override void _AddEvent()
        {
            base._AddEvent();
            m_btnBeforeOpen.onClick.AddListener(__Open);
            m_btnBeforeExit.onClick.AddListener(__CloseBeforeOpen);
            m_btnClose.onClick.AddListener(__Close);
            m_btnAfterExit.onClick.AddListener(__Close);
            m_btnTriple.onClick.AddListener(__Triple);
        }
        #endregion
        #region 触发事件函数
        private void __SetCurGet(float fl, bool isTriple)
        {
            m_flCur = fl;
            m_isTriple = isTriple;
            if (isTriple)
            {
                // In triple mode this hides the open button's first child object.
                m_btnBeforeOpen.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        #region 开启红包
        private void __Open()
        {
            ToolsManager.Instance.PlayAudio(0);
            if (m_isTriple)
            {
                // The amount is formatted to two decimals, so 1.5 shows as "+1.50%".
                m_txtCur.text = "+" + m_flCur.ToString("0.00") + "%";
                m_ObjBefore.SetActive(false);
                m_objAfter.SetActive(true);
                m_btnTriple.gameObject.SetActive(true);
                // Credits the base amount once here. A later triple claim adds the other two
                // shares.
                __SaveTotleMoney();
                //获得红包闭屏计数归零
                if (data.closePageCount > 0)
                {
                    data.closePageCount = 0;
                }
                HB_DataManager.Instance.UpdateDailyTaskData(DailyTaskType.OpenRedEnvelope.ToInt());
                return;
            }
            // On the ad path, if no ad opens a toast is shown and the panel stays unopened. The
            // reveal happens only in onClose, and only when the reward was earned.
            OpenAdResultCallback onOpen = delegate (bool isSucces)
            {
                if (!isSucces)
                {
                    LyGames.showToast("暂无视频广告，请稍后再试");
                }
            };
            OnAdClosedCallback onClose = delegate (bool isReward)
            {
                if (isReward)
                {
                    m_txtCur.text = "+" + m_flCur.ToString("0.00") + "%";
                    m_ObjBefore.SetActive(false);
                    m_objAfter.SetActive(true);
                    __SaveTotleMoney();
                    //获得红包闭屏计数归零
                    if (data.closePageCount > 0)
                    {
                        data.closePageCount = 0;
                    }
                    HB_DataManager.Instance.UpdateDailyTaskData(DailyTaskType.OpenRedEnvelope.ToInt());
                    // Only the ad-backed paths in this panel call UpdateVedioData.
                    HB_DataManager.Instance.UpdateVedioData();
                }
            };
            LyAds.openAd(Const.Instance.AdList[(int)AD.RewardEnvelope], onOpen, onClose);
        }

        #endregion
        #region 三倍领取红包
        private void __Triple()
        {
            ToolsManager.Instance.PlayAudio(0);
            OpenAdResultCallback onOpen = delegate (bool isSucces)
            {
                if (!isSucces)
                {
                    LyGames.showToast("暂无视频广告，请稍后再试");
                }
            };
            OnAdClosedCallback onClose = delegate (bool isReward)
            {
                if (isReward)
                {
                    HB_DataManager.Instance.UpdateVedioData();
                    // The displayed value is three times the base amount, for example 1.50 becomes
                    // "+4.50%".
                    m_txtCur.text = "+" + (m_flCur * 3).ToString("0.00") + "%";
                    m_ObjBefore.SetActive(false);
                    m_objAfter.SetActive(true);
                    // Hiding the button stops a second triple claim on the same envelope.
                    if (m_btnTriple.gameObject.activeSelf)
                    {
                        m_btnTriple.gameObject.SetActive(false);
                    }
                    // Doubling m_flCur makes __SaveTotleMoney add 2x on top of the 1x already
                    // saved. For 1.50, that is 1.50 + 3.00 = 4.50 in total.
                    m_flCur = m_flCur * 2;
                    __SaveTotleMoney();
                    #region 更新任务
                    HB_DataManager.Instance.UpdateDailyTaskData(DailyTaskType.TripleRedEnvelope.ToInt());
                    #endregion
                }
            };
            LyAds.openAd(Const.Instance.AdList[(int)AD.RewardEnvelope], onOpen, onClose);

        }
        #endregion
        #region 领取红包
        /// <summary>
        /// Skips the unopened stage and credits the amount at once. isTriple here only shows the
        /// triple button and does not set m_isTriple.
        /// </summary>
        private void __GetMoney(float num, bool isTriple)
        {
            m_flCur = num;
            m_ObjBefore.SetActive(false);
            m_objAfter.SetActive(true);
            if (isTriple)
            {
                m_btnTriple.gameObject.SetActive(true);
            }
            m_txtCur.text = "+" + m_flCur.ToString("0.00") + "%";
            __SaveTotleMoney();
            //获得红包闭屏计数归零
            if (data.closePageCount > 0)
            {
                data.closePageCount = 0;
            }
            HB_DataManager.Instance.UpdateDailyTaskData(DailyTaskType.OpenRedEnvelope.ToInt());
            // Refreshes the money text right away because the amount is already saved.
            UIManager.Instance.UpdateMoneyTxt();
        }
        #endregion
        #region 关闭（打开前）
        private void __CloseBeforeOpen()
        {
            ToolsManager.Instance.PlayAudio(0);
            m_btnBeforeOpen.interactable = false;
            // Counts closes without opening. An interstitial plays on every second one (counts 2,
            // 4, …). Any reveal resets the count to 0.
            data.closePageCount += 1;
            if (data.closePageCount % 2 == 0)
            {
                lygame.LyAds.openAd(Const.Instance.AdList[(int)AD.Interstitial]);
            }
            UIManager.Instance.HidePanel<PanelRedEnvelope>();
            // The schedule check runs on both close paths.
            __CheckMoneySchedule();
        }
        #endregion
        #region 关闭（打开后）
        private void __Close()
        {
            ToolsManager.Instance.PlayAudio(0);
            UIManager.Instance.HidePanel<PanelRedEnvelope>();
            __CheckMoneySchedule();
            UIManager.Instance.AnimatorCol();
            UIManager.Instance.UpdateMoneyTxt();
            // Starts the OnExist image effect at the close button's world position.
            MonoSingleton<OnExist>.Instance.InitImg(m_btnClose.transform.position);
        }
        #endregion
        private void __SaveTotleMoney()
        {
            // Running total toward the next money step. It is cleared when __CheckMoneySchedule
            // advances the index.
            data.TotleRedMoney += m_flCur;
            HB_DataManager.Instance.SaveByJson();

        }

        #region 红包进度
        private void __CheckMoneySchedule()
        {
            // Advances at most one step per close, and any excess over 100 is dropped. For
            // example, total 104.5 at index 5 becomes index 6 with total 0. At index 11 nothing
            // advances and the total keeps growing.
            if (data.TotleRedMoney >= 100 && data.currentMoneyIndex < 11)
            {
                data.currentMoneyIndex++;
                data.TotleRedMoney = 0;
            }
            // Saves on every close, even when nothing changed.
            HB_DataManager.Instance.SaveByJson();
        }
        #endregion
        #endregion
        protected override void _RemoveAtAll()
        {

        }
    }
}
