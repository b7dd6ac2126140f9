/*
 * Empty PropertyAttribute that serves only as a marker on serialized fields for inspector code.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute { }
