// Stand-in for the engine (Unity): Bounds, an axis-aligned box (center and extents).
using System;

namespace UnityEngine
{
    /// <summary>
    /// No == or != is defined, unlike Unity's Bounds, so two boxes are compared only through
    /// Equals.
    /// </summary>
    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5F; }

        /// <summary>
        /// These five are read-only here; in Unity each of center, size, extents, min and max can
        /// also be set.
        /// </summary>
        public Vector3 center { get { return m_Center; } }
        public Vector3 size { get { return m_Extents * 2.0F; } }
        public Vector3 extents { get { return m_Extents; } }
        public Vector3 min { get { return m_Center - m_Extents; } }
        public Vector3 max { get { return m_Center + m_Extents; } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5F;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        public void Expand(float amount)
        {
            amount *= 0.5F;
            m_Extents += new Vector3(amount, amount, amount);
        }

        public void Expand(Vector3 amount) { m_Extents += amount * 0.5F; }

        // Points on the faces count as inside.
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min, hi = max, blo = bounds.min, bhi = bounds.max;
            return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
        }

        // Slab test as the engine does it. distance is where the ray enters the box along
        // ray.direction (unit length); it is negative when the origin is inside the box, and
        // boxes wholly behind the origin are missed.
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0F;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 t = m_Center - ray.origin, d = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                float ti = i == 0 ? t.x : i == 1 ? t.y : t.z;
                float ei = i == 0 ? m_Extents.x : i == 1 ? m_Extents.y : m_Extents.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float f = 1.0F / di;
                float t0 = (ti + ei) * f, t1 = (ti - ei) * f;
                if (t0 < t1)
                {
                    if (t0 > tmin) tmin = t0;
                    if (t1 < tmax) tmax = t1;
                }
                else
                {
                    if (t1 > tmin) tmin = t1;
                    if (t0 < tmax) tmax = t0;
                }
                if (tmin > tmax || tmax < 0.0F) return false;
            }
            distance = tmin;
            return true;
        }

        public bool Equals(Bounds other) { return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents); }
        public override bool Equals(object other) { return other is Bounds b && Equals(b); }
        public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }

        public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
    }
}
