/*
 * Requires implementers to load a Unity Object of a given type from a path.
 */
using UnityEngine;

namespace I2.Loc;

public interface IResourceManager_Bundles
{
	Object LoadFromBundle(string path, System.Type assetType);
}
