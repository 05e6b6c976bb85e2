/*
 * Stand-in for the Firebase Analytics SDK adapter (no network): it prints each event with its
 * parameters.
 */
using System.Text;
using Belravio;
using UnityEngine;

public class FirebaseAnalyticsModule : IAnalyticsModule
{
    public void Initialize()
    {
        Debug.Log("[Firebase Analytics stand-in] started");
    }

    public void LogEvent(string name, AnalyticsParameter[] parameters)
    {
        var line = new StringBuilder("[Firebase Analytics stand-in] event ").Append(name);
        if (parameters != null && parameters.Length > 0)
        {
            line.Append(" (");
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i > 0)
                {
                    line.Append(", ");
                }

                AnalyticsParameter p = parameters[i];
                line.Append(p == null ? "null" : p.Name + "=" + p.Value);
            }

            line.Append(")");
        }

        Debug.Log(line.ToString());
    }
}
