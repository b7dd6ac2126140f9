/*
 * Empty PropertyAttribute that only marks a serialized field for inspector code to recognise.
 */
using UnityEngine;

public class LocalizedStringAttribute : PropertyAttribute { }
