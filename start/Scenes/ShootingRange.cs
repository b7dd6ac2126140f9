// The ShootingRange scene. Each part of the scene is built by a hook that the job adding it writes in a file of its own.
namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildRangeCore();
        static partial void BuildRangeTargetShooting();
        static partial void BuildRangeSkeet();
        static partial void BuildRangeIndoor();
        static partial void BuildRangeTutorials();

        private static void BuildShootingRange()
        {
            BuildRangeCore();
            BuildRangeTargetShooting();
            BuildRangeSkeet();
            BuildRangeIndoor();
            BuildRangeTutorials();
        }
    }
}
