// Stand-in for the engine (Unity): Rect, a 2D rectangle (x, y, width, height).
using System;

namespace UnityEngine
{
    /// <summary>
    /// There is no == or != operator, unlike Unity's Rect, so rectangles can only be compared
    /// through Equals.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public bool Equals(Rect other) { return x == other.x && y == other.y && width == other.width && height == other.height; }
        public override bool Equals(object other) { return other is Rect r && Equals(r); }
        public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }

        public override string ToString()
        {
            return "(x:" + NumberText.Of(x, "F2") + ", y:" + NumberText.Of(y, "F2") + ", width:" + NumberText.Of(width, "F2") + ", height:" + NumberText.Of(height, "F2") + ")";
        }
    }
}
