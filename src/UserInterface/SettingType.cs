/*
 * Names each setting, numbered implicitly from none = 0 to motionBlur = 36, so inserting a member
 * shifts every later value, which matters anywhere these values are stored as integers.
 */
namespace UserInterface;

public enum SettingType
{
	none,
	mouseSensitivity,
	zoomSpeed,
	cameraEasing,
	usageData,
	resolution,
	screenSelection,
	fullscreen,
	vSync,
	bloom,
	chromaticAberration,
	filmGrain,
	vignette,
	depthOfField,
	quality,
	textureQuality,
	antiAliasing,
	shadows,
	lodBias,
	masterVolume,
	soundsVolume,
	musicVolume,
	footstepsVolume,
	speakerSetup,
	fieldOfView,
	languages,
	invertMouseX,
	invertMouseY,
	antiAliasingSampling,
	environmentVolume,
	maxFPS,
	paintingQuality,
	cursorSize,
	forceAR,
	headBob,
	removeSafety,
	motionBlur
}
