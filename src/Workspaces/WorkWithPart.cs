/*
 * Base for workspaces that show one part through an interactive clone, with CurrentIOP holding
 * that part's info.
 */
using static Extensions;
using CyriLin;
using UnityEngine;
using UserInterface;
using I2.Loc;
using UnityEngine.Events;

namespace Workspaces
{
    public class WorkWithPart : Workspace
    {
        public InteractivePartClone mIPC;
        public InfoOnPart CurrentIOP { get; set; }   
    }
}
