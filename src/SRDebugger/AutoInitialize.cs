/*
 * Initializes SRDebug at runtime load, but only when its settings have it enabled and set to
 * auto-load.
 */
using UnityEngine;

namespace SRDebugger
{
    public static class AutoInitialize
    {
        #pragma warning disable 0618
		[RuntimeInitializeOnLoadMethod]
		public static void OnLoad()
        {
#pragma warning restore 0618
            if (Settings.Instance.IsEnabled && Settings.Instance.AutoLoad)
            {
                SRDebug.Init();
            }
        }
    }
}
