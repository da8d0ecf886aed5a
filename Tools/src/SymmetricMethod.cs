namespace Tools
{
    /// <summary>
    /// 本地缓存文本的对称加解密
    /// </summary>
    public class SymmetricMethod
    {
        private readonly EnciphermentUtils.EnciphermentUtils mUtils = new EnciphermentUtils.EnciphermentUtils();

        public string Encrypto(string source)
        {
            return mUtils.encStringPlusBase64(source);
        }

        /// <summary>
        /// 解密；无效输入返回 null
        /// </summary>
        public string Decrypto(string source)
        {
            return mUtils.decStringPlusBase64(source);
        }
    }
}
