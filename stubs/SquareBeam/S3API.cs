// Stand-in for SquareBeam's AWS S3 client (SquareBeam.AWS.S3; a plug-in not shipped here, and S3 can't be had):
// an upload is a plain HTTP PUT of the body to <GAME_UPLOAD_URL>/<bucket>/<key>; with GAME_UPLOAD_URL unset
// nothing is sent and onDone reports the failure. No outside address is built in.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace SquareBeam.AWS.S3
{
    public class S3Response
    {
        public bool IsSuccess;
        public long StatusCode;
        public string Error;
        public string Url;
    }

    public class UploadS3Request
    {
        public UploadS3Request(string bucket, string key, UploadHandler uploadHandler)
        {
            Bucket = bucket;
            Key = key;
            UploadHandler = uploadHandler;
        }

        public string Bucket { get; }
        public string Key { get; }
        public UploadHandler UploadHandler { get; }
        public Action<S3Response> onDone;
    }

    public class S3API : MonoBehaviour
    {
        public const string UrlSetting = "GAME_UPLOAD_URL";

        /// <summary>The credentials are not used: the local upload service needs no signature.</summary>
        public void Setup(string accessKey, string secretKey, string region)
        {
        }

        public Coroutine UploadObject(UploadS3Request request) => StartCoroutine(Upload(request));

        private IEnumerator Upload(UploadS3Request request)
        {
            string baseUrl = Environment.GetEnvironmentVariable(UrlSetting);
            if (string.IsNullOrEmpty(baseUrl))
            {
                Debug.LogWarning("S3 upload of " + request.Key + " skipped: " + UrlSetting + " is not set.");
                request.onDone?.Invoke(new S3Response { Error = UrlSetting + " is not set" });
                yield break;
            }
            string path = string.Join("/", new[] { request.Bucket, request.Key }.Where(p => !string.IsNullOrEmpty(p))
                .SelectMany(p => p.Split('/')).Where(p => p.Length > 0).Select(Uri.EscapeDataString));
            string url = baseUrl.TrimEnd('/') + "/" + path;
            using UnityWebRequest web = new UnityWebRequest(url, "PUT", new DownloadHandlerBuffer(), request.UploadHandler);
            yield return web.SendWebRequest();
            request.onDone?.Invoke(new S3Response
            {
                IsSuccess = web.result == UnityWebRequest.Result.Success,
                StatusCode = web.responseCode,
                Error = web.error,
                Url = url,
            });
        }
    }
}
