// Stand-in for UnityEngine.AnimationCurve (Unity engine, not available here): keys sorted by time,
// cubic Hermite between keys and the first/last value held outside them (no wrap modes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        private void SetKeys(Keyframe[] keys)
        {
            _keys.Clear();
            if (keys == null)
            {
                return;
            }
            // Insertion keeps keys with equal times in their given order.
            foreach (Keyframe key in keys)
            {
                int index = _keys.Count;
                while (index > 0 && _keys[index - 1].time > key.time)
                {
                    index--;
                }
                _keys.Insert(index, key);
            }
        }

        // Before the first key the first value, after the last key the last value, and between keys
        // the cubic Hermite using the left key's outTangent and the right key's inTangent (slopes per
        // unit of time). An infinite tangent holds the left value (stepped). No keys gives 0.
        public float Evaluate(float time)
        {
            int count = _keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            if (time >= _keys[count - 1].time)
            {
                return _keys[count - 1].value;
            }

            int right = 1;
            while (_keys[right].time <= time)
            {
                right++;
            }
            Keyframe k0 = _keys[right - 1];
            Keyframe k1 = _keys[right];

            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }

            float duration = k1.time - k0.time;
            float s = (time - k0.time) / duration;
            float s2 = s * s;
            float s3 = s2 * s;
            float m0 = k0.outTangent * duration;
            float m1 = k1.inTangent * duration;

            return (2f * s3 - 3f * s2 + 1f) * k0.value
                + (s3 - 2f * s2 + s) * m0
                + (-2f * s3 + 3f * s2) * k1.value
                + (s3 - s2) * m1;
        }

        // A straight line from (timeStart, valueStart) to (timeEnd, valueEnd): all tangents are its slope.
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, slope, slope),
                new Keyframe(timeEnd, valueEnd, slope, slope));
        }

        // An S-curve from (timeStart, valueStart) to (timeEnd, valueEnd) with flat tangents.
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
