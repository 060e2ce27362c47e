/*
 * Fetches embedded digital message media for a reference id, choosing credentials by login state.
 * For an anonymous user whose stored token is missing or expired, it first gets a new token
 * through the base class and saves it. The media request then carries that token as a bearer
 * token. Signed-in users are sent with a client id read from the keychain when the object is
 * built. Status events from the media service are relayed through the base class event.
 */
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Encryption.Anon;
using Library.SelveTor.Shared.Helper;

namespace Library.SelveTor.Shared.ConnectionManager;

public class ARStampsConnectionManager : AnonConnectionService
{
    private readonly string pennyBlackClientId;

    public ARStampsConnectionManager(HttpClient httpClient) : base(httpClient)
    {
        pennyBlackClientId = new KeyChainHelper().GetKeyChainValue("PennyBlackEDM").Key;
    }

    public async Task<ApiResponse<EmbeddedDigitalMessagesResponse>> GetVideoPathAsync(string referenceId, string deviceId, int platformId)
    {
        // A signed-in user, or an anonymous user with a valid token, skips straight to the media
        // request.
        if (LoginTokenHelper.IsAnonymousUser && !IsTokenValid(AnonTokenType.AnonPennyBlackToken))
        {
            var anonLoginResponse = await RefreshTokenAsync(AnonTokenType.AnonPennyBlackToken, deviceId);

            if (anonLoginResponse.IsSuccess)
            {
                // SaveToken stores the token under the type set by RefreshTokenAsync, which is the
                // token type that GetMediaAsync reads back.
                SaveToken(anonLoginResponse.ResponseBody.AccessToken, anonLoginResponse.ResponseBody.ExpiresIn);
                return await GetMediaAsync(referenceId, platformId);
            }

            // The media request is skipped, and the login error message and code are returned in
            // the media response type.
            return new ApiResponse<EmbeddedDigitalMessagesResponse>().SetFailResult(anonLoginResponse.ErrorMessage, anonLoginResponse.ErrorCode);
        }

        return await GetMediaAsync(referenceId, platformId);
    }

    private Task<ApiResponse<EmbeddedDigitalMessagesResponse>> GetMediaAsync(string referenceId, int platformId)
    {
        HttpHelperModel httpHelperModel;

        if (LoginTokenHelper.IsAnonymousUser)
        {
            httpHelperModel = BaseHelper.CreateHttpHelperModel(null, AnonClientId, null, false);
            // Reads back the token just saved or the one still valid from an earlier call.
            var anonToken = LoginTokenHelper.GetAnonToken(new KeyChainHelper(), AnonTokenType.AnonPennyBlackToken);
            httpHelperModel.AccessToken = anonToken.Value;
            httpHelperModel.TokenType = "Bearer";
            httpHelperModel.IsInsideLoggedInArea = false;
        }
        else
        {
            httpHelperModel = BaseHelper.CreateHttpHelperModel(null, pennyBlackClientId, null, false);
        }

        EmbeddedDigitalMessagesService embeddedDigitalMessagesService = new(HttpInstance, httpHelperModel);
        // A new service is made and subscribed on each call, so its status events reach this
        // object's subscribers.
        embeddedDigitalMessagesService.OnApiStatusUpdate += AnonLoginService_OnApiStatusUpdate;

        return embeddedDigitalMessagesService.GetMediaAsync(platformId, referenceId);
    }
}
