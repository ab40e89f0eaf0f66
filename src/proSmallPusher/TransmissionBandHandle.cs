/*
 * Keeps a list of bands, each a transform snapped to whole-unit local coordinates and given a Face
 * derived from its yaw. __CheckInSide looks for a band at the box's x and z. If it finds one, it
 * flags the box and has MainManager move the box in the band's direction. When the move completes
 * it checks again and calls CheckFail, so a box keeps moving while it lands on further bands. Init
 * must run before AddTran, and RemoveAtAll drops the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace proSmallPusher
{
	public class TransmissionBandHandle
	{
        List<BandHandle> m_listBand; 
		
        public void Init()
        {
            __Init();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }

        public void AddTran(Transform tran)
        {
            _AddTran(tran);
        }

        public void CheckInSide(BoxHandle tran)
        {
            __CheckInSide(tran);
        }

        void __Init()
        {
            m_listBand = new List<BandHandle>();

            __AddEvent();
        }

        void __AddEvent()
        {
            
        }

        void __CheckInSide(BoxHandle box)
        {
            if(m_listBand !=null && m_listBand.Count>0)
            {
                for (int i = 0; i < m_listBand.Count; i++)
                {
                    // x and z are compared exactly, so band and box must share the same grid
                    // coordinates; y is ignored.
                    if(m_listBand[i].m_tran.position.x == box.m_tran.position.x && m_listBand[i].m_tran.position.z == box.m_tran.position.z)
                    {
                        box.m_inBand = true;
                        MainManager.Instance.PushMove(box, m_listBand[i].m_face, CommonHandle.bandTime, () =>
                        {
                            __CheckInSide(box);
                            MainManager.Instance.CheckFail();
                        });
                        break;
                    }
                    else
                    {
                        // The flag is rewritten for each band checked, so only its value at the
                        // end matters: false when no band matches.
                        box.m_inBand = false;
                    }
                }
            }
        }

        void _AddTran(Transform tran)
        {
            if(tran!=null)
            {
                __PosFixed(tran);

                var band = new BandHandle();
                band.m_tran = tran;
                band.m_face = __CountFace(tran);
                m_listBand.Add(band);

            }
        }

        /// <summary>
        /// The yaw is rounded to whole degrees; 0, 90, 180 and 270 are mapped, any other angle counts
        /// as Left.
        /// </summary>
        Face __CountFace(Transform tran)
        {
            // eulerAngles.y lies in 0 to 360. For example, 89.6 rounds to 90, which maps to Up,
            // while 359.7 rounds to 360, which is not mapped and falls back to Left like 0.
            var step = Mathf.Round(tran.rotation.eulerAngles.y);
            if(step == 0)
            {
                return Face.Left;
            }
            else if(step == 90)
            {
                return Face.Up;
            }
            else if(step == 180)
            {
                return Face.Right;
            }
            else if(step == 270)
            {
                return Face.Low;
            }
            return Face.Left;
        }

        void __PosFixed(Transform tran)
        {
            if(tran!=null)
            {
                var pos = tran.localPosition;
                // Each local coordinate is rounded, so (2.4, 0, -0.6) becomes (2, 0, -1), for the
                // exact x/z comparison in __CheckInSide.
                pos = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));

                tran.localPosition = pos;
            }
        }

        void __RemoveAtAll()
        {
            // CheckInSide does nothing until Init creates a new list.
            m_listBand = null;
        }
	}

    public class BandHandle
    {
        public Transform m_tran;
        public Face m_face;
    }
}
