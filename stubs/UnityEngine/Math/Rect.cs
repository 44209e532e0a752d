// Stand-in for UnityEngine.Rect (Unity engine, not available here): an axis-aligned 2D rectangle
// given by its corner (x, y) and its width and height.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float x
        {
            get { return _x; }
            set { _x = value; }
        }

        public float y
        {
            get { return _y; }
            set { _y = value; }
        }

        public float width
        {
            get { return _width; }
            set { _width = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        // Setting a side keeps the opposite side where it is.
        public float xMin
        {
            get { return _x; }
            set
            {
                float oldXMax = xMax;
                _x = value;
                _width = oldXMax - _x;
            }
        }

        public float xMax
        {
            get { return _x + _width; }
            set { _width = value - _x; }
        }

        public float yMin
        {
            get { return _y; }
            set
            {
                float oldYMax = yMax;
                _y = value;
                _height = oldYMax - _y;
            }
        }

        public float yMax
        {
            get { return _y + _height; }
            set { _height = value - _y; }
        }

        // Inside when xMin <= x < xMax and yMin <= y < yMax.
        public Vector2 center
        {
            get { return new Vector2(_x + _width / 2f, _y + _height / 2f); }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }
    }
}
