/*
 * Declares an Initialize entry point and instance and static constructors, all with empty bodies,
 * so calling any of them has no effect.
 */
using System.Runtime.CompilerServices;
namespace Bootstrap
{
  class Initializer
  {
    private static bool initialized;
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Initializer()
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    static Initializer()
    {
    }
  }
}
