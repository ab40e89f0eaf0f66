/*
 * Lazily created singleton that owns the mouse, customs and map handlers and acts as an event hub
 * with three channels: per frame, once a second, and a bool switch. Callers register plain
 * Actions, and each Action is wrapped in a private delegate, stored in a dictionary keyed by that
 * Action, and added to the matching event, so unregistering can remove the exact wrapper. MainMono
 * drives the hub: it calls SetComponent, then Init, then InvokeUpdate every frame and
 * InvokeOneSecond from a coroutine. Most gameplay methods forward to MH or CH, and win and fail
 * handling check MapState so that a repeated call does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher
{
    public class MainManager
    {
        private delegate void UpdateEvent();
        private delegate void OneSecondEvent();
        private delegate void EFSwitchEvent(bool bo);
        #region [Unity组件]
        private MousePosHandle Mph;
        public CustomsHandle CH;
        public MapHandle MH;
        public GameState m_state;
        public GameState MapState;
        public bool m_skillTips;
        public int BoxFaying;
        #endregion
        #region 脚本引用
        public MainMono Com;  
        #endregion
        private static MainManager instance = null;
        /// <summary>
        /// Maps each registered Action to the wrapper that was added to the event; the key check in
        /// the register methods keeps one wrapper per Action.
        /// </summary>
        private Dictionary<System.Action, UpdateEvent> m_dicUpdate;
        private Dictionary<System.Action<bool>, EFSwitchEvent> m_dicEFSwitchEvent;
        private Dictionary<System.Action, OneSecondEvent> m_dicOneSecondEvent;//1秒
        MainManager() {

        }
        /// <summary>
        /// Created on first access; the private constructor makes this the only way to get an
        /// instance.
        /// </summary>
        public static MainManager Instance {
            get{
                if (instance == null)
                {
                    instance = new MainManager();     
                }
                return instance;
            }
        }

        #region [初始化]
        /// <summary>
        /// Must run before any Register call: the three dictionaries are null until here, and the
        /// register methods do nothing while they are null.
        /// </summary>
        public void Init()
        {
            m_dicUpdate = new Dictionary<Action, UpdateEvent>();
            m_dicEFSwitchEvent = new Dictionary<Action<bool>, EFSwitchEvent>();
            m_dicOneSecondEvent = new Dictionary<Action, OneSecondEvent>();   
            // Each handler gets Com before its Init, so SetComponent has to be called before this
            // method.
            Mph = new MousePosHandle();
            Mph.SetCom(Com);
            Mph.Init();
             
            CH = new CustomsHandle();
            CH.SetCom(Com);
            CH.Init();

            MH = new MapHandle();
            MH.SetCom(Com);
            MH.Init();

        }
        #endregion

        #region [退出清空]
        /// <summary>
        /// Clears the mouse and customs handlers, then releases unreferenced assets and forces a
        /// garbage collection.
        /// </summary>
        void __RemoveAtAll()
        {
            Mph.RemoveAtAll();
            CH.RemoveAtAll(); 
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
        #endregion
        #region [全局状态]
        public GameState State
        {
            set{
                m_state = value;

            }
            get {
                return m_state;
            }
        }
        #endregion
        /// <summary>
        /// The events are private, so only the Invoke methods below can raise them.
        /// </summary>
        private event UpdateEvent m_UpdateEvent;
        private event EFSwitchEvent m_EFSwitchEvent;
        private event OneSecondEvent m_OneSecondEvent;


        public void RegisterUpdate(System.Action callback)
        {
            __RegisterUpdate(callback);
        }
        public void UnregisterUpdate(System.Action callback)
        {
            __UnregisterUpdate(callback);
        }
        public void InvokeUpdate()
        {
            // An event with no subscribers is null, so it is only invoked after at least one
            // registration.
            if (m_UpdateEvent != null) {
                m_UpdateEvent();
            }
        }

        public void RegisterOneSecond(System.Action callback)
        {
            __RegisterOneSecond(callback);
        }
        public void UnregisterOneSecond(System.Action callback)
        {
            __UnregisterOneSecond(callback);
        }
        public void InvokeOneSecond()
        {
            if (m_OneSecondEvent != null)
            {
                m_OneSecondEvent();
            }
        }

        public void RegisterEFSwitch(System.Action<bool> callback)
        {
            __RegisterEFSwitch(callback);
        }
        public void UnregisterEFSwitch(System.Action<bool> callback)
        {
            __UnregisterEFSwitch(callback);
        }
        public void InvokeEFSwitch(bool bo)
        {
            if (m_EFSwitchEvent != null)
            {
                m_EFSwitchEvent(bo);
            }
        }

        public void SetComponent(MainMono com)
        {
            Com = com;
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void GetWinPictrue(RawImage raw)
        {
            Com.ReadWinPictrue(raw);
        }
        /// <summary>
        /// 进入游戏
        /// </summary>
        public void EnterGame()
        {
            CH.EnterGame();
        }
        public void EnterNext()
        {
            CH.EnterNext();
        }
        public void ExitGame()
        {
            CH.ExitGame();
        }
        public void RestartGame()
        {
            CH.RestartGame();
        }

        public void OnClick(Transform tran)
        {
            MH.OnClick(tran);
        }

        /// <summary>
        /// Forwards the level number to MH.SetMap; the method shares its name with the handler
        /// type.
        /// </summary>
        public void MapHandle(int level)
        {
            MH.SetMap(level);
        }

        public bool[] CanPushCheckSingle(Vector3 v3, bool[] side)
        {
            return MH.CanPushCheckSingle(v3, side);
        }
        public void PushSingle(Vector3 v3, bool[] side)
        {
            MH.PushSingle(v3, side);
        }
        public void PushDouble(Vector3 v3, bool[] side, bool rota)
        {
            MH.PushDouble(v3, side, rota);
        }

        public void CheckHoleInSide(BoxHandle tran)
        {
            MH.CheckHoleInSide(tran);
        }
        public void CheckBoxWin()
        {
            MH.CheckBoxWin();
        }
        public void CheckBandWin()
        {
            MH.CheckBandWin();
        }

        public void WinHandle()
        {
            __WinHandle();
        }
        public void FailHandle()
        {
            __FailHandle();
        }

        public void ProductionBox(Vector3 pos, bool[] side)
        {
            MH.ProductionBox(pos, side);
        }

        public void PushMove(BoxHandle cur, Face face,float time, System.Action action = null)
        {
            MH.PushMove(cur, face, time, action);
        }

        public void CheckBandInSide(BoxHandle tran)
        {
            MH.CheckBandInSide(tran);
        }

        public bool CheckSideHasBox(Vector3 V3, Face face)
        {
            return MH.CheckSideHasBox(V3, face);
        }

        public bool CheckHasInBand()
        {
            return MH.CheckHasInBand();
        }

        public bool CheckHasActivity() {
            return MH.CheckHasActivity();
        }
        public void CheckFail()
        {
            MH.CheckFail();
        }

        public void BeginnerGuidance()
        {
            MH.BeginnerGuidance();
        }

        #region Private Functions
        private void __RegisterUpdate(Action callback) {
            // Delegates compare equal by target and method, so registering the same method of the
            // same object twice is ignored.
            if (m_dicUpdate != null && !m_dicUpdate.ContainsKey(callback)) {
                // The wrapper is kept so that the same instance can be taken out again with -= on
                // unregister.
                UpdateEvent exeEvent = new UpdateEvent(callback);
                m_dicUpdate.Add(callback, exeEvent);
                m_UpdateEvent += exeEvent;
            }
        }

        private void __UnregisterUpdate(Action callback) {
            // An Action that was never registered, or was already removed, is ignored.
            if (m_dicUpdate != null && m_dicUpdate.ContainsKey(callback))
            {
                UpdateEvent exeEvent = m_dicUpdate[callback];
                m_UpdateEvent -= exeEvent;
                m_dicUpdate.Remove(callback);
            }
        }

        private void __RegisterOneSecond(Action callback)
        {
            if (m_dicOneSecondEvent != null && !m_dicOneSecondEvent.ContainsKey(callback))
            {
                OneSecondEvent exeEvent = new OneSecondEvent(callback);
                m_dicOneSecondEvent.Add(callback, exeEvent);
                m_OneSecondEvent += exeEvent;
            }
        }

        private void __UnregisterOneSecond(Action callback)
        {
            if (m_dicOneSecondEvent != null && m_dicOneSecondEvent.ContainsKey(callback))
            {
                OneSecondEvent exeEvent = m_dicOneSecondEvent[callback];
                m_OneSecondEvent -= exeEvent;
                m_dicOneSecondEvent.Remove(callback);
            }
        }

        private void __RegisterEFSwitch(Action<bool> callback)
        {
            if (m_dicEFSwitchEvent != null && !m_dicEFSwitchEvent.ContainsKey(callback))
            {
                EFSwitchEvent exeEvent = new EFSwitchEvent(callback);
                m_dicEFSwitchEvent.Add(callback, exeEvent);
                m_EFSwitchEvent += exeEvent;
            }
        }

        private void __UnregisterEFSwitch(Action<bool> callback)
        {
            if (m_dicEFSwitchEvent != null && m_dicEFSwitchEvent.ContainsKey(callback))
            {
                EFSwitchEvent exeEvent = m_dicEFSwitchEvent[callback];
                m_EFSwitchEvent -= exeEvent;
                m_dicEFSwitchEvent.Remove(callback);
            }
        }
         
        /// <summary>
        /// Stops all audio through ToolsManager, then releases unreferenced assets and forces a
        /// garbage collection.
        /// </summary>
        private void __ResetAtAll() {


            ToolsManager.Instance.StopAudtioAtAll();

            Resources.UnloadUnusedAssets();
            System.GC.Collect();

        }
        //胜利
        private void __WinHandle()
        {
            // Setting MapState to Stop first means a second win or fail call is ignored until
            // MapState is changed again.
            if (MapState == GameState.Stop) return;
            MapState = GameState.Stop; 
            Debug.Log("胜利");
            // With a null parent the effect goes under the effect group at local position (100, 0,
            // 10) and lasts 3 seconds, the same delay after which the win panel appears.
            ToolsManager.Instance.ShowEffect("caidai_Win", new Vector3(100, 0, 10), Vector3.zero, 3f, null);
            ToolsManager.Instance.PlayAudio(4);
            ToolsManager.Instance.DelayCall(3f, () => {
                UIManager.Instance.ShowPanel<PanelWin>(panelLevel.Normal);
            });
        }

        //失败
        private void __FailHandle()
        {
            if (MapState == GameState.Stop) return;
            MapState = GameState.Stop;
            Debug.Log("失败");
            // Unlike a win, both the fail sound and the fail panel wait for the 3 second delay.
            ToolsManager.Instance.DelayCall(3f, () => {
                ToolsManager.Instance.PlayAudio(5);
                UIManager.Instance.ShowPanel<PanelFail>(panelLevel.Normal);
            });
        }
        #endregion
    }

}
