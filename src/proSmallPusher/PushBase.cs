/*
 * Base class for push handles. Each public method forwards to a protected virtual hook that
 * subclasses override, while the base hooks do the shared work. _SetTran rounds the local position
 * and finds ClickPoint, and _OnClick plays the press animation. CheckFail reports _CheckHasBox,
 * which is false unless a subclass overrides it.
 */
using DG.Tweening;
using UnityEngine;

namespace proSmallPusher
{
    public class PushBase
    {
        protected MainMono Com;

        protected Transform m_tran;
        protected Transform m_tranOnClick;
        protected Animator m_anim;
        /// <summary>
        /// True while the press animation runs, so clicks during it do not start more press tweens.
        /// </summary>
        private bool m_isBtnAnim;
        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void SetTran(Transform tran)
        {
            _SetTran(tran);
        }
        public void SetColor(ColorType type)
        {
            _SetColor(type);
        }
        public void Init()
        {
            _Init();
        }

        public void RemoveAtAll()
        {
            _RemoveAtAll();
        }
        public void OnClick(Transform tran)
        {
            _OnClick(tran);
        }
        public bool CheckFail()
        {
            return _CheckHasBox();
        }

        public Transform GetTran()
        {
            return m_tran;
        }

        protected virtual void _SetTran(Transform tran)
        {
            if (tran!=null)
            {
                __PosFixed(tran);
                m_tran = tran;
                m_tranOnClick = tran.Find("ClickPoint");
            }
        }
        protected virtual void _SetColor(ColorType type)
        { }
        /// <summary>
        /// Calls _AddEvent, so subclasses hook their events by overriding _AddEvent and reach it
        /// through Init.
        /// </summary>
        protected virtual void _Init()
        {
            _AddEvent();
        }
        protected virtual void _AddEvent()
        {
        }
        protected virtual void _RemoveAtAll()
        {
        }
        protected virtual void _OnClick(Transform tran)
        {
            if (tran == m_tranOnClick && m_tranOnClick != null&&!m_isBtnAnim)
            {
                Vector3 pos = m_tranOnClick.localPosition;
                pos.y -= 0.1f;
                m_isBtnAnim = true;
                m_tranOnClick.DOLocalMove(pos,0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(()=> {
                    m_isBtnAnim = false;
                });
            }
        }
        protected virtual bool _CheckHasBox()
        {
            return false;
        }

        /// <summary>
        /// Mathf.Round snaps each axis to the nearest whole unit, e.g. (2.4, 0, -1.6) becomes (2,
        /// 0, -2); halves round to the even number, so 2.5 becomes 2.
        /// </summary>
        private void __PosFixed(Transform tran)
        {
            if (tran!=null)
            {

                //校正3D位置
                Vector3 pos = tran.localPosition;
                pos = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
                tran.localPosition = pos;
            }
        }
    }
}
