/*
 * Angle, distance and random-number helpers built on System.Math and one shared System.Random,
 * which Extensions.Shuffle also uses. Directions are in degrees, with 0 pointing along +y and 90
 * along +x. GetDx and GetDy turn a direction and speed into velocity components, and GetDir and
 * GetSpeed turn the components back.
 */
using System;

namespace Galrovio
{
    public static class Math2
    {
        public static Random random = new Random();

        /// <summary>
        /// dir=0 gives cos(-90°)=0, so dx=0, and dir=90 gives cos(0)=1, so dx=speed.
        /// </summary>
        public static float GetDx(float dir, float speed)
        {
            float subtract = dir - 90;
            float modAngle = subtract/180 * (float)Math.PI;
            var result = (float)Math.Cos(modAngle);
            result *= speed;

            return result;
        }

        public static float GetDy(float dir, float speed)
        {
            float subtract = dir - 90;
            float modAngle = subtract/180 * (float)Math.PI;
            // The sine is negated so that dir=0 gives dy=+speed and dir=90 gives dy=0.
            var result = (float)-Math.Sin(modAngle);
            result *= speed;
		
            return result;
        }

        public static float GetDir(float dx, float dy)
        {
            // Inverse of GetDx and GetDy: (dx,dy)=(0,1) gives atan2 of 90° and a result of 0, and
            // (1,0) gives 90. Results range from -90 to 270.
            var angle = (float)Math.Atan2(dy, dx);
            float answer = -(angle / (float)Math.PI * 180) + 90;
		
            return answer;
        }

        public static float GetSpeed(float dx, float dy)
        {
            return (float)Math.Sqrt((dx * dx) + (dy * dy));
        }

        /// <summary>
        /// Drops z, so two points that differ only in depth are 0 apart.
        /// </summary>
        public static float GetDistance(UnityEngine.Vector3 v1, UnityEngine.Vector3 v2)
        {
            return (GetDistance(new UnityEngine.Vector2(v1.x,v1.y), new UnityEngine.Vector2(v2.x,v2.y)));
        }

        public static float GetDistance(UnityEngine.Vector2 v1, UnityEngine.Vector2 v2)
        {
            UnityEngine.Vector2 v = new UnityEngine.Vector2(v1.x - v2.x, v1.y - v2.y);

            double d1 = Math.Pow(v.x, 2);
            double d2 = Math.Pow(v.y, 2);
            double d3 = d1 + d2;

            var result = (float)Math.Sqrt(d3);

            return result;
        }

        /// <summary>
        /// percentage is on a 0–100 scale. Random()*100 lies in [0, 100), so 0 never returns true
        /// and 100 or more always returns true.
        /// </summary>
        public static bool PercentChance(float percentage)
        {
            if (percentage > Random() * 100)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static float Random()
        {
            var result = (float)random.NextDouble();

            return result;
        }

        /// <summary>
        /// Zero counts as positive and returns 1.
        /// </summary>
        public static int IsPositive(float num)
        {
            if (num >= 0)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// The result lies in [min, max). When min is greater than max, it falls in (max, min].
        /// </summary>
        public static float NumberBetween(float min, float max)
        {
            float result = Random() * (max - min);
            result += min;
            return result;
        }

        /// <summary>
        /// Adding 1 to max before flooring makes max inclusive: IntegerBetween(2,5) draws from
        /// [2,6) and floors to 2, 3, 4 or 5. Math.Floor is used rather than an int cast so that
        /// negatives round down, for example -1.5 becomes -2.
        /// </summary>
        public static int IntegerBetween(float min, float max)
        {
            if (min > max)
            {
                min = min + 1;
            }
            else
            {
                max = max + 1;
            }
			
            float result = NumberBetween(min, max);
			
            result = (float)Math.Floor(result);
			
            int resultInt = (int)result;
			
            return resultInt;
        }

        public static bool FlipBool(bool theBool)
        {
            return !theBool;
        }
    }
}
