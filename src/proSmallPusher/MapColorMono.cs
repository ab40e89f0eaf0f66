/*
 * Per-map component that holds the pusher and producer colours and the camera position used when
 * the map is shown.
 */
using UnityEngine;

namespace proSmallPusher
{
    public class MapColorMono : MonoBehaviour
    {
        public ColorType PushHandle;
        public ColorType Production;

        public Vector3 CameraPos = new Vector3(0,35, -13);
        public void SetColorType()
        {
            // Integer Random.Range excludes its upper bound, so each colour is one of the
            // ColorType values 0 to 6.
            PushHandle = (ColorType)Random.Range(0, 7);
            Production = (ColorType)Random.Range(0, 7);
            // This exact position is swapped for the field's default.
            if (CameraPos == new Vector3(0, 30.60f, -11.65f))
            {
                CameraPos = new Vector3(0, 35f, -13f);
            }
        }
    }
}
