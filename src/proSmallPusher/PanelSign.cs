/*
 * Seven-day sign-in panel where each sign needs a rewarded ad. data.NeedSignIndex is the 1-based
 * next day to sign, and days below it are drawn as claimed. Signing is allowed when JudgeTime
 * returns false for data.signDate. A completed sign advances and saves the index, records the sign
 * time, and opens PanelRedEnvelope with an amount while data.currentMoneyIndex is below 11. It
 * then disables the sign button.
 */
using lygame;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher
{
    public class PanelSign : BasePanel
    {
        //标志
        private List<GameObject> m_listObj;
        private Button signBtn;
        private Button m_btnClose;
        /// <summary>
        /// 1-based index of the day to sign next. A value of 8 means all seven days are done.
        /// </summary>
        private int m_intNeedSign;

        private HB_JsonData data;
        /// <summary>
        /// 构造函数
        /// </summary>
        public PanelSign()
        {
            ABpath("Panel/PanelSign");
        }
        protected override void _OnInit()
        {
            #region 更新签到信息
            data = HB_DataManager.Instance.data;
            m_listObj = new List<GameObject>();
            if (__CanSign())
            {
                // The wrap from 8 back to 1 happens only when signing is allowed again. So after
                // day 7 all markers stay shown until then.
                if (data.NeedSignIndex >= 8)
                {
                    data.NeedSignIndex = 1;
                    HB_DataManager.Instance.SaveByJson();
                }
            }
            m_intNeedSign = data.NeedSignIndex;
            Debug.Log("需要签的:" + m_intNeedSign);
            #endregion

            #region 获得控件
            m_btnClose = m_myTran.Find("bg/closeBtn").GetComponent<Button>();
            signBtn = m_myGo.transform.Find("bg/signBtn").GetComponent<Button>();
            // Day i is marked claimed when i is below the index. For example, index 3 marks days 1
            // and 2.
            for (int i = 1; i <= 7; i++)
            {
                GameObject tmpObj = m_myTran.Find("bg/line/redEnvelope" + i + "/getImg").gameObject;
                if (i < m_intNeedSign)
                {
                    tmpObj.SetActive(true);
                }
                else
                {
                    tmpObj.SetActive(false);
                }
                m_listObj.Add(tmpObj);
            }
            #endregion
            #region 广告按钮按钮
            // The button is enabled only while signing is allowed. After a completed sign the
            // callback disables it as well.
            signBtn.interactable = __CanSign();
            #endregion
        }
        protected override void _AddEvent()
        {
            base._AddEvent();
            signBtn.onClick.AddListener(__Sign);
            m_btnClose.onClick.AddListener(__OnClose);
        }

        #region 点击事件函数
        #region 签到事件函数
        private void __Sign()
        {

            ToolsManager.Instance.PlayAudio(0);
            if (__CanSign() == true)
            {
                // If today's marker is already shown, the click does nothing and no ad is opened.
                if (m_listObj[m_intNeedSign - 1].activeSelf == true)
                {
                    return;
                }
                else
                {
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
                            // Marks the day, advances the index and persists it before recording
                            // the sign time.
                            m_listObj[m_intNeedSign - 1].SetActive(true);
                            m_intNeedSign += 1;
                            data.NeedSignIndex = m_intNeedSign;
                            //保存
                            HB_DataManager.Instance.SaveByJson();
                            //保存签到时间
                            __SaveSignTime();

                            #region 红包打开UI
                            // At money index 11 or above, no envelope is shown, but the sign still
                            // counts.
                            if (data.currentMoneyIndex < 11)
                            {
                                UIManager.Instance.ShowPanel<PanelRedEnvelope>(panelLevel.Normal);
                                float fTmpMoney = HB_DataManager.Instance.GetRedEnvelopeAmount();
                                // Passing false means the envelope opens without the triple
                                // button.
                                UIManager.Instance.GetMoney(fTmpMoney, false);
                            }
                            #endregion
                            signBtn.interactable = false;

                            HB_DataManager.Instance.UpdateVedioData();
                            HB_DataManager.Instance.UpdateDailyTaskData(DailyTaskType.Sign.ToInt());
                        }
                    };
                    LyAds.openAd(Const.Instance.AdList[(int)AD.RewardEnvelope], onOpen, onClose);

                }
            }
        }
        #endregion
        #region 退出按钮事件函数
        private void __OnClose()
        {
            ToolsManager.Instance.PlayAudio(0);
            UIManager.Instance.HidePanel<PanelSign>();
            // Refreshes the main buttons after the panel hides.
            UIManager.Instance.UpdateBtnsInfo();
        }
        #endregion
        #endregion
        #region 工具函数
        private bool __CanSign()
        {
            // Returns true exactly when JudgeTime reports false for the stored sign date.
            if (HB_DataManager.Instance.JudgeTime(data.signDate) == false)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private void __SaveSignTime()
        {
            // Records the time through UpdateTime(2) and then saves.
            HB_DataManager.Instance.UpdateTime(2);
            HB_DataManager.Instance.SaveByJson();
        }

        #endregion
        protected override void _RemoveAtAll()
        {
        }
    }
}
