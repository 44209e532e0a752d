/*
 * Inspector bundle of three counter materials (top, body and foot) that
 * StudioModel.SetCounterMaterialsIndex applies to the selected counter.
 */
using UnityEngine;

namespace VirtualStudio.Studio
{
    public class StudioMaterialGroup : MonoBehaviour
    {
        [Header("Counter Materials")]
        public Material counterTop;
        public Material counterBody;
        public Material counterFoot;
    }
}
