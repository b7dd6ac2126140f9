// The CQB scene. Each part of the scene is built by a hook that the job adding it writes in a file of its own.
namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildCQBCore();
        static partial void BuildKillhouse();

        private static void BuildCQB()
        {
            BuildCQBCore();
            BuildKillhouse();
        }
    }
}
