/*
 * Holds a target object array for one centre of interest, indexed by view size value.
 */
using UnityEngine;

namespace VirtualStudio3.MotionAi3
{
    public class MotionViewTarget3 : MonoBehaviour
    {
        public GameObject[] targets;
    }
}
