/*
 * Hooks the current AppDomain's AssemblyResolve event to OnAssemblyResolve once, alongside a
 * static cache table and a helper that reduces a full assembly name to its simple name.
 */
using System;
using System.Collections;

namespace SelneDex.AssemblyLoading
{
    internal partial class AssemblyResolver
    {
        //-----------------------------------------------
        //程序集解析加载
        //-----------------------------------------------
        private static Hashtable assemblyCache = new Hashtable();
        private static bool isRegistered;
        private static string GetShortAssemblyName(string fullName)
        {
            string text = fullName.Trim();
            int num = text.IndexOf(',');
            if (num >= 0)
            {
                text = text.Substring(0, num);
            }
            return text;
        }

        internal static void RegisterResolver()
        {
            // The flag means repeat calls never add a second handler.
            if (!isRegistered)
            {
                isRegistered = true;
                AppDomain currentDomain = AppDomain.CurrentDomain;
                currentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            }
        }
    }
}
