// Stand-in for the PlayFab SDK (PlayFab, PlayFab.ClientModels), the game's sign-in and cloud-save
// server: it can't be reached from here, so every call answers through its error callback.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage = "PlayFab cannot be reached";
    }

    public static class PlayFabClientAPI
    {
        /// <summary>
        /// Each call here invokes errorCallback before it returns and never invokes resultCallback.
        /// The SDK answers through either callback only after the request completes.
        /// </summary>
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            errorCallback?.Invoke(new PlayFabError());
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            errorCallback?.Invoke(new PlayFabError());
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            errorCallback?.Invoke(new PlayFabError());
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithFacebookRequest
    {
        public bool? CreateAccount;
        public string AccessToken;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }
}
