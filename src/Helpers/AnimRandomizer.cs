/*
 * Sets a random float parameter on this object's Animator once at start, so copies of the same
 * animation can differ.
 */
using UnityEngine;

namespace Helpers
{
[RequireComponent(typeof(Animator))]
public class AnimRandomizer : MonoBehaviour
{
  [SerializeField]
  private string ParamName = "Random";
  [SerializeField]
  private float Minimum = 1f, Maximum = 2f;

  /// <summary>
  /// Float Random.Range can return any value from Minimum to Maximum, both ends included.
  /// </summary>
  private void Start() => GetComponent<Animator>().SetFloat(ParamName, Random.Range(Minimum, Maximum));
}
}
