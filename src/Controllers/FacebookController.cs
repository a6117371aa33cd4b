/*
 * Drives a Facebook login that is then exchanged for a PlayFab session. Start initializes the SDK.
 * Once the SDK reports ready, a session it already holds goes straight on to PlayFab. LogIn starts
 * a fresh login only after initialization and only when nobody is logged in. A successful Facebook
 * result sends the current access token to PlayFab with account creation enabled, and
 * PlayFabController receives the resulting PlayFab id; a failed, cancelled or empty result on
 * either step calls onLoginFail.
 */
using Facebook.Unity;
using FS.Controllers;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class FacebookController : AbstractController<FacebookController>
    {
        public delegate void OnLoginStart();
        public OnLoginStart onLoginStart;

        public delegate void OnLoginFail();
        public OnLoginFail onLoginFail;

        public bool IsLoggedIn
        {
            get
            {
                return FB.IsLoggedIn;
            }
        }

        /// <summary>
        /// Set only by the SDK init callback; until then LogIn returns without doing anything.
        /// </summary>
        private bool isInitialized;
        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        // Start is called before the first frame update
        private void Start()
        {
            FB.Init(OnFBInitialized);
        }

        public void LogIn()
        {
            if (
                !isInitialized ||
                IsLoggedIn
            )
            {
                return;
            }

            onLoginStart();
            FB.LogInWithReadPermissions(null, OnFBLogIn);
        }

        public void LogOut()
        {
            // Resets the flag that SyncFromDictionary sets after a merge, so it reads false until
            // the next merge.
            GameDataController.Instance.IsInSync = false;
            FB.LogOut();
        }

        private void OnFBLogIn(ILoginResult result)
        {
            if (
                result == null ||
                !string.IsNullOrEmpty(result.Error) ||
                result.Cancelled
            )
            {
                // The ?. on the next line matters because this branch also runs for a null result.
                onLoginFail();
                Debug.Log("Cannot log in " + result?.Error);
                return;
            }

            PlayFabLogin();
        }

        private void PlayFabLogin()
        {
            PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest
            {
                CreateAccount = true,
                AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString
            },
                OnPlayfabFacebookAuthComplete, OnPlayfabFacebookAuthFailed);
        }

        private void OnPlayfabFacebookAuthComplete(LoginResult result)
        {
            PlayFabController.Instance.Login(result.PlayFabId);
        }

        private void OnPlayfabFacebookAuthFailed(PlayFabError error)
        {
            onLoginFail();
        }

        private void OnFBInitialized()
        {
            isInitialized = true;
            if (IsLoggedIn)
            {
                PlayFabLogin();
            }
        }
    }
}
