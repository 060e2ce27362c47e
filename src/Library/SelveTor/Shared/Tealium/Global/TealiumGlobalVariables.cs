using System.Collections.Generic;
using Library.SelveTor.Shared.Encryption;
using Tealium.Common;

namespace Library.SelveTor.Shared.Tealium.Global
{
    /// <summary>
    /// The analytics instance and the values sent with every view and event (the user's id while
    /// logged in).
    /// </summary>
    public class TealiumGlobalVariables
    {
        public const string InstanceId = "selvetor_app";
        private const string Account = "selvetor";
        private const string Profile = "app";
        private const string Environment = "prod";
        private const string UserIdKey = "user_id";
        private const string LoggedInKey = "user_logged_in";

        private static TealiumGlobalVariables instance;
        private ITealium tealium;

        public static TealiumGlobalVariables Instance => instance ??= new TealiumGlobalVariables();

        public Dictionary<string, string> Variables { get; } = new() { { LoggedInKey, "false" } };

        public ITealium Tealium => tealium ??= TealiumInstanceManager.GetExistingInstance(InstanceId)
            ?? TealiumInstanceManager.CreateInstance(new TealiumConfig(InstanceId, Account, Profile, Environment));

        public static void SetTealiumGlobalVariablesForLoggedInUser(KeyChainHelper keyChainHelper)
        {
            Instance.Variables[UserIdKey] = keyChainHelper.GetKeyChainValue(EncryptionStringResources.guid).Key;
            Instance.Variables[LoggedInKey] = "true";
        }

        /// <summary>
        /// Forgets the logged-in user; later views and events are a guest's.
        /// </summary>
        public void RemoveTealiumUserInstance()
        {
            Variables.Remove(UserIdKey);
            Variables[LoggedInKey] = "false";
        }
    }
}
