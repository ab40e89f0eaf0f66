/*
 * Runs a Unity panel with five withdrawal tiers, further task-gated items, and an add-grid bar
 * that turns filled steps into cash. _OnInit takes the shared save object from HB_DataManager and
 * the level from PlayerPrefs. It then gathers each item's widgets into parallel lists by item
 * index and renders them through __UpdateTaskInfo, __TakeWithCheck and __UpdateGridInfo. _AddEvent
 * relies on those lists and on the buttons _OnInit finds. A withdraw click runs through
 * __TiXianTip, a WeChat login, a server login and a bonus request, all by callback, which share
 * the tier in _index and the amount in money.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using lygame;
using UnityEngine;
using UnityEngine.UI;
using WeChatNetwork;

namespace proSmallPusher
{
    public class PanelWithdraw : BasePanel
    {
        /// <summary>
        /// Content transform of the scroll view; its child count sets how many items are read and
        /// refreshed.
        /// </summary>
        private Transform m_Grids;

        /// <summary>
        /// These lists are parallel: entry i of each belongs to child "Item" + i of the content.
        /// </summary>
        private List<GameObject> m_imgMask;
        private List<GameObject> m_imgObtained;
        private Button m_btnClose;

        private List<Button> m_btnsWithdraw;
        private List<Text> m_txtCondition;
        private List<Text> m_txtMoney;
        private List<Image> m_sliderMoney;

        /// <summary>
        /// Tier index and amount of the latest withdraw click, set in __TiXianTip and read later by
        /// the login and bonus callbacks when they fire.
        /// </summary>
        private int _index;
        private double money;

        /// <summary>
        /// Filled from the WeChat login result; int.TryParse leaves it 0 when the open id is not an
        /// integer.
        /// </summary>
        private int m_intMyOpenId = 0;
        private int m_intMyUserId = 0;

        // 限制条件
        List<int> passLvTarget = new List<int>
        {
           10,20,35,50,70,90,110,130,150,170,190
        };
        /// <summary>
        /// Requirement counts for the first five tiers: loadDate1 for items 3 and 4, vedioCount1
        /// for item 1, vedioCount2 for item 2's check, vedioCount3 for items 3 and 4.
        /// </summary>
        private int loadDate1 = 2;
        private int vedioCount1 = 20;
        private int vedioCount2 = 20;
        private int vedioCount3 = 30;

        /// <summary>
        /// Current level; its start value is replaced in _OnInit by the "CurLevel" preference,
        /// which reads 0 if never set.
        /// </summary>
        private int m_gameCondition = 1;
        /// <summary>
        /// Shared save object; changes made here persist only when HB_DataManager.SaveByJson runs.
        /// </summary>
        private HB_JsonData data;

        public PanelWithdraw()
        {
            ABpath("Panel/PanelWithdraw");
        }
        
        /// <summary>
        /// The lists must be filled before the two task refreshes, and the grid widgets found
        /// before __UpdateGridInfo, or those calls would index empty lists or null fields.
        /// </summary>
        protected override void _OnInit()
        {
            data= Singleton<HB_DataManager>.Instance.data;
            m_gameCondition = PlayerPrefs.GetInt("CurLevel");
            m_imgMask = new List<GameObject>();
            m_imgObtained = new List<GameObject>();
            m_btnsWithdraw = new List<Button>();
            m_txtCondition = new List<Text>();
            m_txtMoney = new List<Text>();
            m_sliderMoney = new List<Image>();

            m_Grids = m_myGo.transform.Find("Bg/ScrollView/Viewport/Content");
            m_btnClose = m_myGo.transform.Find("Bg/btnClose").GetComponent<Button>();
            // Children must be named Item0, Item1 and so on without gaps, since each is found by
            // name from the loop index; a missing name makes Find return null and the chained call
            // throw.
            for (int i = 0; i < m_Grids.childCount; i++)
            {
                GameObject imgMask = m_myGo.transform.Find("Bg/ScrollView/Viewport/Content/Item" + i + "/mask")
                    .gameObject;
                m_imgMask.Add(imgMask);
                GameObject imgObtained = m_myGo.transform
                    .Find("Bg/ScrollView/Viewport/Content/Item" + i + "/btn/obtainedImg")
                    .gameObject;
                m_imgObtained.Add(imgObtained);
                Button btnWithdraw = m_myGo.transform.Find("Bg/ScrollView/Viewport/Content/Item" + i + "/btn/btnGet")
                    .GetComponent<Button>();
                m_btnsWithdraw.Add(btnWithdraw);
                Text txtCondition = m_myGo.transform.Find("Bg/ScrollView/Viewport/Content/Item" + i + "/taskTxt")
                    .GetComponent<Text>();
                // Condition text starts blank; the refreshes fill it, and some branches leave it
                // untouched.
                txtCondition.text = string.Empty;
                m_txtCondition.Add(txtCondition);
                Text txtMoney = m_myGo.transform.Find("Bg/ScrollView/Viewport/Content/Item" + i + "/Slider/text")
                    .GetComponent<Text>();
                m_txtMoney.Add(txtMoney);
                Image sliderMoney = m_myGo.transform.Find("Bg/ScrollView/Viewport/Content/Item" + i + "/Slider/Fill")
                    .GetComponent<Image>();
                m_sliderMoney.Add(sliderMoney);
            }

            __UpdateTaskInfo();
            __TakeWithCheck();

            m_btnWithdrawByMoney = m_myTran.Find("Bg/bg/btnWithdraw").GetComponent<Button>();
            m_btnAddGrid = m_myTran.Find("Bg/bg/btnAdd").GetComponent<Button>();
            m_txtCash = m_myTran.Find("Bg/bg/imgbg/Text").GetComponent<Text>();
            m_txtCurrentCash = m_myTran.Find("Bg/bg/hbImg/Text").GetComponent<Text>();
            m_imgGrid = m_myTran.Find("Bg/bg/img/sld").GetComponent<Image>();

            __UpdateGridInfo();
        }
        /// <summary>
        /// Only buttons 0 to 4 get handlers, so the content needs at least five items; items past
        /// index 4 have no withdraw handler here.
        /// </summary>
        protected override void _AddEvent()
        {
            base._AddEvent();
            m_btnClose.onClick.AddListener(__BtnClose);
            // Each lambda captures a constant tier index, so every button reports its own tier.
            m_btnsWithdraw[0].onClick.AddListener((() => { __TiXianTip(0); }));
            m_btnsWithdraw[1].onClick.AddListener((() => { __TiXianTip(1); }));
            m_btnsWithdraw[2].onClick.AddListener((() => { __TiXianTip(2); }));
            m_btnsWithdraw[3].onClick.AddListener((() => { __TiXianTip(3); }));
            m_btnsWithdraw[4].onClick.AddListener((() => { __TiXianTip(4); }));
            m_btnAddGrid.onClick.AddListener(__AddGrid);
            m_btnWithdrawByMoney.onClick.AddListener(__WithdrawTip);
        }
       

        private void __BtnClose()
        {
            ToolsManager.Instance.PlayAudio(0, false);
            UIManager.Instance.HidePanel<PanelWithdraw>();
        }

        /// <summary>
        /// Simulates progress in memory: adds 20 to 39 to the bar (the int Random.Range excludes
        /// its max), raises the level by one without writing PlayerPrefs, bumps counters by level
        /// threshold, reports task progress and re-renders.
        /// </summary>
        private void BtnTest()
        {
            data.TotleRedMoney += UnityEngine.Random.Range(20,40);
            // A full bar moves to the next item and restarts at 0, dropping any excess; e.g. 85 +
            // 30 becomes 0, not 15.
            if (data.TotleRedMoney >= 100)
            {
                data.currentMoneyIndex++;
                data.TotleRedMoney = 0;
            }
            m_gameCondition++;
            // Thresholds stack: at level 50 the counters for items 1, 2 and 3 all rise in one
            // call.
            if(m_gameCondition>= passLvTarget[1])
            {
                data.vedioCountBySecond3++;
            }
            if(m_gameCondition>=passLvTarget[2])
            {
                data.loadDateByThird3++;
                if(data.loadDateByThird3>0)
                {
                    data.vedioCountByThird3++;
                }
            }
            if(m_gameCondition >= passLvTarget[3])
            {
                data.loadDateByFirst5++;
                if (data.loadDateByFirst5>=2)
                {
                    data.vedioCountByFirst5++;
                }
            }
            if(m_gameCondition>=passLvTarget[4])
            {
                data.loadDateBySecond5++;
                if (data.loadDateBySecond5>=2)
                {
                    data.vedioCountBySecond5++;
                }
            }

            if(m_gameCondition>=passLvTarget[5])
            {
                data.vedioCountAfter50++;
            }
            UpdateWithdrawTaskDate(WithdrawTaskDateType.loginDays,m_gameCondition);
            UpdateWithdrawTaskDate(WithdrawTaskDateType.PushBoxIntoHole, m_gameCondition);
            UpdateWithdrawTaskDate(WithdrawTaskDateType.OnlineRedEnvelope, m_gameCondition);
            UpdateWithdrawTaskDate(WithdrawTaskDateType.boxLottery, m_gameCondition);
            __UpdateTaskInfo();
            __TakeWithCheck();
        }

        /// <summary>
        /// Draws each item's progress bar from currentMoneyIndex and TotleRedMoney, and for items
        /// past index 4 writes a condition text chosen by that item's task type.
        /// </summary>
        private void __TakeWithCheck()
        {
            for (int i = 0; i < m_Grids.childCount; i++)
            {
                // Items before the current one are full and unmasked; the current one is unmasked
                // and partly filled.
                if (i < data.currentMoneyIndex)
                {
                    m_sliderMoney[i].fillAmount = 1;
                    m_imgMask[i].SetActive(false);
                    m_txtMoney[i].text = "100%";
                }
                else if (i == data.currentMoneyIndex)
                {
                    m_imgMask[i].SetActive(false);
                    // TotleRedMoney is a percentage; e.g. 37.5 gives fillAmount 0.375 and text
                    // "37.50%".
                    m_sliderMoney[i].fillAmount = (float)data.TotleRedMoney*0.01f;
                    m_txtMoney[i].text = data.TotleRedMoney.ToString("0.00") + "%";
                }
                else
                {
                    // Later items show an empty bar; their mask is left as it was, not
                    // reactivated.
                    m_sliderMoney[i].fillAmount = 0;
                    m_txtMoney[i].text = "0%";
                }
                // Items from index 5 on map to task slots by i - 5, so item 6 reads
                // withdrawTaskIndex[1], withdrawTaskSchedule[1] and the matching target list entry
                // [1].
                if (i > 4)
                {
                    switch (data.withdrawTaskIndex[i-5])
                    {
                        case (int)WithdrawTaskDateType.playerLv:
                            // The level task takes its target from passLvTarget by item index,
                            // e.g. item 7 needs 130.
                            m_txtCondition[i].text = "达到" + passLvTarget[i] + "关(" + m_gameCondition + "/" + passLvTarget[i] + ")";
                            break;
                        case (int)WithdrawTaskDateType.loginDays:
                            m_txtCondition[i].text = "再登陆" + Singleton<HB_DataManager>.Instance.loadTarget[i-5] + "天(" + data.withdrawTaskSchedule[i-5] + "/"+ Singleton<HB_DataManager>.Instance.loadTarget[i-5] + ")";
                            break;
                        case (int)WithdrawTaskDateType.vedioCount:
                            // The video task shows the shared vedioCountAfter50 counter as
                            // progress, not the per-slot schedule.
                            m_txtCondition[i].text ="累计观看" +  Singleton<HB_DataManager>.Instance.vedioTarget[i-5] + "次视频(" + data.vedioCountAfter50 + "/" +
                                                     Singleton<HB_DataManager>.Instance.vedioTarget[i-5] + ")";
                            break;
                        case (int)WithdrawTaskDateType.PushBoxIntoHole:
                            m_txtCondition[i].text = "累计将箱子推进洞" + Singleton<HB_DataManager>.Instance.pushBoxTarget[i-5] + "个(" + data.withdrawTaskSchedule[i-5] + "/"+ Singleton<HB_DataManager>.Instance.pushBoxTarget[i-5] + ")";
                            break;
                        case (int)WithdrawTaskDateType.OnlineRedEnvelope:
                            m_txtCondition[i].text = "累计领取" + Singleton<HB_DataManager>.Instance.onlineRedEnvelopeTarget[i-5] + "次在线红包(" + data.withdrawTaskSchedule[i-5] + "/"+ Singleton<HB_DataManager>.Instance.onlineRedEnvelopeTarget[i-5] + ")";
                            break;
                        case (int)WithdrawTaskDateType.boxLottery:
                            m_txtCondition[i].text = "使用现金宝箱抽奖" + Singleton<HB_DataManager>.Instance.boxTarget[i-5] + "次(" + data.withdrawTaskSchedule[i-5] + "/"+ Singleton<HB_DataManager>.Instance.boxTarget[i-5] + ")";
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// For each of the first five tiers, all checks must pass: bar k full (currentMoneyIndex
        /// &gt; k), level reached, plus that tier's video and login counts. A passing tier shows
        /// the withdraw button until its flag is set, then the obtained image; a failing tier shows
        /// only its first unmet requirement. This method only ever turns the button or image on;
        /// __UpdateWithdrawInfo hides the button.
        /// </summary>
        private void __UpdateTaskInfo()
        {
            // 条件满足
            if (data.currentMoneyIndex > 0 && m_gameCondition >= passLvTarget[0])
            {
                m_txtCondition[0].text = "已解锁";
                if (data.isFirst3Withdraw == false)
                {
                    m_btnsWithdraw[0].gameObject.SetActive(true);
                }
                else
                {
                    m_imgObtained[0].SetActive(true);
                }
            }
            else
            {
                m_txtCondition[0].text = "达到" + passLvTarget[0] + "关(" + m_gameCondition + "/" + passLvTarget[0] + ")";
            }

            // 条件满足
            if (data.currentMoneyIndex > 1 && m_gameCondition >= passLvTarget[1] && data.vedioCountBySecond3 >= vedioCount1)
            {
                m_txtCondition[1].text = "已解锁";
                if (data.isSecond3Withdraw == false)
                {
                    m_btnsWithdraw[1].gameObject.SetActive(true);
                }
                else
                {
                    m_imgObtained[1].SetActive(true);
                }
            }
            else
            {
                // If level and videos are met but bar 1 is not yet full, neither branch matches
                // and the text keeps its previous value.
                if (m_gameCondition < passLvTarget[1])
                {
                    m_txtCondition[1].text = "达到" + passLvTarget[1] + "关(" + m_gameCondition + "/" + passLvTarget[1] +
                                             ")";
                }
                else if (data.vedioCountBySecond3 < vedioCount1)
                {
                    m_txtCondition[1].text =
                        "累计观看" + vedioCount1 + "次视频(" + data.vedioCountBySecond3 + "/" + vedioCount1 + ")";
                }
            }

            // 条件满足
            if (data.currentMoneyIndex > 2 && m_gameCondition >= passLvTarget[2] && data.vedioCountByThird3 >= vedioCount2
                && data.loadDateByThird3 >= 1)
            {
                m_txtCondition[2].text = "已解锁";

                if (data.isThird3Withdraw == false)
                {
                    m_btnsWithdraw[2].gameObject.SetActive(true);
                }
                else
                {
                    m_imgObtained[2].SetActive(true);
                }
            }
            else
            {
                // Requirements are shown in order: level, then next-day login, then videos.
                if (m_gameCondition < passLvTarget[2])
                {
                    m_txtCondition[2].text = "达到" + passLvTarget[2] + "关(" + m_gameCondition + "/" + passLvTarget[2] +
                                             ")";
                }
                else if (data.loadDateByThird3 < 1)
                {
                    m_txtCondition[2].text = "次日登陆";
                }
                else
                {
                    // The text here is built from vedioCount1 while the check uses vedioCount2;
                    // both are 20, so the shown target matches the check.
                    if (data.vedioCountByThird3 < vedioCount2)
                    {
                        m_txtCondition[2].text =
                            "累计观看" + vedioCount1 + "次视频(" + data.vedioCountByThird3 + "/" + vedioCount1 + ")";
                    }
                }
            }

            // 条件满足
            if (data.currentMoneyIndex > 3 && m_gameCondition >= passLvTarget[3] && data.vedioCountByFirst5 >= vedioCount3
                && data.loadDateByFirst5 >= loadDate1)
            {
                m_txtCondition[3].text = "已解锁";

                if (data.isFirst5Withdraw == false)
                {
                    m_btnsWithdraw[3].gameObject.SetActive(true);
                }
                else
                {
                    m_imgObtained[3].SetActive(true);
                }
            }
            else
            {
                if (m_gameCondition < passLvTarget[3])
                {
                    m_txtCondition[3].text = "达到" + passLvTarget[3] + "关(" + m_gameCondition + "/" + passLvTarget[3] +
                                             ")";
                }
                else if (data.loadDateByFirst5 < 2)
                {
                    // The literal 2 here matches loadDate1, which the unlock check above uses.
                    m_txtCondition[3].text = "再登录2日(" + data.loadDateByFirst5 + "/2)";
                }
                else
                {
                    if (data.vedioCountByFirst5 < vedioCount3)
                    {
                        m_txtCondition[3].text =
                            "累计观看" + vedioCount3 + "次视频(" + data.vedioCountByFirst5 + "/" + vedioCount3 + ")";
                    }
                }
            }

            // 条件满足
            if (data.currentMoneyIndex > 4 && m_gameCondition >= passLvTarget[4] && data.vedioCountBySecond5 >= vedioCount3
                && data.loadDateBySecond5 >= loadDate1)
            {
                m_txtCondition[4].text = "已解锁";

                if (data.isSecond5Withdraw == false)
                {
                    m_btnsWithdraw[4].gameObject.SetActive(true);
                }
                else
                {
                    m_imgObtained[4].SetActive(true);
                }
            }
            else
            {
                if (m_gameCondition < passLvTarget[4])
                {
                    m_txtCondition[4].text = "达到" + passLvTarget[4] + "关(" + m_gameCondition + "/" + passLvTarget[4] +
                                             ")";
                }
                else if (data.loadDateBySecond5 < 2)
                {
                    m_txtCondition[4].text = "再登录2日(" + data.loadDateBySecond5 + "/2)";
                }
                else
                {
                    if (data.vedioCountBySecond5 < vedioCount3)
                    {
                        m_txtCondition[4].text =
                            "累计观看" + vedioCount3 + "次视频(" + data.vedioCountBySecond5 + "/" + vedioCount3 + ")";
                    }
                }
            }
        }

        //提现
        private void __TiXianTip(int index)
        {
            // Fixes the amount (0.3 for tiers 0 to 2, 0.5 for tiers 3 and 4) and the tier before
            // any callback runs, since the callbacks read these fields.
            Debug.Log(index);
            money = index < 3 ? 0.3 : 0.5;
            _index = index;
            //防止连续点击重复弹出提示
            m_btnsWithdraw[_index].interactable = false;
            // Despite its name, isSatisfy holds the tier's already-withdrawn flag; only a false
            // value starts the login chain.
            bool isSatisfy = false;
            switch (index)
            {
                case 0:
                    isSatisfy = data.isFirst3Withdraw;
                    break;
                case 1:
                    isSatisfy = data.isSecond3Withdraw;
                    break;
                case 2:
                    isSatisfy = data.isThird3Withdraw;
                    break;
                case 3:
                    isSatisfy = data.isFirst5Withdraw;
                    break;
                case 4:
                    isSatisfy = data.isSecond5Withdraw;
                    break;
            }

            if (isSatisfy ==false)
            {
                __LoginWeChat();
            }
            else
            {
                // Every early exit in this chain turns the button back on, since it was disabled
                // above.
                m_btnsWithdraw[_index].interactable = true;
                LyGames.showToast("不满足条件，要完成条件才能提现");
            }
        }
        // 微信登录
        private void __LoginWeChat()
        {
            Debug.Log("开始跳转");

            if (LyAccount.isSupportLogin("wx"))
            {
                // The success callback continues the chain with the parsed open id; a parse
                // failure passes 0.
                OnLoginSuccessListener loginSuccessListener = (LoginInfo data) =>
                {
                    int.TryParse(data.openId, out m_intMyOpenId);
                    __UsedOpenId2Server(m_intMyOpenId);
                };
                OnLoginFailListener loginFailListener = (string data) =>
                {
                    m_btnsWithdraw[_index].interactable = true;
                    LyGames.showToast("登录微信失败");
                };
                LyAccount.login("wx", loginSuccessListener, loginFailListener);
            }
            else
            {
                m_btnsWithdraw[_index].interactable = true;
                LyGames.showToast("本机不支持登录微信");
            }
        }
        // 成功后登录服务器
        private void __UsedOpenId2Server(int openId)
        {
            // The server login is checked for a total_amount of 190 or more before its code; such
            // a result ends the chain with a toast even when code is 0.
            WeChatSingleton.Instance.WeChatLogin(openId.ToString(), info =>
            {
                if (info != null)
                {
                    if (info.data.total_amount >= 190)
                    {
                        LyGames.showToast("提现超过总额");
                        m_btnsWithdraw[_index].interactable = true;
                        return;
                    }
                    if (info.code == 0)
                    {
                        __ServerTakeBonus(openId);
                    }
                    else
                    {
                        m_btnsWithdraw[_index].interactable = true;
                    }
                }
                else
                {
                    //防止连续点击回调过程中再次激活按钮导致再次弹出提示
                    m_btnsWithdraw[_index].interactable = true;
                    LyGames.showToast("登录返回无数据");
                }
            });
        }
        // 领取提现
        private void __ServerTakeBonus(int userId)
        {
            // The amount goes to the server in hundredths, e.g. 0.5 becomes 50; the int cast
            // truncates any fraction.
            int moneyVaule = (int) (money * 100);
            WeChatSingleton.Instance.WeChatTakeBonus(userId, moneyVaule, true, info =>
            {
                if (info != null && info.code == 0)
                {
                    LyGames.showToast("提现成功");
                    // Subtracts the paid amount from the bar percentage, then marks the tier;
                    // saving after __UpdateWithdrawInfo stores the flags it sets too.
                    data.TotleRedMoney -= money;
                    __UpdateWithdrawInfo();
                    Singleton<HB_DataManager>.Instance.SaveByJson();
                }
                else
                {
                    LyGames.showToast("提现失败");
                    m_btnsWithdraw[_index].interactable = true;
                }
            });
        }
        
        // 提现
        private void __UpdateWithdrawInfo()
        {
            // Marks the tier in _index as withdrawn so __TiXianTip and __UpdateTaskInfo treat it
            // as done, counts the withdrawal, swaps the button for the obtained image and reports
            // the daily task.
            switch (_index)
            {
                case 0:
                    data.isFirst3Withdraw = true ;
                    break;
                case 1:
                    data.isSecond3Withdraw = true ;
                    break;
                case 2:
                    data.isThird3Withdraw = true ;
                    break;
                case 3:
                    data.isFirst5Withdraw = true ;
                    break;
                case 4:
                    data.isSecond5Withdraw = true ;
                    break;
            }
            data.withdrawCount++;
            m_imgObtained[_index].gameObject.SetActive(true);
            // The button stays non-interactable from the click but is now hidden, so it cannot
            // fire again.
            m_btnsWithdraw[_index].gameObject.SetActive(false);
            Singleton<HB_DataManager>.Instance.UpdateDailyTaskData(DailyTaskType.Withdraw.ToInt());
            __UpdateTaskInfo();
            __TakeWithCheck();
        }

        /// <summary>
        /// Cash granted per full grid, by cashIndex: the first four fills give 5 each, then 3, 3,
        /// 2, 1, 1.
        /// </summary>
        private List<int> currentCash = new List<int> {5, 5, 5, 5, 3, 3, 2, 1, 1};
        private Button m_btnWithdrawByMoney, m_btnAddGrid;
        private Text m_txtCash, m_txtCurrentCash;
        private Image m_imgGrid;

        /// <summary>
        /// Shows the cash collected so far, the cash the current grid will give, and gridSchedule
        /// out of ten steps (e.g. 4 gives fillAmount 0.4).
        /// </summary>
        private void __UpdateGridInfo()
        {
            m_txtCash.text = "¥" + data.cashCountByAddGrid.ToString("0.00");
            m_txtCurrentCash.text = currentCash[data.cashIndex] + "元";
            m_imgGrid.fillAmount = data.gridSchedule * 0.1f;
            // Hiding the button at the last entry with nine steps filled stops this panel from
            // pushing cashIndex past the last index of currentCash.
            if (data.cashIndex == currentCash.Count - 1 && data.gridSchedule == 9)
            {
                m_btnAddGrid.gameObject.SetActive(false);
            }

            // The button's first child is hidden while free adds remain and shown once they run
            // out.
            if (data.freeCountByAddGrid > 0)
            {
                m_btnAddGrid.transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                if (m_btnAddGrid.transform.GetChild(0).gameObject.activeSelf == false)
                {
                    m_btnAddGrid.transform.GetChild(0).gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Adds one grid step, free if free adds remain, otherwise after a rewarded video while
        /// AddGridChance lasts. Ten steps roll over: e.g. step 9 at cashIndex 0 becomes step 0,
        /// adds 5 to cashCountByAddGrid and moves to cashIndex 1.
        /// </summary>
        private void __AddGrid()
        {
            if (data.freeCountByAddGrid > 0)
            {
                data.freeCountByAddGrid--;
                data.gridSchedule++;
                if (data.gridSchedule >= 10)
                {
                    data.gridSchedule = 0;
                    data.cashCountByAddGrid += currentCash[data.cashIndex];
                    data.cashIndex++;
                }

                Singleton<HB_DataManager>.Instance.SaveByJson();
                __UpdateGridInfo();
            }
            else
            {
                if (data.AddGridChance>0)
                {
                    // The button is disabled only once an ad has really opened, so a failed open
                    // leaves it usable.
                    OpenAdResultCallback onAdOpenResult = (isSucces) =>
                    {
                        if (!isSucces)
                        {
                            lygame.LyGames.showToast("暂无视频广告，请稍后再试");

                        }
                        else
                        {
                            m_btnAddGrid.interactable = false;
                        }
                    };
                    OnAdClosedCallback onAdClos = (isReward) =>
                    {
                        // Re-enabled whenever the ad closes; progress, the spent chance and the
                        // task and video updates apply only when isReward is true.
                        m_btnAddGrid.interactable = true;
                        if (isReward)
                        {
                            data.gridSchedule++;
                            data.AddGridChance--;
                            if (data.gridSchedule >= 10)
                            {
                                data.gridSchedule = 0;
                                data.cashCountByAddGrid += currentCash[data.cashIndex];
                                data.cashIndex++;
                            }

                            Singleton<HB_DataManager>.Instance.SaveByJson();
                            __UpdateGridInfo();
                            Singleton<HB_DataManager>.Instance.UpdateDailyTaskData(DailyTaskType.AddGrid.ToInt());
                            Singleton<HB_DataManager>.Instance.UpdateVedioData();
                        }
                    };
                    // The ad is picked from the AdList entry for the reward video type.
                    LyAds.openAd(Singleton<Const>.Instance.AdList[(int)AD.RewardVideo], onAdOpenResult, onAdClos);
                }
                else
                {
                    lygame.LyGames.showToast("今日加格子次数已用完");
                }
              
            }
        }
        /// <summary>
        /// Shows a low-balance toast on every click without reading any balance.
        /// </summary>
        private void __WithdrawTip()
        {
            lygame.LyGames.showToast("现金余额不足!");
        }

        /// <summary>
        /// Left empty, so the listeners added in _AddEvent are not removed here.
        /// </summary>
        protected override void _RemoveAtAll()
        {
            
        }
        /// <summary>
        /// Passes the task type and level to HB_DataManager, which keeps the withdrawal task
        /// progress.
        /// </summary>
        public void UpdateWithdrawTaskDate(WithdrawTaskDateType type,int lv)
        {
            Singleton<HB_DataManager>.Instance.UpdateWithdrawTaskDate(type, lv);
        }
    }
}
