/*
 * Conversions between Unity's Vector2 and Vector3, plus uniform scaling. ToVector2 drops z and
 * ToVector3 sets it to 0, so a round trip loses depth.
 */
using Galrovio;
using UnityEngine;

namespace Galrovio
{
    public static class VectorExtensions
    {
        public static Vector2 ToVector2(this Vector3 vec)
        {
            return new Vector2(vec.x, vec.y);
        }

        public static Vector3 ToVector3(this Vector2 vec)
        {
            return new Vector3(vec.x, vec.y, 0);
        }

        public static Vector2 MultiplyBy(this Vector2 vec, float multiplier)
        {
            return new Vector2(vec.x * multiplier, vec.y * multiplier);
        }

        public static Vector3 MultiplyBy(this Vector3 vec, float multiplier)
        {
            return new Vector3(vec.x * multiplier, vec.y * multiplier, vec.z * multiplier);
        }
    }
}
