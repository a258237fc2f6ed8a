/*
 * Static harness whose WriteLine delegate carries all output. Start hooks the engine's exception
 * and module events and loads modules from the current folder, and once module loading ends the
 * image scenario is run.
 */
using System;

using  Iris.Engine;

namespace Iris.UnitTest
{
    public class UnitTest
    {
        public delegate void WriteLineHandler(String message, params object[] arg);
        static public WriteLineHandler WriteLine;

        public static void Assert(bool condition, String message, params object[] arg)
        {
            // The prefix is joined before formatting, so Assert(false, "x {0}", "a") writes "[KO]x
            // a".
            WriteLine((condition ? "[OK]":"[KO]") +message, arg);
        }
        static void ExceptionRaised(Exception e, String message)
        {
            WriteLine("{0}", message);
            WriteLine("{0}", e.Message);
        }

        public static void Start()
        {
            WriteLine("Chargement des modules");
            SortCore.singleton.RaiseExceptionEvent += new ModEngine.Core.ExceptionArgHandler(ExceptionRaised);
            SortCore.singleton.LoadModuleEvent += new ModEngine.Core.moduleArgsHandler(ModuleLoaded);
            SortCore.singleton.EndLoadModuleEvent += new ModEngine.Core.NoArgsHandler(ModuleLoaded);
            SortCore.singleton.BeginLoadModule(@".\");
        }

        static void ModuleLoaded(ModEngine.IModule module)
        {
            WriteLine("\t - {0} {1}", module.getNameModule(), module.getVersion());
        }

        /// <summary>
        /// Overload attached to the end-of-loading event; the other one reports each module as it
        /// loads.
        /// </summary>
        static void ModuleLoaded()
        {
            Assert(true,"Modules chargés");
            ScenarioRunner t = new ScenarioRunner();
            t.Run();
        }
    }
}
