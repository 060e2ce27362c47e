// Stand-in for Google Play services' saved credentials (Smart Lock): the stand-in device has none saved.
using Android.App;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;

namespace Android.Gms.Auth.Api.Credentials
{
    public class Credential : Java.Lang.Object
    {
        public const string ExtraKey = "com.google.android.gms.credentials.Credential";

        private Credential(string id, string password)
        {
            Id = id;
            Password = password;
        }

        public string Id { get; }

        public string Password { get; }

        public class Builder : Java.Lang.Object
        {
            private readonly string id;
            private string password;

            public Builder(string id)
            {
                this.id = id;
            }

            public Builder SetPassword(string value)
            {
                password = value;
                return this;
            }

            public Credential Build() => new(id, password);
        }
    }

    public class CredentialRequest : Java.Lang.Object
    {
        public bool IsPasswordLoginSupported { get; private set; }

        public string[] AccountTypes { get; private set; } = new string[0];

        public class Builder : Java.Lang.Object
        {
            private readonly CredentialRequest request = new();

            public Builder SetPasswordLoginSupported(bool supported)
            {
                request.IsPasswordLoginSupported = supported;
                return this;
            }

            public Builder SetAccountTypes(params string[] accountTypes)
            {
                request.AccountTypes = accountTypes;
                return this;
            }

            public CredentialRequest Build() => request;
        }
    }

    public class CredentialRequestResponse : Java.Lang.Object
    {
        public Credential Credential { get; set; }
    }

    public class CredentialsClient : Java.Lang.Object
    {
        /// <summary>No saved credential: fails with SIGN_IN_REQUIRED (4), which is not resolvable.</summary>
        public virtual Task Request(CredentialRequest request) => StandInTask.FromException(new ApiException(4, "no saved credentials"));

        /// <summary>
        /// Succeeds at once and stores nothing, so a later Request still finds no credential.
        /// </summary>
        public virtual Task Save(Credential credential) => StandInTask.FromResult(null);

        public virtual Task Delete(Credential credential) => StandInTask.FromResult(null);
    }

    public static class Credentials
    {
        public static CredentialsClient GetClient(Activity activity) => new();
    }
}
