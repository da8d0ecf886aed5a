using System;

namespace Tools
{
    /// <summary>
    /// 版本号比较，如 "2.1" 与 "2.0.3"
    /// </summary>
    public static class VersionComparer
    {
        /// <summary>
        /// 按 '.' 分段逐段比较：都是数字的段按数值比，否则按字符串比，缺的段算 0；
        /// 空的版本号最小。a 小于、等于、大于 b 时分别返回负数、0、正数
        /// </summary>
        public static int Compare(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            {
                return (string.IsNullOrEmpty(a) ? 0 : 1) - (string.IsNullOrEmpty(b) ? 0 : 1);
            }
            string[] partsA = a.Trim().Split('.');
            string[] partsB = b.Trim().Split('.');
            for (int i = 0; i < Math.Max(partsA.Length, partsB.Length); i++)
            {
                string partA = i < partsA.Length ? partsA[i] : "0";
                string partB = i < partsB.Length ? partsB[i] : "0";
                long numberA;
                long numberB;
                int result = long.TryParse(partA, out numberA) && long.TryParse(partB, out numberB)
                    ? numberA.CompareTo(numberB)
                    : string.CompareOrdinal(partA, partB);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }
    }
}
