/*
 * Base class for UI panels. A subclass sets its asset path through ABpath in its constructor.
 * Create then asks UIManager to build the GameObject and runs the init, show and event-hook steps
 * that subclasses override. DestroyMyself runs the subclass cleanup first, then destroys the
 * GameObject and clears the reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace proSmallPusher
{
    public class BasePanel : IBasePanel
    {
        public GameObject m_myGo;
        protected string m_path;
        protected panelLevel m_level;
        public Transform m_myTran;
        protected MainMono Com;
        public void ABpath(string str)
        {
            m_path = str;
        }
        public void SetLevel(panelLevel _level)
        {
            m_level = _level;
        }
            
        /// <summary>
        /// The level passed in here goes to UIManager; the value stored by SetLevel is not used on
        /// this path.
        /// </summary>
        public void Create(panelLevel _level)
        {
            __CreateMyself(m_path,_level);
        }
        public void RemoveAtAll()
        {
            _RemoveAtAll();
        }
        public void DestroyMyself()
        {
            _DestroyMyself();
        }
        public void SetCom(MainMono com)
        {
            this.Com = com;
        }
        public void OnShow()
        {
            _OnShow();
        }
        protected virtual void __CreateMyself(string str,panelLevel level)
        {
            // The GameObject is built only once, but the three steps below still run on every
            // Create call.
            if (m_myGo == null)
            {
                m_myGo = UIManager.Instance.CreatePanel(str,level);
                m_myTran = m_myGo.transform;
            }
            // Init must come before _AddEvent, because subclasses look up the controls in _OnInit
            // that they wire in _AddEvent.
            _OnInit();
            _OnShow();
            _AddEvent();
        }
        protected virtual void _OnInit() { }
        protected virtual void _OnShow() { }
        protected virtual void _RemoveAtAll() { }
        protected virtual void _AddEvent() { }
        protected virtual void _OnDestroy() { }
        protected virtual void _DestroyMyself()
        {
            _OnDestroy();
            Object.Destroy(m_myGo);
            // Clearing the reference means the next Create builds a new GameObject.
            m_myGo = null;
        }
    }
}
