/*
 * Shares SortCore.singleton among test classes through one xUnit collection fixture. The fixture
 * loads the modules found beside the test binary once, recording each module's name and the end
 * events while its handlers are attached. Helpers create fresh temporary folders and load a folder
 * synchronously by waiting for its end event. The module test loads a folder holding only a copy
 * of the test library, to check that an interface deriving from IModule is not taken for a module.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Iris.Engine;
using ModEngine;
using Xunit;

namespace Iris.Tests
{
    /// <summary>
    /// SortCore.singleton is shared: the modules are loaded once, by the program's own call, and
    /// every test runs in this one collection.
    /// </summary>
    public class ModulesFixture
    {
        public List<string> Loaded = new List<string>();
        public int Ends;

        public ModulesFixture()
        {
            // The handlers are detached as soon as BeginLoadModule returns, so Loaded and Ends
            // hold only what was raised during that call. The test below expects all three modules
            // and one end there.
            Core.moduleArgsHandler onLoad = (module) => Loaded.Add(module.getNameModule());
            Core.NoArgsHandler onEnd = () => Ends++;
            SortCore.singleton.LoadModuleEvent += onLoad;
            SortCore.singleton.EndLoadModuleEvent += onEnd;
            SortCore.singleton.BeginLoadModule(AppContext.BaseDirectory);
            SortCore.singleton.LoadModuleEvent -= onLoad;
            SortCore.singleton.EndLoadModuleEvent -= onEnd;
        }

        public static string NewFolder()
        {
            // A GUID in the name gives every call its own empty folder.
            string path = Path.Combine(Path.GetTempPath(), "iris-" + Guid.NewGuid());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Loads a folder and waits for the end of its scan.
        /// </summary>
        public static void LoadFolder(string path)
        {
            using (ManualResetEventSlim ended = new ManualResetEventSlim())
            {
                Core.NoArgsHandler onEnd = () => ended.Set();
                SortCore.singleton.EndLoadDataSourceEvent += onEnd;
                SortCore.singleton.BeginLoadDataSource(path);
                // The scan ends on another thread, so this waits up to ten seconds for its end.
                Assert.True(ended.Wait(10000));
                SortCore.singleton.EndLoadDataSourceEvent -= onEnd;
            }
        }
    }

    /// <summary>
    /// Not a module: a library that holds it still loads to the end.
    /// </summary>
    public interface IDerivedModule : IModule
    {
    }

    /// <summary>
    /// xUnit builds one ModulesFixture for the collection and runs its classes one at a time, which
    /// the shared singleton needs.
    /// </summary>
    [CollectionDefinition("SortCore")]
    public class SortCoreCollection : ICollectionFixture<ModulesFixture>
    {
    }

    [Collection("SortCore")]
    public class ModulesTests
    {
        private ModulesFixture modules;

        public ModulesTests(ModulesFixture modules)
        {
            this.modules = modules;
        }

        [Fact]
        public void LoadsTheShippedModulesThenEnds()
        {
            // The names are sorted so the check does not depend on load order.
            Assert.Equal(new[] { "FreeImageLoader", "ImageSetter", "SortProcess" }, modules.Loaded.OrderBy(name => name));
            Assert.Equal(1, modules.Ends);

            int loaded = 0, ends = 0;
            Core.moduleArgsHandler onLoad = (module) => loaded++;
            Core.NoArgsHandler onEnd = () => ends++;
            SortCore.singleton.LoadModuleEvent += onLoad;
            SortCore.singleton.EndLoadModuleEvent += onEnd;
            string folder = ModulesFixture.NewFolder();
            // Copies this test library under a .Mod.dll name. No module load and exactly one end
            // mean the derived interface is skipped and the load still finishes.
            File.Copy(typeof(IDerivedModule).Assembly.Location, Path.Combine(folder, "Derived.Mod.dll"));
            SortCore.singleton.BeginLoadModule(folder);
            SortCore.singleton.LoadModuleEvent -= onLoad;
            SortCore.singleton.EndLoadModuleEvent -= onEnd;
            Assert.Equal(0, loaded);
            Assert.Equal(1, ends);
        }
    }
}
