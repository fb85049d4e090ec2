/*
 * Wraps the members of UnityWebRequest behind an interface, keeping Unity's lowercase member
 * names, so a real request or a substitute can fill the same role.
 */
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Wellezo.Core.Net.UnityWebRequestImplementation
{
    public interface IUnityWebRequestProxy
    {
        /// <summary>
        /// Takes the URL and the HTTP method as plain strings.
        /// </summary>
        void InitializeUnityWebRequestProxy(string url, string method);
        /// <summary>
        /// The download and upload handlers have setters, so the body handlers can be swapped
        /// before Send.
        /// </summary>
        DownloadHandler downloadHandler {get; set;}
        UploadHandler uploadHandler {get; set;}
        float uploadProgress {get;}
        float downloadProgress {get;}
        /// <summary>
        /// responseCode is a long, the same width UnityWebRequest uses.
        /// </summary>
        long responseCode {get;}
        string error {get;}
        bool isDone {get;}
        void Dispose();
        /// <summary>
        /// Returns the headers as a dictionary instead of exposing the request object.
        /// </summary>
        Dictionary<string, string> GetResponseHeaders();
        void Send();
        void SetRequestHeader(string name, string value);
    }
}
