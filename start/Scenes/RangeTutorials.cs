// The ShootingRange scene's help: the range's page (the scene's default HelpSet, which the Help key opens away from a
// game) in the range UI's help window.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildRangeTutorials()
        {
            HelpWindowParts(Make.Get<HelpWindow>(RangeUI, "helpWindow"));
            HelpSet help = Make.Go<HelpSet>("RangeHelp");
            Make.Set(help, "SetAsSceneDefault", true);
            help.mContents.Add(new HelpSet.HelpPage { mSprite = GameData.BlankSprite, LocKeyText = "Help/RANGE" });
        }

        /// <summary>Gives a UI's help window its parts: the image, the text, the arrows, the tutorial's button, a toggle per
        /// page (four) and the video player.</summary>
        public static HelpWindow HelpWindowParts(HelpWindow help)
        {
            Transform w = help.transform;
            Button tutorial = Make.Button("StartTutorial", w, null);
            Make.Text("Label", tutorial.transform);
            return Make.Set(help, "mImage", Make.UI<Image>("Image", w), "mText", Make.Text("HelpText", w), "BtLeft", Make.Button("HelpLeft", w, null, help.DisplayLeft),
                "BtRight", Make.Button("HelpRight", w, null, help.DisplayRight), "BtStartTutorial", tutorial,
                "mToggles", Enumerable.Range(0, 4).Select(i => Make.UI<Toggle>("Page" + i, w)).ToList(), "mVideoPlayer", Make.UI<VideoPlayer>("Video", w));
        }
    }
}
