// The Workshop scene. Each part of the scene is built by a hook that the job adding it writes in a file of its own.
namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each hook is a partial void method, so a hook that no file gives a body is legal and its
        /// call below does nothing; the scene's parts can therefore be added one file at a time.
        /// </summary>
        static partial void BuildWorkshopCore();
        static partial void BuildWorkshopPC();
        static partial void BuildWorkshopAssembly();
        static partial void BuildWorkshopCleaning();
        static partial void BuildWorkshopSandblasting();
        static partial void BuildWorkshopBluing();
        static partial void BuildWorkshopWoodFinish();
        static partial void BuildWorkshopPainting();
        static partial void BuildWorkshopMachines();
        static partial void BuildWorkshopTesting();
        static partial void BuildWorkshopCustomization();
        static partial void BuildWorkshopSafe();
        static partial void BuildWorkshopTruck();
        static partial void BuildWorkshopContract();
        static partial void BuildWorkshopTutorials();
        static partial void BuildWorkshopDev();

        /// <summary>
        /// Builds the whole scene by running the hooks in this fixed order. Core runs first because
        /// it creates the GameUI, and its own comment says the later jobs complete that UI's bare
        /// windows.
        /// </summary>
        private static void BuildWorkshop()
        {
            BuildWorkshopCore();
            BuildWorkshopPC();
            BuildWorkshopAssembly();
            BuildWorkshopCleaning();
            BuildWorkshopSandblasting();
            BuildWorkshopBluing();
            BuildWorkshopWoodFinish();
            BuildWorkshopPainting();
            BuildWorkshopMachines();
            BuildWorkshopTesting();
            BuildWorkshopCustomization();
            BuildWorkshopSafe();
            BuildWorkshopTruck();
            BuildWorkshopContract();
            BuildWorkshopTutorials();
            // Dev runs last, after every other part of the scene exists.
            BuildWorkshopDev();
        }
    }
}
