// Stand-in for the game's script host API (v2), written for this project from Main.cs's calls: not
// the real thing. See README.md.
using System;

namespace GTA.Math
{
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float DistanceTo(Vector3 position)
        {
            Vector3 d = this - position;
            return (float)System.Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);
        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() * 31 ^ Z.GetHashCode() * 17;
        /// <summary>
        /// Writes up to four decimals in invariant culture, as 1.5, 2, 3; the library writes X:1.5
        /// Y:2 Z:3 in the current culture.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"{X:0.####}, {Y:0.####}, {Z:0.####}");
    }
}
