using UnityEngine;

//This tool should paint gun by painting on vertex colors of blend material
namespace BlendTools
{
    /// <summary>
    /// Empty tool kept only so existing references still compile.
    /// </summary>
    [System.Obsolete("This tool was supposed to paint by vertex colors, but it is ")]
    public class PaintSkins : Tool
    {
        public PaintSkins() 
        {
        }
    }
}
