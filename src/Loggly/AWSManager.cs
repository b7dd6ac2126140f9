/*
 * Uploads save files to an S3 bucket through one S3API client that survives scene loads. Awake
 * builds that client once. SendSaveFile asks SaveLoadManager which saves belong to the given
 * report lines. It then starts one upload coroutine for each returned entry, pairing an S3 object
 * path with a local file path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SquareBeam.AWS.S3;

namespace Loggly
{
    public class AWSManager : MonoBehaviour
    {
        [Serializable]
        public class S3Credentials
        {
            public string accessKey;
            public string secretKey;
            public string region;
            public string bucket;
        }

        [SerializeField] private S3Credentials credentials;

        private S3API S3Client;

        public static AWSManager INSTANCE;

        private void Awake()
        {
            // Only the first instance becomes INSTANCE and builds the client; any later instance
            // skips setup and leaves its S3Client unset.
            if (INSTANCE == null)
            {
                INSTANCE = this;
                this.S3Client = new GameObject("S3 Client").AddComponent<S3API>();
                // Made in the active scene (the splash screen, while the Player scene wakes), which unloads next.
                DontDestroyOnLoad(this.S3Client.gameObject);
                this.S3Client.Setup(credentials.accessKey, credentials.secretKey,
                    credentials.region);
            }
        }

        /// <summary>
        /// Awake must have run first, because INSTANCE stays null until then.
        /// </summary>
        public static void SEND_SAVE_FILES(string[] reportText)
        {
            INSTANCE.SendSaveFile(reportText);
        }

        public void SendSaveFile(string reportLine)
        {
            SendSaveFile(new[] {reportLine});
        }

        public void SendSaveFile(string[] reportText)
        {
            // Each entry's key is used as the S3 object path and its value as the local file to
            // upload.
            var saveToSend = SaveLoadManager.INSTANCE.SaveToSend(reportText);

            foreach (var save in saveToSend)
            {
                StartCoroutine(Upload(save.Key, save.Value));
            }
        }

        private IEnumerator Upload(string s3Path, string filePath)
        {
            // UploadHandlerFile streams the body from the file on disk instead of taking a byte
            // array.
            var uploadS3Request = new UploadS3Request(credentials.bucket, s3Path, new UploadHandlerFile(filePath))
            {
                onDone = _response =>
                {
                    
                }
            };

            yield return S3Client.UploadObject(uploadS3Request);
        }
    }
}
