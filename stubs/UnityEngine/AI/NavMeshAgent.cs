// Stand-in for UnityEngine.AI (Unity engine; Unity can't run here). src only imports the namespace and
// uses none of its members, so this placeholder agent has none.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
    }
}
