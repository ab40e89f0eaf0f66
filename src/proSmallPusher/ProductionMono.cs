/*
 * Holds the count ProductionHandle reads as its generator's starting uses.
 */
using UnityEngine;

namespace proSmallPusher
{
    public class ProductionMono : MonoBehaviour
    {
        public int Num;
    }
}
