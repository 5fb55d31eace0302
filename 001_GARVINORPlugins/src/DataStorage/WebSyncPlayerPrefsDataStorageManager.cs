/*
 * Extends the PlayerPrefs storage so every local read also pulls the player's data from a server,
 * and every local write also pushes it. Both requests are WWW form POSTs keyed by the player ID. A
 * local version number, kept in its own PlayerPrefs key, follows the server: each accepted push
 * raises it by one, and a pull whose version does not fit it replaces the local data. The
 * isPulling and isPushing flags let only one request run at a time, and a push refused by a
 * running push or by the cooldown waits in pendingPushObjectsSerial until Update retries it.
 */
using GARVINOR.Plugins.Application;
using GARVINOR.Plugins.String;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace GARVINOR.Plugins.DataStorage
{
    /// <summary>
    /// Allows player data to be synchronized with remote server.
    /// </summary>
    public class WebSyncPlayerPrefsDataStorageManager<T_DATA> : PlayerPrefsDataStorageManager<T_DATA> where T_DATA : StorableObject, new()
    {
        /// <summary>
        /// Receives the serial and the version parsed from a pull response that began with
        /// pullOKResponsePrefix.
        /// </summary>
        public delegate void OnPlayerDataPullSuccessHandler(string objectsSerial, int removeVersion);
        /// <summary>
        /// Called only after the server answers a push with exactly pushOKResponse; the pushes from
        /// WriteObjectsSerial and Update pass no handler.
        /// </summary>
        public delegate void OnPlayerDataPushSuccessHandler();

        #region PullConfig

        /// <summary>
        /// URL to get player data.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("getPlayerDataURL")]
        private string playerDataPullURL;

        /// <summary>
        /// Prefix for pull OK response.
        /// </summary>
        [SerializeField]
        private string pullOKResponsePrefix = "OK";

        /// <summary>
        /// Separator to split data in server response.
        /// </summary>
        [SerializeField]
        private char pullDataSeparator = '|';

        /// <summary>
        /// Get request time out.
        /// </summary>
        [SerializeField]
        private float pullRequestTimeout;

        #endregion

        #region PushConfig

        /// <summary>
        /// URL to set player data.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("setPlayerDataURL")]
        private string playerDataPushURL;

        /// <summary>
        /// OK response from server when push request completed.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("setOKResponse")]
        private string pushOKResponse = "OK";

        /// <summary>
        /// Version miss match response from server when push request completed.
        /// </summary>
        [SerializeField]
        private string pushVersionMissmatchResponse = "VM";

        /// <summary>
        /// Set request got time out.
        /// </summary>
        [SerializeField]
        private float pushRequestTimeout;

        /// <summary>
        /// Cooldown time between two consecutive set request.
        /// </summary>
        [SerializeField]
        private float pushRequestCooldown;

        #endregion

        /// <summary>
        /// Pull player data coroutine request completion flag.
        /// </summary>
        public bool IsPlayerDataPullRequestComplete { get; private set; }

        /// <summary>
        /// Indicate player data pull process status.
        /// </summary>
        private bool isPullingPlayerData;

        /// <summary>
        /// Indicate player data push process status.
        /// </summary>
        private bool isPushingPlayerData;

        /// <summary>
        /// Serialized objects that would be pushed to server.
        /// </summary>
        private string pendingPushObjectsSerial;

        /// <summary>
        /// Time of previous set ends.
        /// </summary>
        private float previousPushTime;

        /// <summary>
        /// Returns the local data version player pref key.
        /// </summary>
        /// <returns></returns>
        private string GetDataVersionPlayerPrefKey()
        {
            // The key changes with the serialization version, so for example storage key "Save"
            // and version 2 give "Save_Version_v2", and a new serialization version starts its own
            // counter.
            return string.Format("{0}_Version_v{1}", storagePlayerPrefKey, serializationVersion);
        }

        /// <summary>
        /// Returns the local data version.
        /// </summary>
        /// <returns></returns>
        private int GetLocalVersion()
        {
            // Defaults to 1 when nothing was stored, so the first push of a fresh install sends
            // version 1.
            return PlayerPrefs.GetInt(GetDataVersionPlayerPrefKey(), 1);
        }

        /// <summary>
        /// Sets the local data version.
        /// </summary>
        /// <param name="version"></param>
        private void SetLocalVersion(int version)
        {
            Debug.LogFormat("{0}: New local version > {1}", GetType(), version);
            PlayerPrefs.SetInt(GetDataVersionPlayerPrefKey(), version);
        }

        /// <summary>
        /// Reads player prefs serialized objects string.
        /// </summary>
        /// <returns></returns>
        protected override string ReadObjectsSerial()
        {
            // The local serial is returned at once. The pull below finishes in later frames, and
            // its callback may then replace the data loaded from this serial.
            string localObjectsSerial = base.ReadObjectsSerial();

            // Captured before the pull starts, so the callback compares the server against the
            // version this serial was saved under, even if a push changes it meanwhile.
            int localVersion = GetLocalVersion();

            // Outside play mode no coroutine is started, and only local data is used.
            if (UnityEngine.Application.isPlaying)
            {
                StartCoroutine(PullPlayerDataCoroutine((string remoteObjectsSerial, int remoteVersion) =>
                {
                    // The local version is kept one above the last version the server accepted, so
                    // a matching remote has localVersion - 1. For example, local 5 matches remote
                    // 4, while remote 7 sets local to 8 and loads the remote serial.
                    if (remoteVersion != localVersion - 1)
                    {
                        Debug.LogWarningFormat("{0}: Remote version ({1}) different from local ({2}), overriding local data!", GetType(), remoteVersion, localVersion);
                        Debug.LogFormat("localObjectsSerial={0}", localObjectsSerial);
                        Debug.LogFormat("remoteObjectsSerial={0}", remoteObjectsSerial);

                        // The version is set before SaveObjects runs, so anything that save pushes
                        // carries the remote-based version.
                        SetLocalVersion(remoteVersion + 1);
                        LoadObjects(remoteObjectsSerial);
                        SaveObjects();
                    }
                    else if (remoteObjectsSerial != localObjectsSerial)
                    {
                        Debug.LogWarningFormat("{0}: Remote data different from local, overriding remote data!", GetType());
                        Debug.LogFormat("localObjectsSerial={0}", localObjectsSerial);
                        Debug.LogFormat("remoteObjectsSerial={0}", remoteObjectsSerial);

                        SaveObjects();
                    }
                }));
            }

            return localObjectsSerial;
        }

        /// <summary>
        /// Retrieves player data from server.
        /// </summary>
        /// <param name="onPlayerDataPullSuccess">Success handler method</param>
        /// <returns></returns>
        private IEnumerator PullPlayerDataCoroutine(OnPlayerDataPullSuccessHandler onPlayerDataPullSuccess = null)
        {
            // A pull that overlaps another pull or a push is dropped, yet
            // IsPlayerDataPullRequestComplete is still set, so the flag reads true even though no
            // request was made.
            if (isPullingPlayerData)
            {
                Debug.LogWarningFormat("{0}: Already pulling player data, pull cancelled!", GetType());
                IsPlayerDataPullRequestComplete = true;
                yield break;
            }

            if (isPushingPlayerData)
            {
                Debug.LogWarningFormat("{0}: Already pushing player data, pull cancelled!", GetType());
                IsPlayerDataPullRequestComplete = true;
                yield break;
            }

            Debug.LogFormat("{0}: Pulling player data...", GetType());
            isPullingPlayerData = true;

            string objectsSerial = null;

            WWWForm form = new WWWForm();
            // The server finds the player by the id field taken from ApplicationTools.GetPlayerID.
            form.AddField("id", ApplicationTools.GetPlayerID());

            WWW www = new WWW(playerDataPullURL, form);

            // The timeout uses realtimeSinceStartup, which ignores Time.timeScale, so it runs even
            // while the game is paused. A timeout of zero or less waits with no limit.
            float requestTime = Time.realtimeSinceStartup;
            while (!www.isDone)
            {
                yield return null;
                if (pullRequestTimeout > 0
                    &&
                    Time.realtimeSinceStartup > requestTime + pullRequestTimeout)
                {
                    Debug.LogWarningFormat("{0}: Pull request timeout", GetType());
                    break;
                }
            }

            bool success = false;
            int remoteVersion = -1;

            if (!www.isDone || !www.error.IsNullOrEmpty())
            {
                Debug.LogWarningFormat("{0}: Player data pull failed (www error): {1}", GetType(), www.error);
            }
            else if (www.text.StartsWith(pullOKResponsePrefix))
            {
                // After the prefix the text is version, separator, serial. With the defaults,
                // "OK7|abc" yields remoteVersion 7 and serial "abc"; any text after a second
                // separator is not part of the serial. A reply without a separator or a number
                // fails like any other.
                string getData = www.text.Substring(pullOKResponsePrefix.Length);
                string[] getDataSplit = getData.Split(pullDataSeparator);

                if (getDataSplit.Length > 1 && int.TryParse(getDataSplit[0], out remoteVersion))
                {
                    objectsSerial = getDataSplit[1];

                    Debug.LogFormat("{0}: Player data successfully pulled (remoteVersion={1})!", GetType(), remoteVersion);
                    success = true;
                }
                else
                {
                    Debug.LogWarningFormat("{0}: Player data pull failed (www ok): {1}", GetType(), www.text);
                }
            }
            else
            {
                Debug.LogWarningFormat("{0}: Player data pull failed (www ok): {1}", GetType(), www.text);
            }
            www.Dispose();

            // The flags are cleared before the success handler runs, so saves made inside it are
            // not refused by the already-pulling check in PushPlayerData.
            IsPlayerDataPullRequestComplete = true;
            isPullingPlayerData = false;

            if (success && onPlayerDataPullSuccess != null)
            {
                onPlayerDataPullSuccess(objectsSerial, remoteVersion);
            }
        }

        /// <summary>
        /// Writes serialized objects to player prefs.
        /// </summary>
        /// <param name="serializedObjects"></param>
        /// <returns></returns>
        protected override void WriteObjectsSerial(string objectsSerial)
        {
            // The base write happens first, so local storage is updated even when the push is
            // refused or fails.
            base.WriteObjectsSerial(objectsSerial);

            if (UnityEngine.Application.isPlaying)
            {
                PushPlayerData(objectsSerial);
            }
        }

        /// <summary>
        /// Returns if is in cooldown.
        /// </summary>
        /// <returns></returns>
        private bool IsPushRequestCoolingdown()
        {
            // The cooldown counts from the moment the previous push started, since PushPlayerData
            // sets previousPushTime. With a cooldown of 5 and a push at 100 s, pushes wait until
            // 105 s. A cooldown of zero or less disables it.
            return pushRequestCooldown > 0
                &&
                Time.realtimeSinceStartup < previousPushTime + pushRequestCooldown;
        }

        /// <summary>
        /// Pushes player data to server.
        /// </summary>
        /// <param name="onPlayerDataPushSuccess">Success handler method.</param>
        private void PushPlayerData(string objectsSerial, OnPlayerDataPushSuccessHandler onPlayerDataPushSuccess = null)
        {
            // A push that arrives during a pull is dropped, not queued.
            if (isPullingPlayerData)
            {
                Debug.LogWarningFormat("{0}: Already pulling player data, push cancelled!", GetType());
                return;
            }

            if (isPushingPlayerData)
            {
                Debug.LogFormat("{0}: Already pushing player data, push delayed!", GetType());

                // Only the newest refused serial is kept, and it overwrites any earlier pending
                // one.
                pendingPushObjectsSerial = objectsSerial;
                return;
            }

            if (IsPushRequestCoolingdown())
            {
                Debug.LogWarningFormat("{0}: Push request cooldown not over, push delayed!", GetType());

                pendingPushObjectsSerial = objectsSerial;
                return;
            }

            // The timestamp is taken when the request starts, not when it ends.
            previousPushTime = Time.realtimeSinceStartup;

            StartCoroutine(PushPlayerDataCoroutine(objectsSerial, onPlayerDataPushSuccess));
        }

        /// <summary>
        /// Pushes player data to server.
        /// </summary>
        /// <param name="onPlayerDataPushSuccess">Success handler method.</param>
        /// <returns></returns>
        private IEnumerator PushPlayerDataCoroutine(string objectsSerial, OnPlayerDataPushSuccessHandler onPlayerDataPushSuccess = null)
        {
            isPushingPlayerData = true;

            // Pending is cleared because this push carries the newest serial. Writes made while it
            // runs become the next pending serial.
            pendingPushObjectsSerial = null;

            int localVersion = GetLocalVersion();
            Debug.LogFormat("{0}: Pushing player data (localVersion={1})...", GetType(), localVersion);

            WWWForm form = new WWWForm();
            form.AddField("id", ApplicationTools.GetPlayerID());
            form.AddField("data", objectsSerial);
            // The version sent is the current local version, and an OK answer moves the local
            // version to that value plus one.
            form.AddField("version", localVersion);

            WWW www = new WWW(playerDataPushURL, form);

            float requestTime = Time.realtimeSinceStartup;
            while (!www.isDone)
            {
                yield return null;
                if (pushRequestTimeout > 0
                    &&
                    Time.realtimeSinceStartup > requestTime + pushRequestTimeout)
                {
                    Debug.LogWarningFormat("{0}: Push request timeout", GetType());
                    break;
                }
            }

            bool reloadObjects = false;

            if (!www.isDone || !www.error.IsNullOrEmpty())
            {
                Debug.LogWarningFormat("{0}: Player data push failed (www error): {1}", GetType(), www.error);
            }
            else if (www.text == pushOKResponse)
            {
                Debug.LogFormat("{0}: Player data successfully pushed!", GetType());

                // For example, pushing version 3 and getting OK sets local to 4, so the next pull
                // expects remote version 3.
                SetLocalVersion(localVersion + 1);

                if (onPlayerDataPushSuccess != null)
                {
                    onPlayerDataPushSuccess();
                }
            }
            else if (www.text == pushVersionMissmatchResponse)
            {
                Debug.LogWarningFormat("{0}: Player data version missmatch during push, reloading data...", GetType());

                reloadObjects = true;
            }
            else
            {
                Debug.LogWarningFormat("{0}: Player data push failed (www ok): {1}", GetType(), www.text);
            }
            www.Dispose();

            // The push flag is cleared before ReloadObjects, so a pull or push started by the
            // reload is not refused as overlapping this push.
            isPushingPlayerData = false;

            if (reloadObjects)
            {
                ReloadObjects();
            }
        }

        private void Update()
        {
            // Each frame, once the cooldown is over, the newest refused serial is retried. If a
            // push is still running, PushPlayerData keeps it pending again, so the retry repeats
            // until a push actually starts.
            if (!pendingPushObjectsSerial.IsNullOrEmpty()
                && !IsPushRequestCoolingdown())
            {
                PushPlayerData(pendingPushObjectsSerial);
            }
        }
    }
}
