/*
 * Drives a push handle that spans two cells. It caches its arm objects and model materials, and
 * retextures them by color. It reports whether any side covered by an active arm already has a
 * box, and on a click it checks both cells before asking MainManager to push. Every behavior
 * branches on the transform's y rotation. At exactly 0 the second cell is one unit along +x;
 * otherwise it is one unit along -z, and the arms map to different faces. SetTran must run before
 * SetColor, CheckFail or OnClick, because those use the transform, objects and materials it
 * caches.
 */
using UnityEngine;

namespace proSmallPusher
{
    /// <summary>
    /// Extends PushBase, which supplies the rounded transform, the ClickPoint lookup and the press
    /// animation; this class overrides the hooks to add the two-cell logic.
    /// </summary>
    public class DoublePushHandle : PushBase
    {
        /// <summary>
        /// Arm objects: whether each one is active decides which faces are checked in _CheckHasBox
        /// and which slots are set in the push list.
        /// </summary>
        private GameObject m_objUp;
        private GameObject m_objLow;
        private GameObject m_objLeft;
        private GameObject m_objRight;
        /// <summary>
        /// Materials for the button and for each arm's pieces; _SetTran fills them and _SetColor
        /// retextures them.
        /// </summary>
        private Material m_matBtn;
        private Material m_matUp1;
        private Material m_matUp2;
        private Material m_matUp3;
        private Material m_matUp4;
        private Material m_matUp5;
        private Material m_matLow1;
        private Material m_matLow2;
        private Material m_matLow3;
        private Material m_matLow4;
        private Material m_matLow5;
        private Material m_matLeft1;
        private Material m_matLeft2;
        private Material m_matLeft3;
        private Material m_matRight1;
        private Material m_matRight2;
        private Material m_matRight3;
        /// <summary>
        /// Runs the base first so the position is rounded and m_tran and m_tranOnClick are set,
        /// since every Find below goes through m_tran. Every child path must exist in the model,
        /// because each lookup result is used directly.
        /// </summary>
        protected override void _SetTran(Transform tran)
        {
            base._SetTran(tran);
            if (tran != null)
            {
                m_anim = tran.GetComponent<Animator>();
                m_objUp = m_tran.Find("Top").gameObject;
                m_objLow = m_tran.Find("Low").gameObject;
                m_objLeft = m_tran.Find("Left").gameObject;
                m_objRight = m_tran.Find("Right").gameObject;
                // Up and Low each own five materials and Left and Right three each, split between
                // their own children and the Cube child.
                m_matBtn = m_tran.Find("ClickPoint/Model").GetComponent<MeshRenderer>().material;
                m_matUp1 = m_tran.Find("Top/Cylinder.004_1").GetComponent<MeshRenderer>().material;
                m_matUp2 = m_tran.Find("Top/polySurface2_box03:pCylinder1").GetComponent<MeshRenderer>().material;
                m_matUp3 = m_tran.Find("Top/polySurface2_box03:pCylinder2").GetComponent<MeshRenderer>().material;
                m_matUp4 = m_tran.Find("Cube/Up1").GetComponent<MeshRenderer>().material;
                m_matUp5 = m_tran.Find("Cube/Up2").GetComponent<MeshRenderer>().material;
                m_matLow1 = m_tran.Find("Low/Cylinder.004_1").GetComponent<MeshRenderer>().material;
                m_matLow2 = m_tran.Find("Low/polySurface2_box03:pCylinder1").GetComponent<MeshRenderer>().material;
                m_matLow3 = m_tran.Find("Low/polySurface2_box03:pCylinder2").GetComponent<MeshRenderer>().material;
                m_matLow4 = m_tran.Find("Cube/Low1").GetComponent<MeshRenderer>().material;
                m_matLow5 = m_tran.Find("Cube/Low2").GetComponent<MeshRenderer>().material;
                m_matLeft1 = m_tran.Find("Left/Cylinder.002_0").GetComponent<MeshRenderer>().material;
                m_matLeft2 = m_tran.Find("Left/polySurface2_box03:pCylinder1").GetComponent<MeshRenderer>().material;
                m_matLeft3 = m_tran.Find("Cube/Left").GetComponent<MeshRenderer>().material;
                m_matRight1 = m_tran.Find("Right/Cylinder.002_0").GetComponent<MeshRenderer>().material;
                m_matRight2 = m_tran.Find("Right/polySurface2_box03:pCylinder1").GetComponent<MeshRenderer>().material;
                m_matRight3 = m_tran.Find("Cube/Right").GetComponent<MeshRenderer>().material;
            }
        }

        /// <summary>
        /// Loads one texture per folder using the color's enum name, e.g. ColorType.Red gives
        /// "Push/Red". The button gets the PushBtn texture, the first piece of Up and Low gets the
        /// PushDouble one, the first piece of Left and Right gets the Push one, and every other
        /// piece gets the Pillar one.
        /// </summary>
        protected override void _SetColor(ColorType type)
        {
            Texture btnTexture = ToolsManager.Instance.ResourcesLoadTexture("PushBtn/"+type.ToString());
            Texture tex = ToolsManager.Instance.ResourcesLoadTexture("Push/" + type.ToString());
            Texture texDouble = ToolsManager.Instance.ResourcesLoadTexture("PushDouble/"+type.ToString());
            Texture texPillar = ToolsManager.Instance.ResourcesLoadTexture("Pillar/"+type.ToString());

            m_matBtn.SetTexture("_MainTex", btnTexture);
            
            m_matUp1.SetTexture("_MainTex", texDouble);
            m_matUp2.SetTexture("_MainTex", texPillar);
            m_matUp3.SetTexture("_MainTex", texPillar);
            m_matUp4.SetTexture("_MainTex", texPillar);
            m_matUp5.SetTexture("_MainTex", texPillar);

            m_matLow1.SetTexture("_MainTex", texDouble);
            m_matLow2.SetTexture("_MainTex", texPillar);
            m_matLow3.SetTexture("_MainTex", texPillar);
            m_matLow4.SetTexture("_MainTex", texPillar);
            m_matLow5.SetTexture("_MainTex", texPillar);

            m_matLeft1.SetTexture("_MainTex", tex);
            m_matLeft2.SetTexture("_MainTex", texPillar);
            m_matLeft3.SetTexture("_MainTex", texPillar);

            m_matRight1.SetTexture("_MainTex", tex);
            m_matRight2.SetTexture("_MainTex", texPillar);
            m_matRight3.SetTexture("_MainTex", texPillar);
        }

        /// <summary>
        /// Returns true when any side covered by an active arm already has a box. It asks
        /// MainManager about each face at one or both cells and ORs the answers; an inactive arm
        /// leaves its flags false.
        /// </summary>
        protected override bool _CheckHasBox()
        {

            Quaternion rotaion = m_tran.rotation;
            // The comparison is exact, so any y angle other than 0 takes the rotated branch.
            if (rotaion.eulerAngles.y==0)
            {
                bool upOut = false, upIn = false;
                bool lowOut = false, lowIn = false;
                bool leftOut = false;
                bool rightIn = false;
                // Up and Low span both cells, so each is checked at the own cell and at the +x
                // cell. Left is checked only at the own cell and Right only at the +x cell, the
                // outer end on each side.
                if (m_objUp.activeSelf)
                {
                    upOut = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Up);
                    upIn = MainManager.Instance.CheckSideHasBox(m_tran.position + new Vector3(1, 0, 0), Face.Up);
                }
                if (m_objLow.activeSelf)
                {
                    lowOut = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Low);
                    lowIn = MainManager.Instance.CheckSideHasBox(m_tran.position + new Vector3(1, 0, 0), Face.Low);
                }
                if (m_objLeft.activeSelf)
                {
                    leftOut = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Left);
                }
                if (m_objRight.activeSelf)
                {
                    rightIn = MainManager.Instance.CheckSideHasBox(m_tran.position + new Vector3(1, 0, 0), Face.Right);
                }

                return upOut || upIn || lowOut || lowIn || leftOut || rightIn;
            }
            else
            {
                bool upIn = false;//上 里面
                bool lowIn = false;
                bool leftOut = false;
                bool rightIn = false;
                bool leftIn = false;
                bool rightOut = false;
                // In the rotated layout the arm names no longer match the faces. Left checks
                // Face.Up at the own cell, Right checks Face.Low at the -z cell, and Low and Up
                // check Face.Left and Face.Right at both cells.
                if (m_objLeft.activeSelf)
                {
                    upIn = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Up);
                }
                if (m_objRight.activeSelf)
                {
                    lowIn = MainManager.Instance.CheckSideHasBox(m_tran.position + new Vector3(0, 0, -1f), Face.Low);
                }

                if (m_objLow.activeSelf)
                {
                    leftOut = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Left);
                    leftIn = MainManager.Instance.CheckSideHasBox(m_tran.position + new Vector3(0, 0, -1), Face.Left);
                }
                if (m_objUp.activeSelf)
                {
                    rightOut = MainManager.Instance.CheckSideHasBox(m_tran.position, Face.Right);
                    rightIn = MainManager.Instance.CheckSideHasBox(m_tran.position + new Vector3(0, 0, -1), Face.Right);
                }
                return upIn || leftIn || lowIn || rightIn || leftOut || rightOut;
            }
        }
        /// <summary>
        /// _Init, _AddEvent and _RemoveAtAll only defer to PushBase; the base _Init still calls
        /// _AddEvent.
        /// </summary>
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
        /// <summary>
        /// The base call plays the press animation. The push below is not gated by that animation's
        /// flag, only by the clicked transform matching the button.
        /// </summary>
        protected override void _OnClick(Transform tran)
        {
            base._OnClick(tran);
            if (tran==m_tranOnClick)
            {
                if (m_tran.rotation.eulerAngles.y==0)
                {
                    // The list order is Up, Low, Left, Right. The own cell's result must match the
                    // list in all four slots, and the +x cell's result must match slots 0, 1 and
                    // 3, skipping Left, which covers only the own cell. E.g. with only Up and
                    // Right active the list is {true,false,false,true}, and both results need true
                    // at 0 and 3 and false at 1.
                    bool[] list = new bool[4] { m_objUp.activeSelf, m_objLow.activeSelf, m_objLeft.activeSelf, m_objRight.activeSelf};
                    bool[] check = MainManager.Instance.CanPushCheckSingle(m_tran.position, list);
                    bool[] check1 = MainManager.Instance.CanPushCheckSingle(m_tran.position + new Vector3(1, 0, 0), list);
                    if (check != null && check.Length == 4 && //第一个
                        check[0] == list[0] && check[1] == list[1] && check[2] == list[2] && check[3] == list[3] &&//第二个
                        check1[0] == list[0] && check1[1] == list[1] && check1[3] == list[3])
                    {
                        // Enables the Animator before playing DoubleHandle, then passes the same
                        // list to PushDouble with false for this unrotated layout.
                        m_anim.enabled = true;
                        m_anim.Play("DoubleHandle");
                        MainManager.Instance.PushDouble(m_tran.position, list, false);
                        ToolsManager.Instance.PlayAudio(7, false);
                    }
                }
                else
                {
                    //左右
                    bool[] list = new bool[4] { m_objLeft.activeSelf, m_objRight.activeSelf, m_objLow.activeSelf, m_objUp.activeSelf };
                    // The rotated case orders the list Left, Right, Low, Up, matching the face
                    // mapping in _CheckHasBox. The -z cell's result skips slot 0, the arm that
                    // covers only the own cell, and PushDouble receives true.
                    bool[] check = MainManager.Instance.CanPushCheckSingle(m_tran.position, list);
                    bool[] check1 = MainManager.Instance.CanPushCheckSingle(m_tran.position + new Vector3(0, 0, -1), list);
                    if (check!=null&&check.Length==4&&//第一个
                        check[0] == list[0] && check[1] == list[1] && check[2] == list[2] && check[3] == list[3] &&//第二个
                        check1[1] == list[1] && check1[2] == list[2] && check1[3] == list[3])
                    {
                        m_anim.enabled = true;
                        m_anim.Play("DoubleHandle");
                        MainManager.Instance.PushDouble(m_tran.position, list, true);
                        ToolsManager.Instance.PlayAudio(7, false);
                    }
                }
               
            }
        }

    }
}
