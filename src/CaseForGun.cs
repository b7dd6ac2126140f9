/*
 * Empty component marked with the Obsolete attribute; it holds no behaviour.
 */
using System;
using UnityEngine;
[Obsolete]
class CaseForGun : MonoBehaviour
{
}
