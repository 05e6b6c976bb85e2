/*
 * Base class of the service managers (ads, analytics, purchases, push, attribution). Each manager
 * is a MonoBehaviour on its own GameObject kept across scene loads, reached through the static
 * Instance. A manager's Initialize calls CreateInstance, which replaces any earlier instance.
 */
using UnityEngine;

namespace Belravio
{
    /// <summary>
    /// マネージャーの基底クラス。T.Instance と ManagerBase&lt;T&gt;.Instance は同じオブジェクト。
    /// </summary>
    public abstract class ManagerBase<T> : MonoBehaviour where T : ManagerBase<T>
    {
        private static T _instance;

        /// <summary> 現在のインスタンス（Initialize前はnull） </summary>
        public static T Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Makes a GameObject named after the manager, adds the manager to it, keeps it across
        /// scene loads and makes it the Instance. An earlier instance is released and destroyed.
        /// </summary>
        protected static T CreateInstance()
        {
            T old = _instance;
            _instance = null;
            if (!ReferenceEquals(old, null))
            {
                old.Release();
                // Unity's == is false for an object that is already destroyed.
                if (old != null)
                {
                    Destroy(old.gameObject);
                }
            }

            var go = new GameObject(typeof(T).Name);
            T manager = go.AddComponent<T>();
            DontDestroyOnLoad(go);
            _instance = manager;
            return manager;
        }

        /// <summary>
        /// Called on the old instance when Initialize replaces it: drop the module's events and
        /// anything pending.
        /// </summary>
        protected virtual void Release()
        {
        }
    }
}
