// Stand-in for the Facebook SDK's AccessToken (sign-in stand-in): the stand-in user's id and token while signed in.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }

        /// <summary>
        /// Null while nobody is signed in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        public string TokenString { get; private set; }
    }
}
