// Stand-in for UnityEngine.Quaternion (Unity engine, not available here): rotations with Unity's
// Euler convention (degrees; rotate about Z, then X, then Y).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        // Angles in degrees, each in [0, 360). The inverse of Euler: x comes from the Y-Z plane tilt,
        // and when x is at +-90 degrees (gimbal lock) z is set to 0 and the whole turn goes to y.
        public Vector3 eulerAngles
        {
            get
            {
                double qx = x;
                double qy = y;
                double qz = z;
                double qw = w;
                double norm = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
                if (norm == 0.0)
                {
                    return Vector3.zero;
                }
                qx /= norm;
                qy /= norm;
                qz /= norm;
                qw /= norm;

                // Elements of the rotation matrix R = Ry * Rx * Rz (row, column).
                double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
                double m02 = 2.0 * (qx * qz + qw * qy);
                double m10 = 2.0 * (qx * qy + qw * qz);
                double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
                double m12 = 2.0 * (qy * qz - qw * qx);
                double m20 = 2.0 * (qx * qz - qw * qy);
                double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);

                double cosX = Math.Sqrt(m10 * m10 + m11 * m11);
                double ax = Math.Atan2(-m12, cosX);
                double ay;
                double az;
                if (cosX > 1e-5)
                {
                    ay = Math.Atan2(m02, m22);
                    az = Math.Atan2(m10, m11);
                }
                else
                {
                    ay = Math.Atan2(-m20, m00);
                    az = 0.0;
                }
                return new Vector3(WrapDegrees(ax), WrapDegrees(ay), WrapDegrees(az));
            }
            set
            {
                this = Euler(value.x, value.y, value.z);
            }
        }

        private static float WrapDegrees(double radians)
        {
            double degrees = radians * (180.0 / Math.PI);
            degrees = degrees % 360.0;
            if (degrees < 0.0)
            {
                degrees += 360.0;
            }
            float result = (float)degrees;
            if (result >= 360f)
            {
                result = 0f;
            }
            return result;
        }

        // Same rotation as AngleAxis(z, forward), then AngleAxis(x, right), then AngleAxis(y, up):
        // q = qY * qX * qZ.
        public static Quaternion Euler(float x, float y, float z)
        {
            double toHalfRadians = Math.PI / 360.0;
            double sx = Math.Sin(x * toHalfRadians);
            double cx = Math.Cos(x * toHalfRadians);
            double sy = Math.Sin(y * toHalfRadians);
            double cy = Math.Cos(y * toHalfRadians);
            double sz = Math.Sin(z * toHalfRadians);
            double cz = Math.Cos(z * toHalfRadians);
            return new Quaternion(
                (float)(sx * cy * cz + cx * sy * sz),
                (float)(cx * sy * cz - sx * cy * sz),
                (float)(cx * cy * sz - sx * sy * cz),
                (float)(cx * cy * cz + sx * sy * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        // a * b rotates by b first, then by a.
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        // Rotates the point (assumes a unit quaternion).
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float xx = q.x * q.x;
            float yy = q.y * q.y;
            float zz = q.z * q.z;
            float xy = q.x * q.y;
            float xz = q.x * q.z;
            float yz = q.y * q.z;
            float wx = q.w * q.x;
            float wy = q.w * q.y;
            float wz = q.w * q.z;
            return new Vector3(
                (1f - 2f * (yy + zz)) * v.x + 2f * (xy - wz) * v.y + 2f * (xz + wy) * v.z,
                2f * (xy + wz) * v.x + (1f - 2f * (xx + zz)) * v.y + 2f * (yz - wx) * v.z,
                2f * (xz - wy) * v.x + 2f * (yz + wx) * v.y + (1f - 2f * (xx + yy)) * v.z);
        }

        // Equals is exact, as in Unity.
        public override bool Equals(object other)
        {
            if (!(other is Quaternion))
            {
                return false;
            }
            Quaternion q = (Quaternion)other;
            return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z, w);
        }
    }
}
