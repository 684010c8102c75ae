namespace GOLib.Tool
{
    using System;

    /// <summary>
    /// 随机数
    /// </summary>
    public static class RandomTool
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// [min, max] 闭区间的整数
        /// </summary>
        public static int IntRange(int min, int max)
        {
            return max <= min ? min : random.Next(min, max + 1);
        }

        /// <summary>
        /// [min, max) 的整数
        /// </summary>
        public static int Int(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        /// <summary>
        /// [0, 1) 的小数
        /// </summary>
        public static float Float()
        {
            return (float)random.NextDouble();
        }

        /// <summary>
        /// [min, max) 的小数
        /// </summary>
        public static float Float(float min, float max)
        {
            return min + (max - min) * Float();
        }
    }
}
