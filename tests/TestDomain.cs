using System;
using System.IO;
using System.Reflection;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace BELLETO.Tests
{
    internal static class TestDomain
    {
        /// <summary>
        /// The client builds its file paths as AppDomain.BaseDirectory + "Configure\\…", as .NET Framework's base
        /// directory ends in a separator. Under Mono the test runner's domain gets its base without one: it is given
        /// one here, before any test runs, so that the settings shipped beside the tests are the ones read.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void EndBaseDirectoryWithSeparator()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                return;
            var setup = (AppDomainSetup)typeof(AppDomain)
                .GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(AppDomain.CurrentDomain);
            setup.ApplicationBase = baseDirectory + Path.DirectorySeparatorChar;
        }
    }
}
