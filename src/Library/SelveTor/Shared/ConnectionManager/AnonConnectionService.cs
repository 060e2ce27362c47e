/*
 * Base for services that call APIs as an anonymous user, keeping one anonymous token per purpose
 * in the keychain. The constructor reads the anonymous client id and creates a login service whose
 * status events are raised again from this object. Subclasses check IsTokenValid, call
 * RefreshTokenAsync, which records TokenToRefresh, and then call SaveToken, which stores under
 * that type. So SaveToken must follow the refresh of the matching type.
 */
using System.Globalization;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Encryption.Anon;
using Library.SelveTor.Shared.Helper;

namespace Library.SelveTor.Shared.ConnectionManager;

public class AnonConnectionService 
{
    public event EventHandler<ApiCallStatus> OnApiStatusUpdate;

    protected HttpClient HttpInstance;
    /// <summary>
    /// Last type passed to RefreshTokenAsync; it decides the key SaveToken writes under.
    /// </summary>
    protected AnonTokenType TokenToRefresh;
    protected readonly string AnonClientId;
    private AnonLoginService anonLoginService;

    public AnonConnectionService(HttpClient httpInstance)
    {
        HttpInstance = httpInstance;
        var keyChain = new KeyChainHelper();
        AnonClientId = keyChain.GetKeyChainValue("Anon Login").Key;
        anonLoginService = new AnonLoginService(httpInstance, BaseHelper.CreateHttpHelperModel(null, AnonClientId, null, false));
        anonLoginService.OnApiStatusUpdate += AnonLoginService_OnApiStatusUpdate;
    }

    /// <summary>
    /// Re-raises the status with this object as sender, so listeners see the connection service
    /// rather than the inner login service.
    /// </summary>
    protected void AnonLoginService_OnApiStatusUpdate(object sender, ApiCallStatus e)
    {
        OnApiStatusUpdate?.Invoke(this, e);
    }

    protected void SaveToken(string token, long expirationTime)
    {
        // Accept known bug for losing a second here and there during rounding
        var newExpirtyDateTime = DateTime.UtcNow.AddSeconds(expirationTime);
        // Expiry is now plus expirationTime seconds; for example, 3600 gives one hour ahead. It is
        // stored as text formatted with the current culture.
        LoginTokenHelper.AddAnonToken(new KeyChainHelper(), TokenToRefresh, token, newExpirtyDateTime.ToString(CultureInfo.CurrentCulture));
    }

    protected bool IsTokenValid(AnonTokenType tokenType)
    {
        var keyChainHelper = new KeyChainHelper();
        AnonToken tokenModel = LoginTokenHelper.GetAnonToken(keyChainHelper, tokenType);

        // A missing token counts as invalid, which sends the caller into a refresh.
        return tokenModel != null && DateTime.Now < tokenModel.ExpirationTime;
    }

    protected Task<ApiResponse<AnonLoginResultModel>> RefreshTokenAsync(AnonTokenType anonTokenType, string deviceId)
    {
        // Recorded before the request starts so a later SaveToken knows which key to write.
        TokenToRefresh = anonTokenType;

        switch (anonTokenType)
        {
            case AnonTokenType.AnonHmpoToken:
                return anonLoginService.StartRequest_GetTokenAsync<AnonHmpoModel>(deviceId);
            case AnonTokenType.AnonTrackingToken:
                return anonLoginService.StartRequest_GetTokenAsync<AnonTrackingModel>(deviceId);
            case AnonTokenType.AnonRedelieveryOptionsToken:
                return anonLoginService.StartRequest_GetTokenAsync<AnonRedeliveryOptionsModel>(deviceId);
            case AnonTokenType.AnonRedilieveryToken:
                return anonLoginService.StartRequest_GetTokenAsync<AnonRedeliveryModel>(deviceId);
            case AnonTokenType.AnonPennyBlackToken:
                return anonLoginService.StartRequest_GetTokenAsync<AnonPennyBlackModel>(deviceId);
            case AnonTokenType.AnonSenderLogoToken:
                return anonLoginService.StartRequest_GetTokenAsync<AnonSenderLogoModel>(deviceId);
            case AnonTokenType.AnonStampValidateToken:
                return anonLoginService.StartRequest_GetTokenAsync<AnonStampValidateModel>(deviceId);
            // Token types without a case return null instead of a task.
            default:
                return null;
        }
    }
}
