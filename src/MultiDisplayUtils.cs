/*
 * Reports whether any display other than the main one is active; a single display always gives
 * false.
 */
using UnityEngine;

public class MultiDisplayUtils : MonoBehaviour {
	public static bool IsMultiDisplay() {
		int displays = Display.displays.Length;

		if (displays == 1) {
			return false;
		}

		// Starts at 1 to skip the main display.
		for (int i = 1; i < Display.displays.Length; i++) {
			if (Display.displays[i].active) {
				return true;
			}
		}

		return false;
	}
}
