/*
 * Asset holding a list of entries, each pairing an object name with a position and a rotation
 * stored as Vector3 values.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(menuName = "Gunsmith/Transorms Holder")]
public class TransformsHolder : ScriptableObject
{
    public List<TransformHolder> Transforms = new List<TransformHolder>();
    [System.Serializable]
    public class TransformHolder
    {
        public string objectName;
        public Vector3 Position;
        public Vector3 Rotation;
    }
}
