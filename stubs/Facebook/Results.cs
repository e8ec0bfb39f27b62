// Stand-in for the Facebook SDK's result types (sign-in stand-in): IResult, IGraphResult, ILoginResult and the result the stand-in hands back.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    /// <summary>
    /// ResultDictionary is a Dictionary&lt;string, object&gt;, which callers cast it to.
    /// </summary>
    internal class FacebookResult : IGraphResult, ILoginResult
    {
        public FacebookResult(Dictionary<string, object> resultDictionary)
        {
            ResultDictionary = resultDictionary;
        }

        public IDictionary<string, object> ResultDictionary { get; private set; }
    }
}
