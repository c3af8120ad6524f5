// Stand-in for the engine (Unity): Quaternion, a rotation.
using System;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 0.000001F;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0F, 0F, 0F, 1F); } }

        // Degrees, each in 0..360, for the engine's order: z first, then x, then y.
        public Vector3 eulerAngles
        {
            // This property only has a getter. Unity also lets eulerAngles be assigned, which
            // rebuilds the rotation from the angles.
            get { return MakePositive(ToEulerRad(this) * Mathf.Rad2Deg); }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Mathf.Deg2Rad * 0.5, hy = y * Mathf.Deg2Rad * 0.5, hz = z * Mathf.Deg2Rad * 0.5;
            float cX = (float)Math.Cos(hx), sX = (float)Math.Sin(hx);
            float cY = (float)Math.Cos(hy), sY = (float)Math.Sin(hy);
            float cZ = (float)Math.Cos(hz), sZ = (float)Math.Sin(hz);
            return new Quaternion(
                cY * sX * cZ + sY * cX * sZ,
                sY * cX * cZ - cY * sX * sZ,
                cY * cX * sZ - sY * sX * cZ,
                cY * cX * cZ + sY * sX * sZ);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag <= 0.000001F) return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half) / mag;
            return new Quaternion(s * axis.x, s * axis.y, s * axis.z, (float)Math.Cos(half));
        }

        /// <summary>
        /// Here upwards must always be passed. Unity also offers LookRotation(forward) on its own,
        /// taking Vector3.up as upwards.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = forward.magnitude;
            if (mag < Vector3.kEpsilon) return identity; // the engine logs "Look rotation viewing vector is zero"
            Vector3 zAxis = forward / mag;
            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            float xMag = xAxis.magnitude;
            if (xMag >= Vector3.kEpsilon)
            {
                xAxis /= xMag;
                Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
                if (Math.Abs(yAxis.sqrMagnitude - 1F) < 0.000001F)
                    return FromMatrix(xAxis.x, yAxis.x, zAxis.x, xAxis.y, yAxis.y, zAxis.y, xAxis.z, yAxis.z, zAxis.z);
            }
            return FromToRotationCore(Vector3.forward, zAxis); // upwards is parallel to forward
        }

        public static Quaternion Inverse(Quaternion rotation) { return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w); }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        static Quaternion Normalized(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        // The engine's from-to rotation matrix (Moller-Hughes) for unit vectors, turned into a quaternion.
        static Quaternion FromToRotationCore(Vector3 from, Vector3 to)
        {
            Vector3 v = Vector3.Cross(from, to);
            float e = Vector3.Dot(from, to);
            if (e > 1F - kEpsilon) return identity;
            if (e < -1F + kEpsilon)
            {
                Vector3 left = new Vector3(0F, from.z, -from.y);
                if (Vector3.Dot(left, left) < kEpsilon) left = new Vector3(-from.z, 0F, from.x);
                left /= (float)Math.Sqrt(Vector3.Dot(left, left));
                Vector3 up = Vector3.Cross(left, from);
                float m00 = -from.x * from.x + up.x * up.x - left.x * left.x;
                float m01 = -from.x * from.y + up.x * up.y - left.x * left.y;
                float m02 = -from.x * from.z + up.x * up.z - left.x * left.z;
                float m11 = -from.y * from.y + up.y * up.y - left.y * left.y;
                float m12 = -from.y * from.z + up.y * up.z - left.y * left.z;
                float m22 = -from.z * from.z + up.z * up.z - left.z * left.z;
                return FromMatrix(m00, m01, m02, m01, m11, m12, m02, m12, m22);
            }
            float h = (1F - e) / Vector3.Dot(v, v);
            float hvx = h * v.x, hvz = h * v.z, hvxy = hvx * v.y, hvxz = hvx * v.z, hvyz = hvz * v.y;
            return FromMatrix(
                e + hvx * v.x, hvxy - v.z, hvxz + v.y,
                hvxy + v.z, e + h * v.y * v.y, hvyz - v.x,
                hvxz - v.y, hvyz + v.x, e + hvz * v.z);
        }

        // Rotation matrix (row-major, mRC = row R, column C) to a unit quaternion, as the engine does it.
        static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
        {
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0F)
            {
                float root = (float)Math.Sqrt(trace + 1F);
                q.w = 0.5F * root;
                root = 0.5F / root;
                q.x = (m21 - m12) * root;
                q.y = (m02 - m20) * root;
                q.z = (m10 - m01) * root;
            }
            else
            {
                float[,] m = { { m00, m01, m02 }, { m10, m11, m12 }, { m20, m21, m22 } };
                int i = 0;
                if (m11 > m00) i = 1;
                if (m22 > m[i, i]) i = 2;
                int j = (i + 1) % 3, k = (j + 1) % 3;
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1F);
                float[] v = new float[3];
                v[i] = 0.5F * root;
                root = 0.5F / root;
                q.w = (m[k, j] - m[j, k]) * root;
                v[j] = (m[j, i] + m[i, j]) * root;
                v[k] = (m[k, i] + m[i, k]) * root;
                q.x = v[0]; q.y = v[1]; q.z = v[2];
            }
            return Normalized(q);
        }

        static Vector3 ToEulerRad(Quaternion q)
        {
            float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
            float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
            float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
            float m00 = 1F - 2F * (yy + zz), m01 = 2F * (xy - wz), m02 = 2F * (xz + wy);
            float m10 = 2F * (xy + wz), m11 = 1F - 2F * (xx + zz), m12 = 2F * (yz - wx);
            float m22 = 1F - 2F * (xx + yy);
            if (m12 < 0.999F)
            {
                if (m12 > -0.999F)
                    return new Vector3((float)Math.Asin(-m12), (float)Math.Atan2(m02, m22), (float)Math.Atan2(m10, m11));
                return new Vector3(Mathf.PI * 0.5F, (float)Math.Atan2(m01, m00), 0F);
            }
            return new Vector3(-Mathf.PI * 0.5F, (float)Math.Atan2(-m01, m00), 0F);
        }

        static Vector3 MakePositive(Vector3 euler)
        {
            const float negativeFlip = -0.0001F * Mathf.Rad2Deg;
            const float positiveFlip = 360.0F + negativeFlip;
            if (euler.x < negativeFlip) euler.x += 360.0F; else if (euler.x > positiveFlip) euler.x -= 360.0F;
            if (euler.y < negativeFlip) euler.y += 360.0F; else if (euler.y > positiveFlip) euler.y -= 360.0F;
            if (euler.z < negativeFlip) euler.z += 360.0F; else if (euler.z > positiveFlip) euler.z -= 360.0F;
            return euler;
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2F, y = rotation.y * 2F, z = rotation.z * 2F;
            float xx = rotation.x * x, yy = rotation.y * y, zz = rotation.z * z;
            float xy = rotation.x * y, xz = rotation.x * z, yz = rotation.y * z;
            float wx = rotation.w * x, wy = rotation.w * y, wz = rotation.w * z;
            return new Vector3(
                (1F - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1F - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1F - (xx + yy)) * point.z);
        }

        // Like the engine: q and -q (the same rotation) are not ==.
        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1.0F - kEpsilon; }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
        public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

        public override string ToString()
        {
            return "(" + NumberText.Of(x, "F1") + ", " + NumberText.Of(y, "F1") + ", " + NumberText.Of(z, "F1") + ", " + NumberText.Of(w, "F1") + ")";
        }
    }
}
