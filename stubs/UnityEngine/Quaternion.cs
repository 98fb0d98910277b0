// Stand-in for the Unity engine: a rotation, kept as Euler angles (the game only turns sprites about z).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion
    {
        /// <summary>
        /// Euler angles stand in for Unity's four components, so * adds the angles per axis. That
        /// matches Unity only for turns about one axis.
        /// </summary>
        private Vector3 _euler;

        public static Quaternion identity { get { return new Quaternion(); } }

        public Vector3 eulerAngles
        {
            get { return _euler; }
            set { _euler = new Vector3(Mathf.Repeat(value.x, 360f), Mathf.Repeat(value.y, 360f), Mathf.Repeat(value.z, 360f)); }
        }

        public static Quaternion Euler(Vector3 euler) { return new Quaternion { eulerAngles = euler }; }
        public static Quaternion Euler(float x, float y, float z) { return Euler(new Vector3(x, y, z)); }
        public static Quaternion AngleAxis(float angle, Vector3 axis) { return Euler(axis * angle); }
        public static Quaternion Inverse(Quaternion q) { return Euler(-q._euler); }
        public static Quaternion operator *(Quaternion a, Quaternion b) { return Euler(a._euler + b._euler); }
        public static bool operator ==(Quaternion a, Quaternion b) { return a._euler == b._euler; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
        public override bool Equals(object other) { return other is Quaternion && this == (Quaternion)other; }
        public override int GetHashCode() { return _euler.GetHashCode(); }
    }
}
