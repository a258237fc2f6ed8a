/*
 * Scans a directory for module assemblies, creates an instance of each concrete type implementing
 * IModule, keeps it in a list and announces each stage through events. Exceptions passed to
 * RaiseException are written to error.log only after BeginLoadModule has subscribed the logger.
 * Dispose disposes every loaded module and then closes the log, so it belongs after loading.
 */
namespace ModEngine
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    public class Core
    {
        public delegate void ExceptionArgHandler(Exception e, string message);
        public delegate void NoArgsHandler();
        public delegate void StringArgHandler(string arg1);
        public delegate void moduleArgsHandler(IModule module);
        /// <summary>
        /// Each event starts with an empty handler, so it can be invoked without a null check even
        /// when nobody subscribed.
        /// </summary>
        public event StringArgHandler BeginLoadModuleEvent = delegate(string filePath) { };
        public event moduleArgsHandler LoadModuleEvent = delegate(IModule module) { };
        public event NoArgsHandler EndLoadModuleEvent = delegate() { };
        public event ExceptionArgHandler RaiseExceptionEvent = delegate(Exception e, string EventName) { };

        /// <summary>
        /// Opened in append mode when the object is constructed, and closed by Dispose.
        /// </summary>
        private volatile StreamWriter logError = new StreamWriter("error.log", true);
        private List<IModule> modules = new List<IModule>();

        public void RaiseException(Exception e, String EventName)
        {
            RaiseExceptionEvent(e, EventName);
        }

        private void onRaiseException(Exception e, string EventName)
        {
            // The lock keeps the two lines of one entry together when several threads report at
            // once.
            lock (logError)
            {
                logError.WriteLine("{0} {1}", EventName, DateTime.Now.ToLongTimeString());
                logError.WriteLine("{0}", e);
            }
        }

        public void BeginLoadModule(string fileName)
        {
            #region Event create
            // Subscribes once, however many times this is called.
            RaiseExceptionEvent -= new ExceptionArgHandler(onRaiseException);
            RaiseExceptionEvent += new ExceptionArgHandler(onRaiseException);
            #endregion Event create

            BeginLoadModuleEvent(fileName);

            // The argument is treated as a directory path; if it does not exist, nothing loads but
            // the begin and end events still fire.
            DirectoryInfo dirModules = new DirectoryInfo(fileName);

            if (dirModules.Exists)
            {
                foreach (var file in dirModules.GetFiles("*.Mod.dll"))
                {
                    Assembly moduleAssembly = Assembly.LoadFile(file.FullName);
                    Type[] moduleTypes = moduleAssembly.GetTypes();

                    foreach (var subType in moduleTypes)
                    {
                        // Matches by interface name only, skips interfaces and abstract classes,
                        // and the type needs a public parameterless constructor.
                        if (subType.GetInterface("IModule") != null && !subType.IsAbstract)
                        {
                            IModule m = (IModule)Activator.CreateInstance(subType);
                            modules.Add(m);
                            // The module is already in the list when subscribers hear about it.
                            LoadModuleEvent(m);
                        }
                    }
                }
            }

            EndLoadModuleEvent();
        }

        public void Dispose()
        {
            foreach (IModule module in modules)
            {
                try
                {
                    module.Dispose();
                }
                catch (Exception e)
                {
                    // A failing module is logged and the loop continues with the rest.
                    RaiseException(e, "Dispose");
                }
            }

            // Closed last, so failures from module disposal above can still be logged.
            logError.Close();
        }
    }
}
