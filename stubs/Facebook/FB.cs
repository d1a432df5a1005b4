// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init, sign-in and Graph API calls.
// It signs in one local user: a login makes an access token and answers success; Graph calls
// answer from that user's profile.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<in T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }

        public bool Cancelled { get; set; }

        public string RawResult { get; set; }

        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        const string LocalUserId = "100000000000001";
        const string LocalUserName = "Player";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.Now; }
        }

        /// <summary>
        /// The stub ignores every argument except onInitComplete, which it calls at once; the SDK
        /// initializes with the given app id.
        /// </summary>
        public static void Init(string appId, string clientToken, bool cookie, bool logging, bool status, bool xfbml,
            bool frictionlessRequests, string authResponse, string javascriptSDKLocale,
            HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // Permissions are ignored and no login dialog appears, so unlike the SDK the result is
            // never cancelled.
            Result result = new Result();
            if (!IsInitialized)
            {
                result.Error = "FB.Init has not been called";
            }
            else
            {
                // The token names its user before the "|", as a sign-in service can answer whose token it is.
                AccessToken.CurrentAccessToken = new AccessToken(LocalUserId + "|" + Guid.NewGuid().ToString("N"), LocalUserId,
                    DateTime.Now.AddDays(60));
                result.RawResult = "{\"user_id\":\"" + LocalUserId + "\",\"access_token\":\"" + AccessToken.CurrentAccessToken.TokenString + "\"}";
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Graph API: "/me?fields=..." answers the local user's fields, "/me/picture" a picture.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            // No request is sent and method is ignored; unlike the Graph API, only these two paths
            // answer.
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "Not logged in";
            }
            else if (query.StartsWith("/me/picture", StringComparison.Ordinal))
            {
                result.Texture = new Texture2D(50, 50);
                result.RawResult = "{}";
            }
            else if (query.StartsWith("/me", StringComparison.Ordinal))
            {
                result.RawResult = "{\"id\":\"" + LocalUserId + "\",\"first_name\":\"" + LocalUserName + "\",\"name\":\"" + LocalUserName + "\"}";
            }
            else
            {
                result.Error = "Unknown path " + query;
            }
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
