/*
 * Gives Unity Android builds one shared object for registering with WeChat, checking the installed
 * app, opening it and sending text, images, links or videos. Each public method forwards to the
 * nested Android class, which drives the Java SDK through AndroidJavaObject calls and returns its
 * boolean result. Register has to run first, because it creates the api handle in a static field
 * that every later SDK call uses. Each send builds a content object, wraps it in a media message,
 * puts that into a request with a transaction tag and a scene number, and passes it to sendReq.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;

namespace IxvaLin.Core.WeChat {
    public class WeChatWrapper : SingleInstance<WeChatWrapper>

#region Interface
    {

        /// <summary>
        /// Creates and stores the api handle that IsInstalled, IsAPISupported, Open and the Send
        /// methods call, so it must come before them; only id reaches the Java side.
        /// </summary>
        public bool Register([NotNull]string id, [CanBeNull]string desc = null) {
            return Android.Register(id);
        }

        public bool IsInstalled() {
            return Android.IsInstalled();
        }

        public bool IsAPISupported() {
            return Android.IsAPISupported();
        }

        public bool Open() {
            return Android.Open();
        }

        /// <summary>
        /// The result is whatever sendReq returns for the built request, passed back unchanged.
        /// </summary>
        public bool SendText([NotNull]string text, Scene scene, [CanBeNull]WeChatCallback callback) {
            return Android.SendText(text, scene);
        }

        /// <summary>
        /// The texture is turned into JPG bytes here, and those bytes become the image object's
        /// data on the Java side.
        /// </summary>
        public bool SendImage([NotNull]Texture2D texture, [NotNull]string title, [NotNull]string desc, Scene scene, [CanBeNull]WeChatCallback callback) {
            var data = texture.EncodeToJPG();
            return Android.SendImage(title, desc, data, scene);
        }

        public bool SendUrl([NotNull]string url, [NotNull]string title, [NotNull]string desc, Scene scene, [CanBeNull]WeChatCallback callback) {
            return Android.SendUrl(url, title, desc, scene);
        }

        public bool SendVideo([NotNull]string url, [NotNull]string title, [NotNull]string desc, Scene scene, [CanBeNull]WeChatCallback callback) {
            return Android.SendVideo(url, title, desc, scene);
        }

#endregion
#region Definition

        /// <summary>
        /// Declaration order sets the values Contact 0, Timeline 1, Collection 2, which are cast to
        /// int and written into each request's scene field, so reordering changes what is sent.
        /// </summary>
        public enum Scene {
            Contact,
            Timeline,
            Collection
        }

        /// <summary>
        /// Explicit values let an integer error code be cast straight to the matching member.
        /// </summary>
        public enum WeChatCode {
            Success = 0,
            Common = -1,
            UserCancel = -2,
            SentFail = -3,
            AuthDeny = -4,
            Unsupport = -5
        }

#endregion
#region Implementation

        /// <summary>
        /// The new() constraint of SingleInstance needs this public parameterless constructor to
        /// build the shared instance.
        /// </summary>
        public WeChatWrapper() {
        }

        /// <summary>
        /// Receives a request type, an error code cast to WeChatCode and a text description.
        /// </summary>
        public delegate void WeChatCallback(int requestType, WeChatCode errorCode, string errorDesc);

        private static class Android {
            /// <summary>
            /// Null until Register runs; calling Register again replaces it with a new handle.
            /// </summary>
            private static AndroidJavaObject api;

            /// <summary>
            /// Reads the current activity from UnityPlayer, passes it with id to the createWXAPI
            /// factory, keeps the returned handle, then returns the result of registerApp for the
            /// same id.
            /// </summary>
            internal static bool Register (string id) {
                var unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
                var activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
                var api_static = new AndroidJavaClass ("com.tencent.mm.sdk.openapi.WXAPIFactory");
                api = api_static.CallStatic<AndroidJavaObject> ("createWXAPI", activity, id);
                return api.Call<bool> ("registerApp", id);
            }

            internal static bool IsInstalled () {
                return api.Call<bool> ("isWXAppInstalled");
            }

            internal static bool IsAPISupported () {
                return api.Call<bool> ("isWXAppSupportAPI");
            }

            internal static bool Open () {
                return api.Call<bool> ("openWXApp");
            }

            internal static bool SendText (string text, Scene scene) {
                var obj = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.WXTextObject", text);
                var msg = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.WXMediaMessage", obj);
                // The text also serves as the message description.
                msg.Set ("description", text);

                var req = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.SendMessageToWX$Req");
                // The tag is a prefix plus the current culture's long time pattern, so at 14:05:09
                // under an HH:mm:ss pattern it becomes "text14:05:09".
                req.Set ("transaction", "text" + DateTime.Now.ToString("T"));
                req.Set ("message", msg);
                req.Set ("scene", (int)scene);

                return api.Call<bool> ("sendReq", req);
            }

            internal static bool SendImage (string title, string desc, byte[] buffer, Scene scene) {
                var obj = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.WXImageObject", buffer);
                var msg = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.WXMediaMessage", obj);
                msg.Set ("description", desc);
                msg.Set ("title", title);

                var req = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.SendMessageToWX$Req");
                req.Set ("transaction", "image" + DateTime.Now.ToString("T"));
                req.Set ("message", msg);
                req.Set ("scene", (int)scene);

                return api.Call<bool> ("sendReq", req);
            }

            internal static bool SendUrl (string url, string title, string desc, Scene scene) {
                var obj = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.WXWebpageObject", url);
                var msg = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.WXMediaMessage", obj);
                msg.Set ("description", desc);
                msg.Set ("title", title);

                var req = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.SendMessageToWX$Req");
                req.Set ("transaction", "webpage" + DateTime.Now.ToString("T"));
                req.Set ("message", msg);
                req.Set ("scene", (int)scene);

                return api.Call<bool> ("sendReq", req);
            }

            internal static bool SendVideo (string url, string title, string desc, Scene scene) {
                // Made with no constructor argument; the address goes into its videoUrl field
                // instead.
                var obj = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.WXVideoObject");
                obj.Set ("videoUrl", url);
                var msg = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.WXMediaMessage", obj);
                msg.Set ("description", desc);
                msg.Set ("title", title);

                var req = new AndroidJavaObject ("com.tencent.mm.sdk.modelmsg.SendMessageToWX$Req");
                req.Set ("transaction", "webpage" + DateTime.Now.ToString("T"));
                req.Set ("message", msg);
                req.Set ("scene", (int)scene);

                return api.Call<bool> ("sendReq", req);
            }

            /// <summary>
            /// Shares plain text through the Android chooser rather than the SDK, so it does not
            /// touch api and needs no Register first.
            /// </summary>
            internal static void ShareText (string text, string title) {
                var intent = new AndroidJavaObject ("android.content.Intent",
                    new AndroidJavaClass ("android.content.Intent").GetStatic<string> ("ACTION_SEND"));
                // These Intent methods return an Intent, hence Call<AndroidJavaObject>; the
                // returned value is not needed because intent is used afterwards.
                intent.Call<AndroidJavaObject> ("setType", "text/plain");
                intent.Call<AndroidJavaObject> ("putExtra",
                    new AndroidJavaClass ("android.content.Intent").GetStatic<string> ("EXTRA_SUBJECT"), title);
                intent.Call<AndroidJavaObject> ("putExtra",
                    new AndroidJavaClass ("android.content.Intent").GetStatic<string> ("EXTRA_TEXT"), text);
                intent.Call<AndroidJavaObject> ("setFlags",
                    new AndroidJavaClass ("android.content.Intent").GetStatic<int> ("FLAG_ACTIVITY_NEW_TASK"));

                var unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
                var activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");

                // createChooser wraps the send intent with the activity's own title as the chooser
                // heading, and the activity starts it.
                activity.Call ("startActivity",
                        new AndroidJavaClass ("android.content.Intent").CallStatic<AndroidJavaObject> ("createChooser", intent, activity.Call<AndroidJavaObject> ("getTitle")));
            }
        }
#endregion
    }
}
