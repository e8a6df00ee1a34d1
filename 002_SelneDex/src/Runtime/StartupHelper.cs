/*
 * Holds the Initialize hook that RetryConnector's constructor calls; its body is empty.
 */
namespace SelneDex.Runtime
{
    class StartupHelper
    {
        private static bool initialized = false;
        internal static void Initialize()
        {
        }
    }
}
