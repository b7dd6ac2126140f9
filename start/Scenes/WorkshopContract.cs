// The Workshop scene's contract life cycle.
namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildWorkshopContract()
        {
        }
    }
}
