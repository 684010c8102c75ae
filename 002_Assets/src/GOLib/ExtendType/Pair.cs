/*
 * A two-value holder with public writable fields; ToString gives "(d1, d2)", for example (1004,
 * 5).
 */
namespace GOLib.ExtendType
{
    /// <summary>
    /// 一对数据
    /// </summary>
    [System.Serializable]
    public class Pair<T1, T2>
    {
        public T1 d1;
        public T2 d2;

        public Pair(T1 d1, T2 d2)
        {
            this.d1 = d1;
            this.d2 = d2;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", d1, d2);
        }
    }
}
