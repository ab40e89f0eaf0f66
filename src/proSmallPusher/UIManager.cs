/*
 * Singleton that creates, shows, hides and finds UI panels, and passes game events on to whichever
 * panels are open. Open panels live in a static dictionary keyed by the panel type's full name, so
 * there is at most one panel per type, and lookups return null when that type is not open. Each
 * small pass-through method looks up one panel type and does nothing when it is absent. Showing or
 * hiding any panel also calls DeepCount on the PanelRedBox if it is open. The class also spawns a
 * burst of pooled "hbImg" images on a timer chain and fills rows of digit images from textures.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PathologicalGames;

namespace proSmallPusher
{
    public class UIManager
    {
        /// <summary>
        /// Read by __CreatePanel for the canvas and handed to each new panel in __ShowPanel, so
        /// SetComponent must run before any panel is shown.
        /// </summary>
        public MainMono Com;
        /// <summary>
        /// initCount and pos are shared by the __InitImg timer chain, so calling InitHBImg again
        /// while a chain is running resets both for that chain.
        /// </summary>
        private int initCount;
        Transform pos;
        #region Instance
        private static UIManager instance;
        private UIManager()
        {
        }
        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UIManager();
                }
                return UIManager.instance;
            }
        }
        #endregion

        #region 初始化
        public void Init()
        {
        }
        public void RemoveAtAll()
        {

        }
        #endregion
        /// <summary>
        /// Static, so the registry belongs to the type rather than to the instance. The keys are
        /// Type.ToString() values, which are namespace-qualified type names.
        /// </summary>
        private static Dictionary<string, BasePanel> m_dicPanelList = new Dictionary<string, BasePanel>();

        #region 外部调用接口
        public void SetComponent(MainMono com)
        {
            this.Com = com;
        }
        public T ShowPanel<T>(panelLevel level = panelLevel.Normal) where T : BasePanel, new()
        {
            __ShowPanelHandle<T>();
            return __ShowPanel<T>(level);
        }
        public void HidePanel<T>() where T : BasePanel, new()
        {
            __HidePanel<T>();
        }
        public T GetPanel<T>() where T : BasePanel, new()
        {   
            return __GetPanel<T>();
        }
        public GameObject CreatePanel(string str, panelLevel level = panelLevel.Normal)
        {
            return __CreatePanel(str,level);
        }

        public void ShowPictrueNum(Transform trans, int num)
        {
            __ShowPictrueNum(trans, num);
        }
        public void ShowHand(Transform tran)
        {
            __ShowHand(tran);
        }
        public void HideHand()
        {
            __HideHandle();
        }

        public void SetRedEnvelopeCur(float Money, bool isTriple = false)
        {
            __SetRedEnvelopeCur(Money,isTriple);
        }
        public void GetMoney(float money, bool isTriple= false)
        {
            __GetMoney(money, isTriple);
        }
        public void AnimatorCol()
        {
            __AnimatorCol();
        }

        public void UpdateBtnsInfo()
        {
            __UpdateBtnsInfo();
        }
        public void UpdateMoneyTxt()
        {
            __UpdateMoneyTxt();
        }
        public void CheckTaskSchedule()
        {
            __CheckTaskSchedule();
        }

        public void UpdateGameLevel()
        {
            __UpdateGameLevel();
        }
        public void CheckOnlineRedEnvelope()
        {
            __CheckOnlineRedEnvelope();
        }
    

        public void InitHBImg(Transform startPos)
        {
            __InitHBImg(startPos);
        }

        #endregion


        #region 内部实现
        private GameObject __CreatePanel(string str, panelLevel level = panelLevel.Normal)
        {
            var go = Resources.Load(str);
            GameObject pObj = null;
            if (go != null)
            {             
                // The panel is instantiated under the canvas and then moved under its Normal or
                // Tips child; any other level leaves it on the canvas root.
                pObj = GameObject.Instantiate(go, Vector3.zero, new Quaternion(), Com.m_tranCanvas) as GameObject;
                switch (level)
                {
                    case panelLevel.Normal:
                        pObj.transform.SetParent(Com.m_tranCanvas.Find("Normal"));
                        break;
                    case panelLevel.Tips:
                        pObj.transform.SetParent(Com.m_tranCanvas.Find("Tips"));
                        break;

                }
                // SetParent keeps the world position by default, so the anchored position is
                // zeroed after reparenting to centre the panel on its anchors.
                pObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            }
            else
            {
                // On a missing path a message is logged and null is returned.
                Debug.Log("UIManager __Createpanel :" + str + " is not find");
            }
            return pObj;
        }
        private T __ShowPanel<T>(panelLevel level = panelLevel.Normal) where T : BasePanel, new()
        {
            Type type = typeof(T);
            if (m_dicPanelList.ContainsKey(type.ToString()))
            {
                var obj = m_dicPanelList[type.ToString()];
                // An existing panel is reactivated and given OnShow only when it is inactive, and
                // an already visible panel is returned untouched. A null entry skips this block
                // and comes back as null.
                if (obj != null && obj.m_myGo != null && !obj.m_myGo.activeSelf)
                {
                    obj.m_myGo.SetActive(true);
                    obj.OnShow();
                }
                __DeepCount();
                return obj as T;
            }
            // A new panel receives Com before Create builds it at the requested level. The level
            // argument is ignored when the panel already exists.
            T panel = new T();
            panel.SetCom(Com);
            panel.Create(level);
            m_dicPanelList.Add(type.ToString(), panel);
            __DeepCount();
            return panel;
        }
        private void __HidePanel<T>() where T : BasePanel, new()
        {
            string panelName = typeof(T).ToString();
            if (m_dicPanelList.ContainsKey(panelName))
            {
                // DestroyMyself and RemoveAtAll run before the entry is removed, and
                // Resources.UnloadUnusedAssets follows so that assets used only by that panel can
                // be freed.
                m_dicPanelList[panelName].DestroyMyself();
                m_dicPanelList[panelName].RemoveAtAll();
                m_dicPanelList.Remove(panelName);
                
                Resources.UnloadUnusedAssets();
                // Here the PanelRedBox DeepCount call is delayed by 0.1 seconds instead of running
                // at once as it does in __ShowPanel.
                ToolsManager.Instance.DelayCall(0.1f, __DeepCount);
            }

        }
        /// <summary>
        /// Returns null when no panel of type T is registered.
        /// </summary>
        public T __GetPanel<T>(T t = null) where T : BasePanel, new()
        {
            System.Type type = typeof(T);
            if (m_dicPanelList.ContainsKey(type.ToString()))
            {
                return m_dicPanelList[type.ToString()] as T;
            }
            return default(T);
        }
        private void __ShowPanelHandle<T>() where T : BasePanel, new()
        {
            string panelName = typeof(T).ToString();
            switch (panelName)
            {
                case "proEscapeMasters.PanelRaffle":
                    break;
                case "proEscapeMasters.PanelTreasureChest":
                    break;
            }
        }

        #region 协助
        private void __AnimatorCol()
        {
            var panel = GetPanel<PanelRedBox>();
            if (panel != null)
            {
                panel.AnimatorCol();
            }
        }

        private void __UpdateBtnsInfo()
        {
            // The main panel and the game panel are each updated only if present, since either one
            // may be closed.
            var panel = UIManager.Instance.GetPanel<PanelMain>();
            if (panel != null)
            {
                panel.UpdateBtnsInfo();
            }
            var panel1 = UIManager.Instance.GetPanel<PanelGame>();
            if (panel1 != null)
            {
                panel1.UpdateBtnsInfo();
            }
        }

        private void __SetRedEnvelopeCur(float money, bool isTriple)
        {
            var panel = GetPanel<PanelRedEnvelope>();
            if (panel != null)
            {
                panel.SetCurGet(money, isTriple);
            }
        }
        private void __GetMoney(float money, bool isTriple)
        {
            var panel = GetPanel<PanelRedEnvelope>();
            if (panel != null)
            {
                panel.GetMoney(money,isTriple);
            }
        }

        private void __ShowHand(Transform tran)
        {
            var panel = GetPanel<PanelGame>();
            if (panel != null)
            {
                panel.ShowHand(tran);
            }
        }

        private void __HideHandle()
        {
            var panel = GetPanel<PanelGame>();
            if (panel != null)
            {
                panel.HideHand();
            }
        }
        private void __UpdateMoneyTxt()
        {
            var panel = GetPanel<PanelGame>();
            if (panel != null)
            {
                panel.UpdateMoneyTxt();
            }
        }
        private void __UpdateGameLevel()
        {
            var panel = GetPanel<PanelGame>();
            if (panel != null)
            {
                panel.UpdateGameLevel();
            }
        }
        private void __CheckOnlineRedEnvelope()
        {
            var panel = GetPanel<PanelGame>();
            if (panel != null)
            {
                panel.CheckOnlineRedEnvelope();
            }
        }
        private void __CheckTaskSchedule()
        {
            var panel = GetPanel<PanelMain>();
            if (panel != null)
            {
                panel.UpdateTaskInfo();
            }
            var panel1 = GetPanel<PanelGame>();
            if (panel1 != null)
            {
                panel1.CheckTaskSchedule();
            }
        }
        private void __DeepCount()
        {
            var panel = GetPanel<PanelRedBox>();
            if (panel != null)
            {
                panel.DeepCount();
            }
        }
        //初始化红包位置
        private void __InitHBImg(Transform startPos)
        {
            // Integer Random.Range excludes the maximum, so initCount is 8 to 13.
            initCount = UnityEngine.Random.Range(8, 14);
            pos = startPos;
            __InitImg();
        }
        private void  __InitImg()
        {
            // Each spawn waits a new random 0.05 to 0.08 seconds before the next one.
            float time = UnityEngine.Random.Range(0.05f, 0.08f);

            // Spawns from the "UIPool" pool, which must already exist in PoolManager.Pools.
            var spawn = PoolManager.Pools["UIPool"].Spawn("hbImg");
            // insideUnitCircle scaled by 0.5 places each image within 0.5 units of pos in x and y,
            // and z stays that of pos.
            var offset = UnityEngine.Random.insideUnitCircle*0.5f;
            spawn.position = new Vector3(pos.position.x + offset.x, pos.position.y + offset.y, pos.position.z);
            // Each call spawns one image and schedules the next call while initCount is above 0. A
            // count of 8 therefore gives 9 images (counts 8 down to 0), and the range 8 to 13
            // gives 9 to 14 images.
            if (initCount > 0)
            {
                ToolsManager.Instance.DelayCall(time, __InitImg);
                initCount--;
            }

        }
        private void __ShowPictrueNum(Transform trans, int num)
        {
            // Each child of trans is one digit slot, taken in order, holding a RawImage.
            List<RawImage> RawImageList = new List<RawImage>();

            string numStr = num.ToString();
            foreach (Transform item in trans)
            {
                var img = item.GetComponent<RawImage>();
                RawImageList.Add(img);
            }

            // Digits are right-aligned. With 4 slots and num 37, dif is 2, so slots 2 and 3 show
            // the textures Num/3 and Num/7 and slots 0 and 1 are hidden.
            var dif = RawImageList.Count - numStr.Length;
            if (dif >= 0)
            {
                for (int i = 0; i < RawImageList.Count; i++)
                {

                    if (RawImageList.Count > (i + dif) && RawImageList[i + dif] != null)
                    {

                        RawImageList[i + dif].gameObject.SetActive(true);
                        RawImageList[i + dif].texture = ToolsManager.Instance.ResourcesLoadTexture("Num/" + numStr[i]);
                    }
                    // The loop runs over every slot: the check above takes only the digits, and
                    // this hides every slot before the number.
                    if (i < dif)
                    {

                        RawImageList[i].gameObject.SetActive(false);
                    }

                }
            }
            else
            {
                // When the number has more digits than there are slots, only this log runs and the
                // slots are left as they were.
                Debug.Log("位数不够");
            }
        }

        #endregion

        #endregion
    
    
    
    
    }
}
