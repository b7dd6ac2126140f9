/*
 * Lists sharpen variants; Standard is the zero default, then two photographic ones.
 */
namespace Prism.Utils;

public enum SharpenType
{
	Standard,
	Photographic,
	PhotographicFast
}
