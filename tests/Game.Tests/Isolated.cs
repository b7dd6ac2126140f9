// Runs each test body in a process of its own, since the game keeps much static state: the test calls
// Isolated.Run(body), which starts this assembly again as `dotnet Game.Tests.dll --isolated <type> <method>`
// with a fresh data folder; that process runs the body and fails when it throws or an exception was logged.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xunit.Sdk;

namespace Game.Tests
{
    public static class Isolated
    {
        public static int TimeoutSeconds = 300;

        /// <summary>Runs the body (a static method or a lambda that captures nothing) in a new process whose
        /// GAME_DATA_DIR is a fresh folder, or dataDir when given (the same folder again "restarts" the game).</summary>
        public static void Run(Action body, string dataDir = null)
        {
            MethodInfo method = body.Method;
            if (body.Target != null && body.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0)
                throw new ArgumentException("An isolated test body must capture nothing: " + method.Name);
            ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            foreach (string arg in new[] { typeof(Isolated).Assembly.Location, "--isolated", method.DeclaringType.FullName, method.Name })
                start.ArgumentList.Add(arg);
            string dir = dataDir ?? NewDataDir();
            start.Environment["GAME_DATA_DIR"] = dir;
            try
            {
                RunProcess(start, method.Name);
            }
            finally
            {
                if (dataDir == null)
                    Directory.Delete(dir, true);
            }
        }

        private static void RunProcess(ProcessStartInfo start, string name)
        {
            using Process process = Process.Start(start);
            process.StandardInput.Close();
            Task<string> output = process.StandardOutput.ReadToEndAsync(), errors = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(TimeoutSeconds * 1000))
            {
                process.Kill(true);
                throw new XunitException($"{name} timed out after {TimeoutSeconds} s:\n{output.Result}\n{errors.Result}");
            }
            if (process.ExitCode != 0)
                throw new XunitException($"{name} failed in its process (exit code {process.ExitCode}):\n{output.Result}\n{errors.Result}");
        }

        /// <summary>A new empty data folder.</summary>
        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The test process's entry: `--isolated type method` runs that body; an exception thrown or logged fails it.</summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3 || args[0] != "--isolated")
            {
                Console.Error.WriteLine("usage: dotnet Game.Tests.dll --isolated <type> <method> (the tests run with dotnet test)");
                return 2;
            }
            try
            {
                Type type = typeof(Isolated).Assembly.GetType(args[1], true);
                MethodInfo method = type.GetMethod(args[2], BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type, true), null);
                if (UnityEngine.Debug.ExceptionCount > 0)
                    throw new XunitException(UnityEngine.Debug.ExceptionCount + " exception(s) logged by the game (above)");
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine((e as TargetInvocationException)?.InnerException ?? e);
                return 1;
            }
        }
    }
}
