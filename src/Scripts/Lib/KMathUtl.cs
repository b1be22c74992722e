/*
 * Shares one System.Random among all callers. Setting a seed replaces it, so later draws repeat
 * for the same seed and the same call order.
 */
using System;

namespace XiaWorld
{
    //可设种子的随机数
    public static class KMathUtl
    {
        private static System.Random s_cRandom = new System.Random();

        public static void SetRandomSeed(int seed)
        {
            s_cRandom = new System.Random(seed);
        }

        //[min,max]
        public static float Random(float min, float max)
        {
            return min + (float)s_cRandom.NextDouble() * (max - min);
        }

        //[min,max)，max<=min时返回min
        public static int Random(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return s_cRandom.Next(min, max);
        }

        //正态分布(Box-Muller)：均值mean，标准差std
        public static float GetNumberInNormalDistribution(float mean, float std)
        {
            // Box-Muller transform. u1 is 1 minus NextDouble, so it lies in (0,1] and Log never
            // receives zero.
            double u1 = 1.0 - s_cRandom.NextDouble();
            double u2 = s_cRandom.NextDouble();
            double n = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
            return mean + (float)(n * std);
        }
    }
}
