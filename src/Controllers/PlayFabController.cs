using FS.Controllers;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Singleton that keeps the player's progress in PlayFab user data: on login the cloud copy is
    /// merged into the local one and the result is saved back.
    /// </summary>
    public class PlayFabController : AbstractController<PlayFabController>
    {
        public void Login(string playFabId)
        {
            GameDataController.Instance.PlayerPlayFabID = playFabId;
            PlayFabClientAPI.GetUserData(new GetUserDataRequest
            {
                PlayFabId = playFabId
            },
                OnUserDataLoaded, OnPlayFabError);
        }

        /// <summary>
        /// Uploads the local progress. Runs on every quit to the menu, so it does nothing unless a
        /// player is signed in and the cloud copy has been merged once (IsInSync, cleared on
        /// logout); an earlier save would overwrite cloud progress not yet merged.
        /// </summary>
        public void SaveData()
        {
            if (
                !GameDataController.Instance.HasUserId ||
                !GameDataController.Instance.IsInSync
            )
            {
                return;
            }

            Dictionary<string, string> data = new Dictionary<string, string>();
            GameDataController.Instance.SyncToDictionary(ref data);
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
            {
                Data = data
            },
                result => Debug.Log("Player data saved"), OnPlayFabError);
        }

        private void OnUserDataLoaded(GetUserDataResult result)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            foreach (KeyValuePair<string, UserDataRecord> entry in result.Data)
            {
                data.Add(entry.Key, entry.Value.Value);
            }
            GameDataController.Instance.SyncFromDictionary(ref data);
            SaveData();
        }

        private void OnPlayFabError(PlayFabError error)
        {
            Debug.Log("PlayFab: " + error.ErrorMessage);
        }
    }
}
