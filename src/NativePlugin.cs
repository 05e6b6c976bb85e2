/*
 * Exposes a localization integer that callers can set directly; GetLocalize returns its current
 * value, 0 by default.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public static class NativePlugin {
    [DllImport("__Internal")] static extern int _getLocalize();

    public static int GetLocalize()
    {
        return localizeDbg;
    }

    public static int localizeDbg = 0;
}
