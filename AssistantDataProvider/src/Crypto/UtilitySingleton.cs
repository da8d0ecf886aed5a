/*
 * Provides a lazily created shared instance of this EnciphermentUtils subclass. GetInstance builds
 * it on the first call and returns that object afterwards.
 */
namespace Crypto
{
	internal class UtilitySingleton : EnciphermentUtils.EnciphermentUtils
	{
        public static UtilitySingleton instance;

        public static UtilitySingleton GetInstance()
        {
            if (instance == null)
            {
                return instance = new UtilitySingleton();
            }
            return instance;
        }
	}
}
