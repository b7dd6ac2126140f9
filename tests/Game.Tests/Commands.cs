// The start's commands as the tests give them: each must find what it names.
using Start;
using Xunit;

namespace Game.Tests
{
    public static class Commands
    {
        /// <summary>Carries out the commands, each of which must find what it names.</summary>
        public static void Run(params string[] lines)
        {
            foreach (string line in lines)
                Assert.Equal("", Host.Execute(line));
        }
    }
}
