/*
 * Masks int values in memory with a key chosen each run: EncryptInt XORs with the key and adds a
 * constant, and DecryptInt subtracts the constant and XORs again. Values masked in one run cannot
 * be read back in another.
 */
namespace GOLib.Tool
{
    using System;

    /// <summary>
    /// 内存中的数值加密（防内存修改器搜索），密钥每次运行随机
    /// </summary>
    public static class SecurityTool
    {
        /// <summary>
        /// Random.Next(1, int.MaxValue) gives a key from 1 to int.MaxValue - 1.
        /// </summary>
        private static readonly int key = new Random().Next(1, int.MaxValue);

        public static int EncryptInt(int value)
        {
            // The unchecked wrap keeps the round trip exact for every int, including int.MaxValue.
            return unchecked((value ^ key) + 0x5A17);
        }

        public static int DecryptInt(int value)
        {
            return unchecked(value - 0x5A17) ^ key;
        }
    }
}
