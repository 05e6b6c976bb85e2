/*
 * Plain (non-MonoBehaviour) singleton: Instance is made on first use and Setup runs once on it
 * before it is handed out. If Setup throws, no instance is kept and the next access tries again.
 */
namespace Belravio
{
    /// <summary>
    /// シングルトン基底クラス。初回アクセス時に生成してSetupを呼ぶ。
    /// </summary>
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    var instance = new T();
                    instance.Setup();
                    _instance = instance;
                }

                return _instance;
            }
        }

        /// <summary> 生成直後に一度だけ呼ばれる初期化処理 </summary>
        protected virtual void Setup()
        {
        }
    }
}
