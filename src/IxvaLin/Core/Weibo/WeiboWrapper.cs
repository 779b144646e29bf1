/*
 * Wraps the Sina Weibo Android share SDK through Unity's Java bridge, as one shared instance.
 * Register takes Unity's current activity, creates the SDK's API object for the app key and
 * registers the app. SendImage then builds a multi-message of text and a JPEG image and sends it
 * through that API. Both Java handles live in static fields of the nested Android class, so all
 * callers share them.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;

namespace IxvaLin.Core.Weibo {
    public class WeiboWrapper : SingleInstance<WeiboWrapper>

#region Interface
    {

        /// <summary>
        /// The bool is accepted but never forwarded.
        /// </summary>
        public bool Register([NotNull]string appKey, bool debug) {
            return Android.Register(appKey);
        }

        /// <summary>
        /// The topic is appended to the text. The callback hears Success when the SDK took the
        /// request and SentFail when not; the same outcome is returned.
        /// </summary>
        public bool SendImage([NotNull]Texture2D texture, [NotNull]string text, [NotNull]string topic, [CanBeNull]WeiboCallback callback) {
            var data = texture.EncodeToJPG();
            // The topic follows the text with no separator, so text "Hi " and topic "#AR#" send
            // "Hi #AR#".
            bool ok = Android.SendImage(text + topic, data);
            if (callback != null) {
                callback(ok ? WeiboCode.Success : WeiboCode.SentFail);
            }
            return ok;
        }

#endregion
#region Definition

        public enum WeiboCode {
            Success = 0,
            SentFail = 1
        }

        public delegate void WeiboCallback(WeiboCode code);

#endregion
#region Implementation

        public WeiboWrapper() {
        }

        private static class Android {
            /// <summary>
            /// Both stay null until Register has run, so Register must come first.
            /// </summary>
            private static AndroidJavaObject activity;
            private static AndroidJavaObject api;

            internal static bool Register (string appKey) {
                var unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
                activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
                var api_static = new AndroidJavaClass ("com.sina.weibo.sdk.api.share.WeiboShareSDK");
                api = api_static.CallStatic<AndroidJavaObject> ("createWeiboAPI", activity, appKey);
                // The SDK's registerApp result goes back through Register unchanged.
                return api.Call<bool> ("registerApp");
            }

            internal static bool SendImage (string text, byte[] buffer) {
                var textObj = new AndroidJavaObject ("com.sina.weibo.sdk.api.TextObject");
                textObj.Set ("text", text);
                var imageObj = new AndroidJavaObject ("com.sina.weibo.sdk.api.ImageObject");
                imageObj.Set ("imageData", buffer);
                var msg = new AndroidJavaObject ("com.sina.weibo.sdk.api.WeiboMultiMessage");
                msg.Set ("textObject", textObj);
                msg.Set ("imageObject", imageObj);

                var req = new AndroidJavaObject ("com.sina.weibo.sdk.api.share.SendMultiMessageToWeiboRequest");
                // The transaction id is "image" plus the current time in the culture's long time
                // pattern, so it changes once a second.
                req.Set ("transaction", "image" + DateTime.Now.ToString("T"));
                req.Set ("multiMessage", msg);

                // The bool reports only whether the SDK accepted the request; SendImage turns it
                // into Success or SentFail.
                return api.Call<bool> ("sendRequest", activity, req);
            }
        }
#endregion
    }
}
