using UnityEngine;
using VirtualStudio3.Timing3;

namespace VirtualStudio3.Debugging
{
    /// <summary>
    /// This is the debug class of the API
    /// </summary>
    public class DebugSystem3 : MonoBehaviour
    {
        public bool _debugEvents = true;

        private static DebugSystem3 _instance;
        private void Awake()
        {
            // Make a static reference to the debugger instance
            _instance = this;
        }

        /// <summary>
        /// Throws a NullReferenceException if read before any DebugSystem3 has run Awake.
        /// </summary>
        public static bool debugEvents =>  _instance._debugEvents;
    }
}
