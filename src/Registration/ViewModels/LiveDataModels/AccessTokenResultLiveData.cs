using Library.SelveTor.Portable.Models.Login;

namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
    /// <summary>
    /// New access tokens the server issued with an account change.
    /// </summary>
    public class AccessTokenResultLiveData : Java.Lang.Object
    {
        public AccessTokenResultModel AccessTokens { get; }

        public AccessTokenResultLiveData(AccessTokenResultModel accessTokens)
        {
            AccessTokens = accessTokens;
        }
    }
}
