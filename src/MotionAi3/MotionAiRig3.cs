/*
 * Exposes a camera crane built from nested transforms as plain numeric channels. Each property
 * reads or writes one component of its transform. Assigning to the returned position or euler
 * Vector3 would not change the transform, so every setter copies the vector, edits one axis and
 * assigns it back. MotionAiSystem3 writes to these channels and then reads them back.
 */
using UnityEngine;

namespace VirtualStudio3.MotionAi3
{
    public class MotionAiRig3 : MonoBehaviour
    {
        [SerializeField] private Transform _dollyTransform;
        [SerializeField] private Transform _liftTransform;
        [SerializeField] private Transform _turnTransform;
        [SerializeField] private Transform _tiltTransform;
        [SerializeField] private Transform _boomTransform;
        [SerializeField] private Transform _headTransform;

        /// <summary>
        /// Dolly uses world position, while the other channels use local values relative to their
        /// parent transforms.
        /// </summary>
        public float dollyX
        {
            get => _dollyTransform.position.x;
            set
            {
                var p = _dollyTransform.position;
                p.x = value;
                _dollyTransform.position = p;
            }
        }

        public float dollyZ
        {
            get => _dollyTransform.position.z;
            set
            {
                var p = _dollyTransform.position;
                p.z = value;
                _dollyTransform.position = p;
            }
        }

        public float lift
        {
            get => _liftTransform.localPosition.y;
            set
            {
                var p = _liftTransform.localPosition;
                p.y = value;
                _liftTransform.localPosition = p;
            }
        }

        /// <summary>
        /// The getter returns Unity's normalized local euler angle, so setting -15 reads back as
        /// 345. The same applies to tilt.
        /// </summary>
        public float turn
        {
            get => _turnTransform.localEulerAngles.y;
            set
            {
                var r = _turnTransform.localEulerAngles;
                r.y = value;
                _turnTransform.localEulerAngles = r;
            }
        }

        public float tilt
        {
            get => _tiltTransform.localEulerAngles.x;
            set
            {
                var r = _tiltTransform.localEulerAngles;
                r.x = value;
                _tiltTransform.localEulerAngles = r;
            }
        }

        public float boomLength
        {
            // Reads the negated local z. The setter clears the local offset and then moves along
            // world -Z by value, so with an unrotated parent, setting 3 reads back 3.
            get => -_boomTransform.localPosition.z;
            set
            {
                _boomTransform.localPosition = Vector3.zero;
                _boomTransform.Translate(Vector3.back * value, Space.World);
            }
        }

        public Vector3 headPosition => _headTransform.position;
        public Quaternion headRotation => _headTransform.rotation;

        /// <summary>
        /// Draws the crane in the Scene view every frame, from dolly to lift to head.
        /// </summary>
        void Update()
        {
            Debug.DrawLine(_dollyTransform.position, _liftTransform.position, Color.yellow);
            Debug.DrawLine(_liftTransform.position, _headTransform.position, Color.yellow);
        }
    }
}
