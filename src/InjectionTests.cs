/*
 * Placeholder patch entry point that installs nothing.
 */
using HarmonyLib;

namespace ItemSystem
{
    
    public class InjectionTests
    {
        public static void injectMethods(Harmony harmonyInstance)
        {
        }
    }
}
