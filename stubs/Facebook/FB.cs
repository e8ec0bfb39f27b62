// Stand-in for the Facebook SDK's FB class (sign-in stand-in): Init succeeds, login signs in a stand-in user, "/me" answers that user's profile.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Callbacks are called at once, before the call returns. The stand-in user is read from the
    /// environment variables FB_USER_ID, FB_FIRST_NAME and FB_LAST_NAME at each login, so two runs
    /// can sign in as two players.
    /// </summary>
    public static class FB
    {
        public const string UserIdVariable = "FB_USER_ID";
        public const string FirstNameVariable = "FB_FIRST_NAME";
        public const string LastNameVariable = "FB_LAST_NAME";
        public const string DefaultUserId = "100000000000001";
        public const string DefaultFirstName = "Player";
        public const string DefaultLastName = "One";

        private static Dictionary<string, object> profile;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = Setting(UserIdVariable, DefaultUserId);
            string firstName = Setting(FirstNameVariable, DefaultFirstName);
            string lastName = Setting(LastNameVariable, DefaultLastName);

            AccessToken.CurrentAccessToken = new AccessToken(userId, "stand-in-token-" + userId);
            profile = new Dictionary<string, object>
            {
                { "id", userId },
                { "name", firstName + " " + lastName },
                { "first_name", firstName },
                { "last_name", lastName },
                { "email", (firstName + "." + lastName).ToLowerInvariant() + "@mail.example" },
                {
                    "picture", new Dictionary<string, object>
                    {
                        { "data", new Dictionary<string, object> { { "url", "https://graph.facebook.com/" + userId + "/picture" } } }
                    }
                }
            };

            if (callback != null)
            {
                callback(new FacebookResult(new Dictionary<string, object>
                {
                    { "user_id", userId },
                    { "access_token", AccessToken.CurrentAccessToken.TokenString }
                }));
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            profile = null;
        }

        /// <summary>
        /// "/me" (with any query string) answers the signed-in user's profile: id, name, first_name,
        /// last_name, email and picture. Any other path, or no signed-in user, answers an empty result.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string path = query.Split('?')[0];
            var result = path == "/me" && profile != null
                ? new Dictionary<string, object>(profile)
                : new Dictionary<string, object>();
            if (callback != null)
            {
                callback(new FacebookResult(result));
            }
        }

        private static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
