/*
 * Turns presses of the primary mouse button or a touch into clicks on 3D objects, using a
 * per-frame callback registered with MainManager in Init. On a press it first checks whether the
 * pointer is over a UI element. If it is not, it raycasts from the main camera, reports the hit
 * transform to MainManager.OnClick and marks a pick as in progress. On release the pick ends and,
 * when the press did not start on UI, the held object is cleared.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace proSmallPusher
{
	public class MousePosHandle
	{
        MainMono Com;
        Vector2 m_v2Scene;
        bool m_isDraw;
        Transform dragGameObject;
        Vector3 offset;
        bool isPicking = false;
        Vector3 m_v3LastPos;
        bool m_isEnterUI;
        Vector3 startPos;
        LayerMask canDrag;

        public void Init()
        {
            __Init();
        }

        public void SetCom(MainMono com)
        {
            __SetCom(com);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public bool GetIsPicking()
        {
            return isPicking;
        }

        public void __Init()
        {
            // Without this registration __Update never runs and no presses are detected.
            MainManager.Instance.RegisterUpdate(__Update);

            m_v2Scene = new Vector2(Screen.width, Screen.height);
            canDrag = 1 << 8;
        }

        public void __SetCom(MainMono com)
        {
            Com = com;
        }

        void __Update()
        {
            // 判断如果点击UGUI之后
            if (Input.GetMouseButtonDown(0))
            {
                __EtnerUICheck();
                if (!m_isEnterUI)
                {
                    CheckGameObject();
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                isPicking = false;
                if (!m_isEnterUI)
                {
                    if (dragGameObject != null)
                    {
                        startPos = Vector3.zero;
                        dragGameObject = null;
                    }
                }

                // The UI flag is cleared on every release, so the next press is judged afresh.
                m_isEnterUI = false;
            }
            if (isPicking && dragGameObject != null)
            {
                m_v3LastPos = dragGameObject.position;


            }
        }

        void __EtnerUICheck()
        {
            // Input.GetTouch(0) throws when there is no touch, as with a mouse click in the
            // editor, which is the pointer -1.
            var pointId = Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1;
            m_isEnterUI = EventSystem.current.IsPointerOverGameObject(pointId);
        }

        bool CheckGameObject()
        {
            RaycastHit hit;
            // No layer mask is passed, so the first collider within 1000 units along the ray is
            // taken.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000))
            {
                isPicking = true;
                if (dragGameObject == null)
                {
                    // startPos is recorded only when no object is already held.
                    startPos = Input.mousePosition;
                }
                dragGameObject = hit.collider.transform;
                MainManager.Instance.OnClick(dragGameObject);
                return true;
            }
            return false;
        }

        void __RemoveAtAll()
        {
        }
	}
}
