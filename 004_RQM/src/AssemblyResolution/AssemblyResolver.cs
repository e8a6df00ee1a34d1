/*
 * Subscribes an assembly-resolve handler to the current application domain once, using a static
 * flag as the guard, and reduces assembly display names to their simple name.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
namespace AssemblyResolution
{
  partial class AssemblyResolver
  {
    private static Hashtable cache = new Hashtable();

    private static bool registered = false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RegisterResolver()
    {
      // Without this check, a second call would add the handler again, and it would then run twice
      // for each resolve request.
      if (registered)
      {
        return;
      }
      registered = true;
      AppDomain currentDomain = AppDomain.CurrentDomain;
      currentDomain.AssemblyResolve += OnAssemblyResolve;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetSimpleName(string e)
    {
      string text = e.Trim();
      int num = text.IndexOf(',');
      if (num >= 0)
      {
        text = text.Substring(0, num);
      }
      return text;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyResolver()
    {
    }
  }
}
