using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Tests
{
    /// <summary>
    /// Runs a test body in a fresh copy of the game's assemblies (the engine stand-in, the services, the game,
    /// the host and these tests), so every static the game keeps starts anew, and gives it its own save folder.
    /// </summary>
    public static class Sandbox
    {
        static readonly string[] Fresh = { "UnityEngine", "Services", "MonstersArena", "MonstersArena.Host", "MonstersArena.Tests" };

        class GameContext : AssemblyLoadContext
        {
            public GameContext() : base("game", isCollectible: true) { }

            protected override Assembly Load(AssemblyName name)
            {
                if (Array.IndexOf(Fresh, name.Name) < 0)
                    return null;
                return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
            }
        }

        /// <summary>Runs the static method `body` inside a fresh game.</summary>
        public static void Run(Action body)
        {
            MethodInfo method = body.Method;
            if (!method.IsStatic)
                throw new ArgumentException("a sandboxed test body must be a static method");

            GameContext context = new GameContext();
            try
            {
                Assembly tests = context.LoadFromAssemblyName(typeof(Sandbox).Assembly.GetName());
                MethodInfo copy = tests.GetType(method.DeclaringType.FullName, true)
                    .GetMethod(method.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                copy.Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                context.Unload();
            }
        }

        /// <summary>A new empty folder for one game's saves.</summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "monstersarena-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
