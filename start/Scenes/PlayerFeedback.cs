// The Player scene's feedback uploader: the AWSManager beside the LogOutputHandler, which sends the feedback files
// (SaveLoadManager.SaveToSend) to its bucket through the S3 client (stand-in: a PUT to GAME_UPLOAD_URL).
using Loggly;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The AWSManager with its credentials as the scene sets them (read in Awake, so set before it wakes):
        /// a placeholder bucket, no keys.</summary>
        static partial void BuildPlayerFeedback(LogOutputHandler logs)
        {
            GameObject go = Make.Go("AWSManager", null);
            go.SetActive(false);
            Make.Set(go.AddComponent<AWSManager>(), "credentials", new AWSManager.S3Credentials { accessKey = "", secretKey = "", region = "", bucket = "feedback" });
            go.SetActive(true);
        }
    }
}
