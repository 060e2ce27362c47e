/*
 * Wraps the account endpoints as awaited calls. Each method picks a verb and a path under
 * AccountUrl, passes the request model as the body where there is one, and returns ServiceBase's
 * ApiResponse. Every call may therefore first refresh an expired access token, and each throws
 * UnauthorisedException on a 401.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Models.WebService.Registration;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.Network.Model.MyAccount.Response;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// The account's own data: details, contact numbers, password, addresses, deletion, and the
    /// creation of a new account.
    /// </summary>
    public class MyAccountService : ServiceBase
    {
        /// <summary>
        /// Unlike the other services here, this one lets the timeout be set per instance; it
        /// defaults to the base's 30 seconds.
        /// </summary>
        public MyAccountService(HttpClient client, HttpHelperModel helperModel, int timeoutSeconds = 30) : base(client, helperModel, timeoutSeconds)
        {
        }

        public Task<ApiResponse<UserDetailsResponseModel>> GetUserDetailsAsync() =>
            SendAsync<UserDetailsResponseModel>(HttpMethod.Get, AccountUrl.Account("details"));

        /// <summary>
        /// Reading and saving use the same details path; only the verb tells them apart.
        /// </summary>
        public Task<ApiResponse<UserDetailsResponseModel>> SavePersonalDetailsAsync(PersonalDetailsRequestModel model) =>
            SendAsync<UserDetailsResponseModel>(HttpMethod.Put, AccountUrl.Account("details"), model);

        /// <summary>
        /// The server answers with a new access token for the changed account.
        /// </summary>
        public Task<ApiResponse<AccessTokenResultModel>> SaveContactNumbersAsync(ContactNumbersRequestModel model) =>
            SendAsync<AccessTokenResultModel>(HttpMethod.Put, AccountUrl.Account("contact-numbers"), model);

        public Task<ApiResponse<ChangePasswordResponseModel>> ChangePasswordAsync(ChangePasswordRequestModel model) =>
            SendAsync<ChangePasswordResponseModel>(HttpMethod.Put, AccountUrl.Account("password"), model);

        /// <summary>
        /// Deletion is a POST with a body to a 'delete' path, and its answer has the same Type and
        /// Message shape as a password change.
        /// </summary>
        public Task<ApiResponse<ChangePasswordResponseModel>> DeleteAccountAsync(DeleteAccountRequestModel model) =>
            SendAsync<ChangePasswordResponseModel>(HttpMethod.Post, AccountUrl.Account("delete"), model);

        public Task<ApiResponse<List<UserAddressModel>>> GetAddressesAsync() =>
            SendAsync<List<UserAddressModel>>(HttpMethod.Get, AccountUrl.Account("addresses"));

        /// <summary>
        /// model.ID is read before SendAsync runs, so a null model throws NullReferenceException to
        /// the caller instead of becoming a failed response. The ID is appended without escaping.
        /// </summary>
        public Task<ApiResponse<UpdateUserAddressResponseModel>> UpdateAddressAsync(UpdateUserAddressRequestModel model) =>
            SendAsync<UpdateUserAddressResponseModel>(HttpMethod.Put, AccountUrl.Account("addresses/" + model.ID), model);

        /// <summary>
        /// The answer is parsed as the same type that was sent.
        /// </summary>
        public Task<ApiResponse<NewUserRequestBody>> CreateUserAsync(NewUserRequestBody model) =>
            SendAsync<NewUserRequestBody>(HttpMethod.Post, AccountUrl.Users(), model);
    }
}
