/*
 * Sends text fields and an optional file as one multipart/form-data POST to a fixed relay
 * endpoint. It returns an observable that yields the response text, which is logged on the way
 * through. The request is fully built before returning, and the sending is left to
 * ObservableWebRequest.Post.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using System;
using UniRx;

namespace TellaRel
{
    public class SlackMessageSender
    {
        private TellaRelManager manager;

        public SlackMessageSender(TellaRelManager manager)
        {
            this.manager = manager;
        }

        public IObservable<String> SendMessage(Dictionary<string, string> parameters, string channelId, string fileName=null, byte[] bytes=null)
        {
            var uwr = new UnityWebRequest("https://slack-relay.example/review", "POST");

            List<IMultipartFormSection> formData = new List<IMultipartFormSection>();

            foreach (var parameter in parameters)
                formData.Add(new MultipartFormDataSection(parameter.Key, parameter.Value));
            
            // The file part is added only when both a non-blank name and a byte array are given;
            // either one alone is ignored.
            if (!string.IsNullOrWhiteSpace(fileName) && bytes != null)
                formData.Add(new MultipartFormFileSection("File", bytes, fileName, "application/octet-stream"));

            byte[] boundary = UnityWebRequest.GenerateBoundary();
            // The same boundary bytes go into this header and into the serialized body, so the
            // receiver can split the parts.
            string contentType = "multipart/form-data; boundary=\"" + Encoding.UTF8.GetString(boundary) + "\"";
            uwr.SetRequestHeader("Content-Type", contentType);

            // Serialize the message form (nesseccary for setting the boundry correctly)
            byte[] rawData = UnityWebRequest.SerializeFormSections(formData, boundary);
            uwr.uploadHandler = new UploadHandlerRaw(rawData);
            uwr.downloadHandler = new DownloadHandlerBuffer();

            return ObservableWebRequest.Post(uwr, null, null, 10).Select(
                response => {
                    Debug.Log("SlackMessageSender response:" + response);
                    return response;
                });
        }
    }
}
