/*
 * Drives a pusher with four arms, Up, Low, Left and Right, whose active state decides which sides
 * take part. _SetTran caches the Animator, which it disables, along with the arm objects and the
 * renderer materials of the button and of each arm. _SetColor then loads three textures named
 * after the color type and applies them to those materials. When its click point is clicked, the
 * pusher asks MainManager which active sides can push, and it plays the animation and pushes only
 * if every active side is allowed. _CheckHasBox reports whether a box sits next to any active
 * side.
 */
using UnityEngine;

namespace proSmallPusher
{
	public class SinglePushHandle : PushBase
	{
        private GameObject m_objUp;
        private GameObject m_objLow;
        private GameObject m_objLeft;
        private GameObject m_objRight;

        private Material m_matBtn;
        private Material m_matUp1;
        private Material m_matUp2;
        private Material m_matUp3;
        private Material m_matLow1;
        private Material m_matLow2;
        private Material m_matLow3;
        private Material m_matLeft1;
        private Material m_matLeft2;
        private Material m_matLeft3;
        private Material m_matRight1;
        private Material m_matRight2;
        private Material m_matRight3;

        protected override void _SetTran(Transform tran)
        {
            base._SetTran(tran);

            // With a null transform nothing is cached. _SetColor, _CheckHasBox and _OnClick all
            // use these fields, so they rely on a non-null transform having been set first.
            if (tran != null)
            {
                m_anim = tran.GetComponent<Animator>();
                // The animator stays off until _OnClick accepts a push.
                m_anim.enabled = false;

                m_objUp = m_tran.Find("Up").gameObject;
                m_objLow = m_tran.Find("Low").gameObject;
                m_objLeft = m_tran.Find("Left").gameObject;
                m_objRight = m_tran.Find("Right").gameObject;


                // Every path here has to exist under the transform; if Find returns null, the
                // chained GetComponent or gameObject call throws.
                m_matBtn = m_tran.Find("ClickPoint/Model").GetComponent<MeshRenderer>().material;

                m_matUp1 = m_tran.Find("Up/Cylinder.002_0").GetComponent<MeshRenderer>().material;
                m_matUp2 = m_tran.Find("Up/Cylinder.002_1").GetComponent<MeshRenderer>().material;
                m_matUp3 = m_tran.Find("Up/Up").GetComponent<MeshRenderer>().material;

                m_matLow1 = m_tran.Find("Low/Cylinder.002_0").GetComponent<MeshRenderer>().material;
                m_matLow2 = m_tran.Find("Low/Cylinder.002_1").GetComponent<MeshRenderer>().material;
                m_matLow3 = m_tran.Find("Low/Low").GetComponent<MeshRenderer>().material;

                m_matLeft1 = m_tran.Find("Left/Cylinder.002_0").GetComponent<MeshRenderer>().material;
                m_matLeft2 = m_tran.Find("Left/Cylinder.002_1").GetComponent<MeshRenderer>().material;
                m_matLeft3 = m_tran.Find("Left/Left").GetComponent<MeshRenderer>().material;

                m_matRight1 = m_tran.Find("Right/Cylinder.002_0").GetComponent<MeshRenderer>().material;
                m_matRight2 = m_tran.Find("Right/Cylinder.002_1").GetComponent<MeshRenderer>().material;
                m_matRight3 = m_tran.Find("Right/Right").GetComponent<MeshRenderer>().material;
            }
        }

        protected override void _SetColor(ColorType type)
        {
            // All three textures share one name in different folders: a type X loads PushBtn/X,
            // Push/X and Pillar/X.
            var texBtn = ToolsManager.Instance.ResourcesLoadTexture("PushBtn/" + type.ToString());
            var texPush = ToolsManager.Instance.ResourcesLoadTexture("Push/" + type.ToString());
            var texPillar = ToolsManager.Instance.ResourcesLoadTexture("Pillar/" + type.ToString());

            m_matBtn.SetTexture("_MainTex", texBtn);

            // On each arm the first part gets the push texture and the other two parts get the
            // pillar texture.
            m_matUp1.SetTexture("_MainTex", texPush);
            m_matUp2.SetTexture("_MainTex", texPillar);
            m_matUp3.SetTexture("_MainTex", texPillar);

            m_matLow1.SetTexture("_MainTex", texPush);
            m_matLow2.SetTexture("_MainTex", texPillar);
            m_matLow3.SetTexture("_MainTex", texPillar);

            m_matLeft1.SetTexture("_MainTex", texPush);
            m_matLeft2.SetTexture("_MainTex", texPillar);
            m_matLeft3.SetTexture("_MainTex", texPillar);

            m_matRight1.SetTexture("_MainTex", texPush);
            m_matRight2.SetTexture("_MainTex", texPillar);
            m_matRight3.SetTexture("_MainTex", texPillar);
        }

        protected override void _Init()
        {
            base._Init();
        }

        protected override void _AddEvent()
        {
            base._AddEvent();
        }

        protected override void _RemoveAtAll()
        {
            base._RemoveAtAll();
        }

        protected override bool _CheckHasBox()
        {
            var hasUp = false;
            var hasLow = false;
            var hasLeft = false;
            var hasRight = false;

            // Inactive arms are not queried and count as having no box.
            if (m_objUp.activeSelf)
            {
                hasUp = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Up);
            }
            if (m_objLow.activeSelf)
            {
                hasLow = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Low);
            }
            if (m_objLeft.activeSelf)
            {
                hasLeft = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Left);
            }
            if(m_objRight.activeSelf)
            {
                hasRight = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Right);
            }

            // The result is true if any active side has a box. With no active arms it is false.
            return hasUp || hasLow || hasLeft || hasRight;
        }

        protected override void _OnClick(Transform tran)
        {
            base._OnClick(tran);
            // base._OnClick runs for every clicked transform, but the push logic runs only when
            // the clicked transform is m_tranOnClick.
            if (tran == m_tranOnClick)
            {
                // The order 0 Up, 1 Low, 2 Left, 3 Right is the layout passed to both
                // CanPushCheckSingle and PushSingle.
                var waitPush = new bool[4];
                waitPush[0] = m_objUp.activeSelf;
                waitPush[1] = m_objLow.activeSelf;
                waitPush[2] = m_objLeft.activeSelf;
                waitPush[3] = m_objRight.activeSelf;

                var canPush = MainManager.Instance.CanPushCheckSingle(m_tran.position, waitPush);

                // The push goes ahead only if the answer matches the request side by side. A
                // request of [true,false,true,false] answered with [true,false,false,false] moves
                // nothing. A null answer or one of the wrong length also cancels the push.
                if(canPush!=null && canPush.Length == 4 && 
                    canPush[0] == waitPush[0] && 
                    canPush[1] == waitPush[1] &&
                    canPush[2] == waitPush[2] &&
                    canPush[3] == waitPush[3])
                {
                    m_anim.enabled = true;

                    m_anim.Play("SingleHandle");
                    MainManager.Instance.PushSingle(m_tran.position, waitPush);

                    ToolsManager.Instance.PlayAudio(7,false);

                }
                // The hand hint is hidden on every click of the click point, whether or not the
                // push happened.
                UIManager.Instance.HideHand();
            }

        }
    }
}
