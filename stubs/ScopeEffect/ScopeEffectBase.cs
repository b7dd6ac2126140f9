// Stand-in for the scope effect plug-in's base behaviour (ScopeEffect.ScopeEffectBase; not shipped here): the base
// that Guns.Scope derives from; it renders nothing.
using UnityEngine;

namespace ScopeEffect
{
    public class ScopeEffectBase : MonoBehaviour
    {
    }
}
