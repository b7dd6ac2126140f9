/*
 * Part subtype that adds only an EndLocator transform reference.
 */
using UnityEngine;

public class Barrel : Part
{
    public Transform EndLocator;
}
