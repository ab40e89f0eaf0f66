using System;
using DG.Tweening;
using UnityEngine;

namespace proSmallPusher
{
    /// <summary>
    /// Moves Camera.main. The AnimSetToPos ones tween with DOTween and call back when the move
    /// ends; SetFieldOfView changes the field of view step by step in FixedUpdate.
    /// </summary>
    public class CameraHandle
    {
        MainMono Com;
        Tweener m_moveTween;
        Tweener m_rotaTween;
        bool m_isFieldOfView;
        float m_targetView;
        float m_viewTime;

        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void RemoveAtAll()
        {
            __StopAnim();
            m_isFieldOfView = false;
        }
        public void FixedUpdate()
        {
            __FixedUpdate();
        }
        /// <summary>
        /// Puts the camera at pos and keeps its rotation, which only changes by the angles set
        /// through SetMandatoryCameraRota or an AnimSetToPos with a rotation.
        /// </summary>
        public void SetCameraPos(Vector3 pos)
        {
            Camera.main.transform.position = pos;
        }
        /// <summary>
        /// Puts the camera at pos at once and stops a move or turn that is still running, so
        /// the tween cannot carry it away again.
        /// </summary>
        public void SetMandatoryCamera(Vector3 pos)
        {
            __StopAnim();
            Camera.main.transform.position = pos;
        }
        /// <summary>
        /// Turns the camera to the Euler angles rota at once.
        /// </summary>
        public void SetMandatoryCameraRota(Vector3 rota)
        {
            Camera.main.transform.rotation = Quaternion.Euler(rota);
        }
        public void AnimSetToPos(Vector3 pos, float time, Action callback)
        {
            __AnimSetToPos(pos, time, callback);
        }
        /// <summary>
        /// Moves to pos and turns to the Euler angles rota over the same time; callback follows
        /// the move.
        /// </summary>
        public void AnimSetToPos(Vector3 pos, float time, Vector3 rota, Action callback)
        {
            if (m_rotaTween != null)
            {
                m_rotaTween.Pause();
            }
            m_rotaTween = Camera.main.transform.DORotate(rota, time);
            __AnimSetToPos(pos, time, callback);
        }
        /// <summary>
        /// Moves to pos in 0.5 seconds.
        /// </summary>
        public void AnimSetToPos2(Vector3 pos)
        {
            __AnimSetToPos(pos, 0.5f, null);
        }
        /// <summary>
        /// Moves to pos in 1 second.
        /// </summary>
        public void AnimSetToPos3(Vector3 pos)
        {
            __AnimSetToPos(pos, 1f, null);
        }
        /// <summary>
        /// Reaches view after time seconds, changing evenly each fixed step; a time of 0 or less
        /// sets it at once.
        /// </summary>
        public void SetFieldOfView(float view, float time)
        {
            if (time <= 0)
            {
                m_isFieldOfView = false;
                Camera.main.fieldOfView = view;
                return;
            }
            m_targetView = view;
            m_viewTime = time;
            m_isFieldOfView = true;
        }
        public Vector3 GetCameraPos()
        {
            return Camera.main.transform.position;
        }

        // A new move replaces one still running, so the old one neither pulls the camera back
        // nor calls back.
        void __AnimSetToPos(Vector3 pos, float time, Action callback)
        {
            if (m_moveTween != null)
            {
                m_moveTween.Pause();
            }
            m_moveTween = Camera.main.transform.DOMove(pos, time).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        void __FixedUpdate()
        {
            if (!m_isFieldOfView)
            {
                return;
            }
            Camera camera = Camera.main;
            float step = Time.fixedDeltaTime;
            if (m_viewTime <= step)
            {
                camera.fieldOfView = m_targetView;
                m_isFieldOfView = false;
                return;
            }
            // The step's share of the time left, so the last step lands on the target.
            camera.fieldOfView += (m_targetView - camera.fieldOfView) * step / m_viewTime;
            m_viewTime -= step;
        }

        void __StopAnim()
        {
            if (m_moveTween != null)
            {
                m_moveTween.Pause();
                m_moveTween = null;
            }
            if (m_rotaTween != null)
            {
                m_rotaTween.Pause();
                m_rotaTween = null;
            }
        }
    }
}
