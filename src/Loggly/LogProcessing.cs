/*
 * An empty MonoBehaviour with no members; attaching it adds no behaviour.
 */
using UnityEngine;

namespace Loggly {
    public class LogProcessing : MonoBehaviour {
        
    }
}
