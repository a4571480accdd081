/*
 * Connects the game to an HTTP backend and caches what it returns. Static methods on PlayerProfile
 * check that setGame and a login have run, then start a coroutine on a lazily created,
 * scene-persistent instance. Each coroutine posts a form with a hash field, waits up to
 * loginTimeOut, parses the SimpleJSON reply into static caches and then calls the caller's
 * callback. Login comes first: either device-only, or at the end of a Facebook or Google Play
 * sign-in chain whose plugin event handlers finish in loginWWW; the access token it stores gates
 * most later requests. Cached results (stage high scores, leaderboards, mail, QnA, extra levels,
 * player info) are read through static methods and properties that give zero, null or empty arrays
 * until a fetch succeeds. Cloud saves are queued and sent from LateUpdate at most once a second,
 * and Facebook profile pictures are kept on disk for pictureCacheDay days.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;

using SimpleJSON;

namespace ElbeTix
{
    /// <summary>
    /// Each name is sent verbatim as the action form field and concatenated into the request hash
    /// by updateMailWWW, so renaming a member changes what the server receives; Open and Delete
    /// also edit mailCache locally before the request starts.
    /// </summary>
    public enum MailAction { Open, Check, Delete, CollectAttachment }
    
    /// <summary>
    /// All session data lives in static fields shared by the static API and the instance
    /// coroutines; the one component instance runs coroutines, receives plugin events and ticks
    /// LateUpdate for queued cloud saves.
    /// </summary>
    public class PlayerProfile : MonoBehaviour
    {
        // Url of server
        static string serverUrl = "https://www.zalladex.com/";
        // PlayerProfile instance 
        private static PlayerProfile _instance;

        // Server info
        static SimpleJSON.JSONClass stageScoreJSON;

        // Leader Board Info
        static List<Ranking[]> leaderboardCache;
        /// <summary>
        /// Maps each score key to an object holding positions into leaderboardCache under
        /// leaderboard, leaderboardTop and leaderboardFriends, plus myRank and myScore from the
        /// last full leaderboard reply; it stays null until the first board arrives.
        /// </summary>
        static SimpleJSON.JSONClass leaderboardCacheIndex;

        // Game info on server
        static string gameID; // Game identification on Server
        /// <summary>
        /// Set only by a successful loginWWW, with double quotes stripped; while it is null most
        /// public requests refuse to start, and the two friend-upload coroutines wait for it.
        /// </summary>
        private static string _accessToken; // Access Token for server
        /// <summary>
        /// Created anew by getPlayerInfoWWW and then updated field by field by checkInWWW; null
        /// until getPlayerInfo has succeeded once.
        /// </summary>
        private static PlayerInfo _pinfo; // Player Info from the server
        
        // Profile Picture from facebook, google
        private static Texture2D _profilePic;
        // Pic caching day
        static int pictureCacheDay = 14;

        /// <summary>
        /// Filled from GooglePlayManager after a successful Google connection; its player ID and
        /// name feed the server login, and its image backs ProfilePic when no Facebook picture is
        /// ready.
        /// </summary>
        private static GooglePlayerTemplate gUserInfo;

        /// <summary>
        /// Language code sent with login and language requests; each login method and SetLang
        /// overwrite it, and the Facebook and Google chains read it later when their handlers
        /// finally call loginWWW.
        /// </summary>
        static string lang;

        /// <summary>
        /// Shared by the Facebook and Google login chains; a second login call before the first
        /// finishes replaces it, so only the latest caller hears the result.
        /// </summary>
        static ZallaDexProfileCallback loginCB;

        /// <summary>
        /// Held here because the static dialog-close handler receives only the event, not the URL
        /// passed to PromptRating.
        /// </summary>
        static string playStoreUrl;

        /// <summary>
        /// Seconds of frame time that every timed request waits before reporting WWW timeout, not
        /// only login; it is counted with Time.deltaTime, so it stretches with a slower
        /// Time.timeScale and stops advancing at a timeScale of 0.
        /// </summary>
        static float loginTimeOut = 15f;

        /// <summary>
        /// Replaced wholesale by getMailWWW and edited by updateMail and updateMailWWW; because it
        /// starts as an empty array, the Mail property can be iterated before any fetch.
        /// </summary>
        static Mail[] mailCache = new Mail[0];

        /// <summary>
        /// Rebuilt on each successful getQnAWWW; empty before the first one.
        /// </summary>
        static QnA[] QnACache = new QnA[0];

        /// <summary>
        /// Rebuilt on each successful getExtraLevelWWW, one entry per top-level key of the reply.
        /// </summary>
        static ExtraLevel[] ExtraLvlCache = new ExtraLevel[0];

        /// <summary>
        /// Used both as the initial size of the Texture2D that cached PNG bytes load into and as
        /// the width and height query values of the Graph picture request; fractional parts are
        /// truncated by the int casts.
        /// </summary>
        static Vector2 profilePicSize = new Vector2(200, 200);

        /// <summary>
        /// Becomes true once a Facebook picture has been read from disk or downloaded; until then
        /// ProfilePic falls back to the Google image or null.
        /// </summary>
        static bool profilePicReady = false;

        /// <summary>
        /// Static entry points start their coroutines on this component, so the getter creates it
        /// on first use instead of requiring one in a scene.
        /// </summary>
        public static PlayerProfile instance
        {
            get
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so a destroyed host is also replaced by a new one here.
                if (_instance == null)
                {
                    GameObject go = new GameObject();
                    _instance = go.AddComponent<PlayerProfile>();
                    go.name = "ZallaDex Login";
                    // Keeps the host across scene loads so running requests and subscribed plugin
                    // handlers survive a scene change.
                    DontDestroyOnLoad(go);
                }

                return _instance;
            }
        }

        ////////////////// Informations read from server /////////////

        public static int stageHiScore(string key)
        {
            // Returns 0 until retreiveStageScore has succeeded; afterwards a stage that was not in
            // the reply also yields 0 through AsInt.
            if (stageScoreJSON == null)
            {
                return 0;
            }
            else
            {
                return stageScoreJSON[key].AsInt;
            }
        }

        /// <summary>
        /// Returns the newest board fetched by retreiveLeaderboard for key, or null before any such
        /// fetch; the returned array is the same instance stored in leaderboardCache, so editing it
        /// edits the cache.
        /// </summary>
        public static Ranking[] readLeaderboard(string key)
        {
            // A missing SimpleJSON member compares equal to null, which is how a key with no
            // fetched board is detected without a separate existence test.
            if (leaderboardCacheIndex == null || leaderboardCacheIndex[key]["leaderboard"] == null)
            {
                return null;
            }
            else
            {
                // The index holds the position of the latest board in leaderboardCache; a key
                // whose board was never fetched has none.
                return leaderboardCache[leaderboardCacheIndex[key]["leaderboard"].AsInt];
            }
        }

        /// <summary>
        /// Same lookup as readLeaderboard, through the leaderboardTop position written by
        /// retreiveLeaderboardTopWWW.
        /// </summary>
        public static Ranking[] readLeaderboardTop(string key)
        {
            if (leaderboardCacheIndex == null || leaderboardCacheIndex[key]["leaderboardTop"] == null)
            {
                return null;
            }
            else
            {
                return leaderboardCache[leaderboardCacheIndex[key]["leaderboardTop"].AsInt];
            }
        }

        /// <summary>
        /// Same lookup as readLeaderboard, through the leaderboardFriends position written by
        /// retreiveLeaderboardFriendsWWW.
        /// </summary>
        public static Ranking[] readLeaderboardFriends(string key)
        {
            if (leaderboardCacheIndex == null || leaderboardCacheIndex[key]["leaderboardFriends"] == null)
            {
                return null;
            }
            else
            {
                return leaderboardCache[leaderboardCacheIndex[key]["leaderboardFriends"].AsInt];
            }
        }

        /// <summary>
        /// Rank from the last retreiveLeaderboard reply in which an entry had isMe equal to 1; 0
        /// before any fetch, when the player was absent from that reply, or when only top or
        /// friends boards were fetched for the key.
        /// </summary>
        public static int readMyRank(string key)
        {
            if (leaderboardCacheIndex == null)
            {
                return 0;
            }
            else
            {
                return leaderboardCacheIndex[key]["myRank"].AsInt;
            }
        }
        /// <summary>
        /// Score counterpart of readMyRank, giving 0 in the same cases.
        /// </summary>
        public static int readMyScore(string key)
        {
            if (leaderboardCacheIndex == null)
            {
                return 0;
            }
            else
            {
                return leaderboardCacheIndex[key]["myScore"].AsInt;
            }
        }

        /// <summary>
        /// Returns the cache array itself; getMailWWW and a Delete in updateMail swap in a new
        /// array, so callers should read this property again after those calls rather than keep an
        /// old reference.
        /// </summary>
        public static Mail[] Mail
        {
            get
            {
                return mailCache;
            }
        }

        /// <summary>
        /// Returns the cache array itself, which is replaced on each successful getQnA.
        /// </summary>
        public static QnA[] QnA
        {
            get
            {
                return QnACache;
            }
        }

        /// <summary>
        /// Returns the cache array itself, which is replaced on each successful getExtraLevel.
        /// </summary>
        public static ExtraLevel[] ExtraLevel
        {
            get
            {
                return ExtraLvlCache;
            }
        }

        /// <summary>
        /// Gets the player's access token. This will be response of loginWWW
        /// </summary>
        /// <value>The access token.</value>
        public static string AccessToken
        {
            get
            {
                return _accessToken;
            }
        }
        /// <summary>
        /// Gets the player's player info. Read when getPlayerInfo called
        /// </summary>
        /// <value>The player info.</value>
        public static PlayerInfo playerInfo
        {
            get
            {
                return _pinfo;
            }
        }
        /// <summary>
        /// Gets the player's Google account info.
        /// </summary>
        /// <value>The player google info.</value>
        public static GooglePlayerTemplate playerGoogleInfo
        {
            get
            {
                return gUserInfo;
            }
        }

        /// <summary>
        /// Sets the size of the profile pic. (Default: 200x200)
        /// </summary>
        /// <param name="size">Size.</param>
        public static void SetProfilePicSize(Vector2 size)
        {
            // Affects only later picture loads and Graph requests; a texture that is already
            // loaded keeps its size.
            profilePicSize = size;
        }

        /// <summary>
        /// Gets the profile pic of the player.
        /// </summary>
        /// <value>The profile pic.</value>
        public static Texture2D ProfilePic
        {
            get
            {
                // Once ready, a disk-cached or downloaded Facebook picture takes precedence over
                // the Google image.
                if (profilePicReady)
                {
                    return _profilePic;
                }

                // Without a Facebook picture, a Google sign-in supplies the image; with neither,
                // null is returned.
                if (gUserInfo != null)
                {
                    return gUserInfo.image;
                }

                return null;
            }
        }




        ////////////////// Public API /////////////
        
        /// <summary>
        /// Set the game identification on Server
        /// </summary>
        /// <param name="id">Identifier.</param>
        public static void setGame(string id)
        {
            // Must run before the other requests; each public request method checks gameID and
            // stops with a log line, a false result or an error callback while it is null.
            gameID = id;
        }

        /// <summary>
        /// Device based Login
        /// </summary>
        /// <param name="nick">Player name to save in server.</param>
        /// <param name="callback">Callback for result of login.  Returns WWW error, and response text.</param>
        public static bool login(string nick, string language, ZallaDexProfileCallback callback)
        {
            // Returns false only when setGame was not called; true means the request started, and
            // its outcome arrives later through callback.
            if (gameID == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.login : Game ID not set");
                return false;
            }

            lang = language;
            // Device login passes neither a Facebook nor a Google ID, so the request carries only
            // the nick, language, model and the device identifier that loginWWW adds.
            instance.StartCoroutine(instance.loginWWW(null, null, nick, language, callback));
            return true;
        }


        /// <summary>
        /// Static guards ensuring the plugin handlers are subscribed once for the whole session;
        /// subscribing on every login call would run each handler several times per event.
        /// </summary>
        static bool FBinit = false;
        static bool GoogleInit = false; // needed because below action cannot be duplicate
        /// <summary>
        /// Set by OnPlayerConnected on success and exposed through GameCenterReady.
        /// </summary>
        static bool gameCenterConnected = false;

        /// <summary>
        /// Silent game center connection.
        /// </summary>
        static void OnPlayerConnected(ISN_Result res)
        {
            // Only a successful result sets the flag; a failed result leaves an earlier true value
            // unchanged.
            if (res.IsSucceeded)
            {
                gameCenterConnected = true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether GameCenter is connected
        /// </summary>
        /// <value><c>true</c> if game center connected; otherwise, <c>false</c>.</value>
        public static bool GameCenterReady { get { return gameCenterConnected; } }

        /// <summary>
        /// Changes the language used by later requests such as languageWWW without starting a
        /// login.
        /// </summary>
        public static void SetLang(string l)
        {
            lang = l;
        }

        /// <summary>
        /// Facebook Login
        /// </summary>
        /// <param name="callback">Callback for result of facebook login. Play must call login after this.</param>
        public static bool loginFB(string language, ZallaDexProfileCallback callback)
        {
            // Returns false only when setGame was not called; otherwise the result reaches
            // callback at the end of the chain OnInit, OnAuth, OnUserDataLoaded and loginWWW.
            if (gameID == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.login : Game ID not set");
                return false;
            }
            lang = language;

            // Kept statically because the handlers below run later, on plugin events, and need the
            // caller's callback.
            loginCB = callback;
            // The five handlers are attached once per session; later calls skip this block and
            // only run Init again.
            if (!FBinit)
            {
                FBinit = true;
                SPFacebook.instance.OnInitCompleteAction += instance.OnInit;
                SPFacebook.instance.OnAuthCompleteAction += instance.OnAuth;
                SPFacebook.instance.OnUserDataRequestCompleteAction += instance.OnUserDataLoaded;
                SPFacebook.instance.OnAppRequestCompleteAction += instance.FbAppReqComplete;
                SPFacebook.instance.OnFriendsDataRequestCompleteAction += instance.OnFriendsDataLoaded;
            }

            // Init runs on every call, so OnInit fires again and picks Login or LoadUserData from
            // the plugin's current login state.
            SPFacebook.instance.Init();
            return true;
        }

        /// <summary>
        /// Google Login
        /// </summary>
        /// <param name="callback">Callback for result of google login. Play must call login after this.</param>
        public static bool loginGoogle(string language, ZallaDexProfileCallback callback)
        {
            // Returns false only when setGame was not called; otherwise the result reaches
            // callback after the connection, the achievement load and loginWWW have run in turn.
            if (gameID == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.login : Game ID not set");
                return false;
            }
            lang = language;

            // Same shared callback slot as the Facebook chain, so starting one chain while the
            // other is running redirects the result.
            loginCB = callback;

            // The three handlers are attached once per session; later calls only reconnect.
            if (!GoogleInit)
            {
                GoogleInit = true;
                GooglePlayConnection.ActionConnectionResultReceived += instance.OnGoogleConnectionComplete;
                GooglePlayManager.ActionFriendsListLoaded += instance.OnFriendListLoaded;
                GooglePlayManager.ActionAchievementsLoaded += instance.OnAchievmentsLoaded;
            }

            // The chain continues in OnGoogleConnectionComplete, and the server login is issued
            // from OnAchievmentsLoaded.
            SA_Singleton<GooglePlayConnection>.instance.connect();
            return true;
        }

        /// <summary>
        /// On success stores the Google player and starts the two loads whose handlers perform the
        /// server login and the friend upload; on failure reports to loginCB with no response text.
        /// </summary>
        void OnGoogleConnectionComplete(GooglePlayConnectionResult result)
        {
            if (result.IsSuccess)
            {
                gUserInfo = SA_Singleton<GooglePlayManager>.instance.player;

                // The server login depends on this load finishing, because OnAchievmentsLoaded is
                // where loginWWW starts.
                SA_Singleton<GooglePlayManager>.instance.LoadAchievements();
                SA_Singleton<GooglePlayManager>.instance.LoadConnectedPlayers();
            }
            else
            {
                loginCB.Invoke("Google login failed", null);
            }
        }

        /// <summary>
        /// Starts the Google friend upload at once; updateGFriendWWW itself waits until a login has
        /// stored an access token.
        /// </summary>
        void OnFriendListLoaded(GooglePlayResult result)
        {
            // Friend update request
            StartCoroutine(updateGFriendWWW(SA_Singleton<GooglePlayManager>.instance.friendsList.ToArray(), OnFriendUpdated));
        }

        /// <summary>
        /// Logs in with the Google player ID and name saved in OnGoogleConnectionComplete, so that
        /// handler must have succeeded first.
        /// </summary>
        void OnAchievmentsLoaded(GooglePlayResult result)
        {
            // login request
            StartCoroutine(loginWWW(null, gUserInfo.playerId, gUserInfo.name, lang, loginCB));
        }


        /// <summary>
        /// A session that is already logged in goes straight to loading user data; otherwise a
        /// login prompt follows and OnAuth continues the chain.
        /// </summary>
        void OnInit()
        {
            if (SPFacebook.instance.IsLoggedIn)
                SPFacebook.instance.LoadUserData();
            else
                SPFacebook.instance.Login();
        }

        /// <summary>
        /// Tests the plugin's login state after authentication instead of reading the result; a
        /// still-logged-out session ends the chain with an error to loginCB.
        /// </summary>
        void OnAuth(FBResult result)
        {
            if (SPFacebook.instance.IsLoggedIn)
                SPFacebook.instance.LoadUserData();
            else
                loginCB.Invoke("ElbeTix.PlayerProfile.loginFB: Auth failed", null);
        }

        /// <summary>
        /// With user data available, starts the server login with the Facebook ID, the profile
        /// picture load and a friend request for up to 500 entries, all running side by side.
        /// </summary>
        void OnUserDataLoaded(FBResult result)
        {
            if (SPFacebook.instance.userInfo != null)
            {
                instance.StartCoroutine(instance.loginWWW(SPFacebook.instance.userInfo.id, null, SPFacebook.instance.userInfo.name, lang, loginCB));
                StartCoroutine(profilePicLoader(SPFacebook.instance.userInfo.id));

                // Completion arrives in OnFriendsDataLoaded, which may run before loginWWW has
                // stored the token.
                SPFacebook.instance.LoadFrientdsInfo(500);
            }
            else
            {
                loginCB.Invoke("ElbeTix.PlayerProfile.loginFB: Unable to read user info", null);
            }
        }

        /// <summary>
        /// Copies each friend's ID into a string array and uploads the list; when there are no
        /// friends nothing is sent.
        /// </summary>
        void OnFriendsDataLoaded(FBResult res)
        {
            string[] fids = new string[SPFacebook.instance.friendsList.Count];

            if (SPFacebook.instance.friendsList.Count < 1)
            {
                return;
            }

            for (int cnt = 0; cnt < SPFacebook.instance.friendsList.Count; cnt++)
            {
                fids[cnt] = SPFacebook.instance.friendsList[cnt].id;
            }

            StartCoroutine(updateFriendWWW(fids, OnFriendUpdated));
        }

        /// <summary>
        /// Completion target for friend uploads; the error and reply are not examined.
        /// </summary>
        void OnFriendUpdated(string err, string message)
        {
        }


        // Update Friend List
        public IEnumerator updateFriendWWW(string[] friendList, ZallaDexProfileCallback callback)
        {
            // Posts the Facebook friend IDs as one comma-joined field, so IDs 11 and 22 travel as
            // 11,22.
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            // Friend data can arrive before the login reply, so this polls once per frame until a
            // token exists; if no login ever succeeds the coroutine keeps polling for as long as
            // the host object lives.
            while (_accessToken == null)
            {
                yield return null;
            }
            form.AddField("accessToken", _accessToken); 
            form.AddField("friendList", string.Join(",", friendList));
            // The hash covers only the game ID and token, not the friend list.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            WWW wwwPost = new WWW(serverUrl + "updateFriend.php", form);
            // Waits for completion without the loginTimeOut limit that most other requests use.
            yield return wwwPost;
            if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                // A non-empty error field in the reply goes to the callback together with the raw
                // text; an absent or empty field counts as success.
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);                   
                }
                else
                {
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        // Update Friend List
        public IEnumerator updateGFriendWWW(string[] friendList, ZallaDexProfileCallback callback)
        {
            // Google counterpart of updateFriendWWW with the same fields, token wait and error
            // handling, posted to a separate script.
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            while (_accessToken == null)
            {
                yield return null;
            }
            form.AddField("accessToken", _accessToken);
            form.AddField("friendList", string.Join(",", friendList));
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            WWW wwwPost = new WWW(serverUrl + "updateGFriend.php", form);
            yield return wwwPost;
            if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }


        // Login with Garaph Image caching!
        IEnumerator profilePicLoader(string fbid)
        {
            // read profile image from file if exist. 
            FileInfo finfo = new FileInfo(Application.persistentDataPath + "/" + fbid + ".png");
            // The disk copy is used only when both the PNG file and its timestamp in PlayerPrefs,
            // keyed by the Facebook ID, exist; a file without a timestamp is downloaded again and
            // overwritten.
            if (finfo != null && finfo.Exists && PlayerPrefs.HasKey(fbid))
            {
                // check the last access time
                DateTime lastTime = DateTime.Parse(PlayerPrefs.GetString(fbid), System.Globalization.DateTimeFormatInfo.CurrentInfo);
                // The stored time is parsed with the current culture, matching the format it is
                // written with further down.
                TimeSpan timePassed = DateTime.Now - lastTime;
                double dayPassed = timePassed.TotalDays;
                // we keep local cache for 14 days, after two weeks, we download again
                if (dayPassed <= pictureCacheDay)
                {
                    // Example: a picture saved 10.5 days ago gives dayPassed 10.5, within the
                    // 14-day limit, so it is read from disk; at 14.2 days the file is deleted and
                    // fetched again.
                    byte[] picFile = File.ReadAllBytes(Application.persistentDataPath + "/" + fbid + ".png");
                    // LoadImage replaces the texture's size with the PNG's own dimensions, so the
                    // size given here matters only until the bytes load.
                    _profilePic = new Texture2D((int)profilePicSize.x, (int)profilePicSize.y);
                    _profilePic.LoadImage(picFile);
                    // texture is not ready at start
                    profilePicReady = true;

                    // Ends the coroutine so no network request is made for a fresh cached picture.
                    yield break;
                }
                else
                {
                    // Removing the stale file first means that, if the download below fails, no
                    // file remains and the next call tries the network again.
                    File.Delete(Application.persistentDataPath + "/" + fbid + ".png");
                }
            }
            
            // Graph picture request for this ID at profilePicSize, which is 200 by 200 unless
            // SetProfilePicSize changed it.
            WWW imageRequest = new WWW("https://graph.facebook.com/" + fbid + "/picture?width=" + ((int)profilePicSize.x).ToString() + "&height=" + ((int)profilePicSize.y).ToString());
            yield return imageRequest;
	
            // On a download error nothing is stored and profilePicReady keeps its previous value.
            if (imageRequest.error == null)
            {
                // texture is not ready at start
                profilePicReady = true;
                _profilePic = imageRequest.texture;
                // Re-encodes the downloaded texture as PNG for the disk cache, then records the
                // current time so the age check above can measure it later.
                File.WriteAllBytes(Application.persistentDataPath + "/" + fbid + ".png", _profilePic.EncodeToPNG());
                // save current date to the player prefs
                PlayerPrefs.SetString(fbid, DateTime.Now.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo));

            }
        }

        /// <summary>
        /// Sends the Facebook ID when one is given, otherwise the Google ID, never both; with
        /// neither it is a device-only login, and the token from a successful reply is stored for
        /// all later requests.
        /// </summary>
        public IEnumerator loginWWW(string fb, string google, string nick, string lang, ZallaDexProfileCallback callback)
        {
            // Unity's per-device identifier is both a form field and part of the hash.
            string device = SystemInfo.deviceUniqueIdentifier;

            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("nick", nick);
            form.AddField("device", device);
            form.AddField("lang", lang);
            form.AddField("model", SystemInfo.deviceModel);

            if (fb != null)
            {
                form.AddField("fb", fb);
                
            }
            else if (google != null)
            {
                form.AddField("google", google);
            }

            // The login hash binds the game ID to the device identifier rather than to a token,
            // since no token exists yet.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + device));

            WWW wwwPost = new WWW(serverUrl + "login.php", form);
            // The timed wait used by most requests polls isDone each frame and gives up after
            // loginTimeOut seconds of frame time, which is about 900 frames at 60 frames per
            // second; a timed-out request is left running and its later result goes nowhere.
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            // Timeout is tested first, so error is only read on a finished request.
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                // The cast assumes the reply is a JSON object; the error field is read from it
                // before anything else.
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // saving player profile info
                    _accessToken = (string)json["accessToken"];
                    // Strips any double quotes from the token before it is reused in forms and
                    // hashes.
                    _accessToken = _accessToken.Replace("\"", string.Empty);
                    
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        /// <summary>
        /// Returns false when setGame or a login has not happened; otherwise the outcome comes
        /// through callback, and playerInfo is replaced on success.
        /// </summary>
        public static bool getPlayerInfo(ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.getPlayerInfo : Game ID not set");
                return false;
            }

            if (_accessToken == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.getPlayerInfo : No access token");
                return false;
            }

            instance.StartCoroutine(instance.getPlayerInfoWWW(callback));
            return true;
        }

        public IEnumerator getPlayerInfoWWW(ZallaDexProfileCallback callback)
        {
            // Only the game ID and token enter this request's hash.
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            WWW wwwPost = new WWW(serverUrl + "playerInfo.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // A new PlayerInfo replaces the previous one, so any field not set below takes
                    // its default value.
                    _pinfo = new PlayerInfo();
                    _pinfo.pid = ((string)json["pid"]).Replace("\"", string.Empty);
                    // Nine-character player IDs are grouped in threes for display, so 123456789
                    // becomes 123.456.789; IDs of any other length are kept as received.
                    if (_pinfo.pid.Length == 9)
                    {
                        _pinfo.pid = _pinfo.pid.Substring(0, 3) + '.' + _pinfo.pid.Substring(3, 3) + '.' + _pinfo.pid.Substring(6, 3);
                    }
                    _pinfo.nick = ((string)json["nick"]).Replace("\"", string.Empty);
                    // An absent googleID or fbID becomes an empty string, so later Length checks
                    // need no null test.
                    _pinfo.googleID = json["googleID"] == null ? string.Empty : ((string)json["googleID"]).Replace("\"", string.Empty);
                    _pinfo.fbID = json["fbID"] == null ? string.Empty : ((string)json["fbID"]).Replace("\"", string.Empty);
                    _pinfo.checkinRow = json["checkinRow"].AsInt;
                    _pinfo.checkinTotal = json["checkinTotal"].AsInt;
                    // A player with no current streak may always check in; otherwise canCollect
                    // must be positive, so checkinRow 3 with canCollect 0 gives false.
                    _pinfo.canCheckin = _pinfo.checkinRow == 0 ? true : (json["canCollect"].AsFloat > 0) ? true : false;
                    _pinfo.friendCount = json["frdCount"].AsInt;

                    // Next day of a seven-day cycle: row 3 gives 4, while row 7 gives 8, which
                    // wraps to 1.
                    _pinfo.nextCheckin = _pinfo.checkinRow + 1;
                    if (_pinfo.nextCheckin > 7) { _pinfo.nextCheckin = 1; }

                    // if facebook userinfo null, picture loader both google and facebook picture input
                    // if facebook pic exist, skip this code.
                    if (SPFacebook.instance.userInfo == null && _pinfo.fbID.Length > 0)
                    {
                        // Runs only when this session has no Facebook user data but the account
                        // carries a Facebook ID, such as after a device login, so the picture
                        // still loads.
                        StartCoroutine(profilePicLoader(_pinfo.fbID)); 
                    }

                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        /// <summary>
        /// Returns false when setGame or a login is missing; otherwise the version goes to the
        /// server and the reply rebuilds the ExtraLevel cache.
        /// </summary>
        public static bool getExtraLevel(int version, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.getExtraLevel : Game ID not set");
                return false;
            }

            if (_accessToken == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.getExtraLevel : No access token");
                return false;
            }

            instance.StartCoroutine(instance.getExtraLevelWWW(version, callback));
            return true;
        }

        public IEnumerator getExtraLevelWWW(int version, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("version", version);
            // The version is sent but not included in the hash.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            WWW wwwPost = new WWW(serverUrl + "extraLevel.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // Each top-level key of the reply is a level ID whose value holds levelData,
                    // remainSec and taken; the cache is sized from the key count.
                    ExtraLvlCache = new ExtraLevel[json.Count];
                    int cnt = 0;
                    while (cnt < json.Count)
                    {
                        ExtraLvlCache[cnt].levelID = json.getKeyAt(cnt);
                        // levelData keeps the serialised text of that JSON node instead of a
                        // parsed object.
                        ExtraLvlCache[cnt].levelData = json[cnt]["levelData"].ToString();
                        ExtraLvlCache[cnt].remainingSeconds = json[cnt]["remainSec"].AsFloat;
                        ExtraLvlCache[cnt].taken = json[cnt]["taken"].AsInt;

                        cnt++;
                    }
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        /// <summary>
        /// Daily check in.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void checkIn(ZallaDexProfileCallback callback)
        {
            // This method and the void request methods after it report a missing game ID or token
            // through the callback with a null response, instead of logging and returning false.
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.checkIn : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.checkIn : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.checkInWWW(callback));
        }

        public IEnumerator checkInWWW(ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            WWW wwwPost = new WWW(serverUrl + "checkin.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // saving player profile info
                    _pinfo.pid = ((string)json["pid"]).Replace("\"", string.Empty);
                    // Writes into the PlayerInfo created by getPlayerInfoWWW rather than making a
                    // new one, and frdCount is not read here, so friendCount keeps its earlier
                    // value; the pid grouping is the same as there, so 987654321 becomes
                    // 987.654.321.
                    if (_pinfo.pid.Length == 9)
                    {
                        _pinfo.pid = _pinfo.pid.Substring(0, 3) + '.' + _pinfo.pid.Substring(3, 3) + '.' + _pinfo.pid.Substring(6, 3);
                    }
                    _pinfo.nick = ((string)json["nick"]).Replace("\"", string.Empty);
                    _pinfo.googleID = json["googleID"] == null ? string.Empty : ((string)json["googleID"]).Replace("\"", string.Empty);
                    _pinfo.fbID = json["fbID"] == null ? string.Empty : ((string)json["fbID"]).Replace("\"", string.Empty);
                    _pinfo.checkinRow = json["checkinRow"].AsInt;
                    _pinfo.checkinTotal = json["checkinTotal"].AsInt;
                    _pinfo.canCheckin = _pinfo.checkinRow == 0 ? true : (json["canCollect"].AsFloat > 0) ? true : false;

                    // Same seven-day wrap as in getPlayerInfoWWW, recomputed from the new row.
                    _pinfo.nextCheckin = _pinfo.checkinRow + 1;
                    if (_pinfo.nextCheckin > 7) { _pinfo.nextCheckin = 1; }

                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        /// <summary>
        /// Retrieves Player's mail box.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void getMail(ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getMail : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getMail : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.getMailWWW(callback));
        }

        public IEnumerator getMailWWW(ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            WWW wwwPost = new WWW(serverUrl + "getMail.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // A new array sized from the reply replaces the cache, so mails missing from
                    // the reply disappear locally.
                    mailCache = new Mail[json["array"].Count];
                    for (int k = 0; k < mailCache.Length; k++)
                    {

                        // Flags arrive as integers, and any positive value means true.
                        mailCache[k].mid = json["array"][k]["mid"].AsInt;
                        mailCache[k].sender = (string)json["array"][k]["sender"];
                        mailCache[k].senderID = json["array"][k]["senderID"].AsInt;
                        mailCache[k].subject = (string)json["array"][k]["subject"];
                        mailCache[k].message = (string)json["array"][k]["message"];
                        mailCache[k].isRead = json["array"][k]["isRead"].AsInt > 0;
                        mailCache[k].isCollected = json["array"][k]["isCollected"].AsInt > 0;
                        // createTime is kept as the server's string without parsing.
                        mailCache[k].date = (string)json["array"][k]["createTime"];

                        // The reward is a comma-separated triple of type, enum and amount, so
                        // 3,1,50 gives type 3, enum 1, amount 50; each part must parse as an
                        // integer or int.Parse throws.
                        string r = (string)json["array"][k]["reward"];
                        string[] rs = null;
                        if (r != null && r.Length > 0)
                        {
                            rs = r.Split(',');
                        }
                            // An absent, empty or short reward string marks the mail as having no
                            // reward with rewardType -1; parts beyond the third are ignored.
                            if (rs != null && rs.Length > 2)
                            {
                                mailCache[k].reward.rewardType = int.Parse(rs[0]);
                                mailCache[k].reward.rewardEnum = int.Parse(rs[1]);
                                mailCache[k].reward.amount = int.Parse(rs[2]);
                            }
                            else
                            {
                                mailCache[k].reward.rewardType = -1;
                            }
                    }
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        /// <summary>
        /// Updates the mail status. MailAction.CollectAttachment only returns 'status'=CollectAttachment when succeeded.
        /// </summary>
        /// <param name="MailID">Mail ID</param>
        /// <param name="action">Mail action string to send</param>
        /// <param name="callback">Callback.</param>
        public static void updateMail(int MailID, MailAction action, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.updateMail : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.updateMail : No access token", null);
                return;
            }
            // check mail with the matching mail id

            // perform open mail update locally too
            if(action == MailAction.Open)
            {
                // Every cached mail with this ID is marked read before the server answers, so the
                // local state changes whether or not the request succeeds.
                for (int cnt = 0; cnt < mailCache.Length; cnt++)
                {
                    if (mailCache[cnt].mid == MailID)
                    {
                        mailCache[cnt].isRead = true;
                    }
                }
            }
            // perform mail delete update locally too
            if (action == MailAction.Delete)
            {
                // Copies every mail except the matching ones into a same-length array and trims it
                // to the count kept, so five mails with one match leave four; an unknown ID leaves
                // the same contents in a new array.
                int count = 0;
                Mail[] newCache = new Mail[mailCache.Length];
                for (int cnt = 0; cnt < mailCache.Length; cnt++)
                {
                    if (mailCache[cnt].mid != MailID)
                    {
                        newCache[count] = mailCache[cnt];
                        count++;
                    }
                }
                System.Array.Resize(ref newCache, count);
                mailCache = newCache;
            }
            
            // send action to server
            instance.StartCoroutine(instance.updateMailWWW(MailID, action, callback));
        }

        public IEnumerator updateMailWWW(int MailID, MailAction action, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("mid", MailID.ToString());
            form.AddField("action", action.ToString());
            // Unlike most requests, this hash also covers the mail ID and action name, as in
            // gameID, token, 42 and Delete concatenated in that order.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken + MailID.ToString() + action.ToString()));

            WWW wwwPost = new WWW(serverUrl + "updateMail.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // Only a CollectAttachment status changes the cache here, marking the first
                    // mail with the ID as collected; Check has no local effect in either method.
                    string status = (string)json["status"];
                    if (status != null && status == "CollectAttachment")
                    {
                        for (int cnt = 0; cnt < mailCache.Length; cnt++)
                        {
                            if (mailCache[cnt].mid == MailID)
                            {
                                mailCache[cnt].isCollected = true;
                                break;
                            }
                        }
                    }
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        public static void getQnA(ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getQnA : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getQnA : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.getQnAWWW(callback));
        }

        public IEnumerator getQnAWWW(ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            // Reading and sending use the same script; sendQnAWWW differs only by adding a message
            // field.
            WWW wwwPost = new WWW(serverUrl + "QnAquery.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // isQuery is true only when the QnA field reads 0, which also happens when
                    // that field is missing.
                    QnACache = new QnA[json["array"].Count];
                    for (int k = 0; k < QnACache.Length; k++)
                    {
                        // Writes each raw entry and its parsed fields to the Unity console.
                        Debug.Log(json["array"][k]);
                        QnACache[k].message = (string)json["array"][k]["message"];
                        QnACache[k].isQuery = json["array"][k]["QnA"].AsInt == 0;
                        Debug.Log(QnACache[k].message);
                        Debug.Log(QnACache[k].isQuery);
                    }
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }


        public static void sendQnA(string message, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.sendQnA : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.sendQnA : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.sendQnAWWW(message, callback));
        }

        public IEnumerator sendQnAWWW(string message, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            // The message is not part of the hash.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));
            form.AddField("message", message);

            WWW wwwPost = new WWW(serverUrl + "QnAquery.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }



        public static void sendLog(string key, string log, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.sendLog : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.sendLog : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.sendLogWWW(key, log, callback));
        }

        public IEnumerator sendLogWWW(string key, string log, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            // Neither the key nor the log text enters the hash.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));
            form.AddField("key", key);
            form.AddField("log", log);

            WWW wwwPost = new WWW(serverUrl + "gamelog.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        /// <summary>
        /// Rejects an empty argument list before any request starts; each argument must be a boxed
        /// int, because submitScoreWWW unboxes it with an int cast, which throws
        /// InvalidCastException for other types.
        /// </summary>
        public static void submitScore(ZallaDexProfileCallback callback, params object[] args)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.submitScore : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.submitScore : No access token", null);
                return;
            }

            if (args.Length < 1)
            {
                callback.Invoke("ElbeTix.PlayerProfile.submitScore : No score submitted", null);
                return;
            }
            instance.StartCoroutine(instance.submitScoreWWW(callback, args));
        }

        public IEnumerator submitScoreWWW(ZallaDexProfileCallback callback, params object[] args)
        {
            // score will be sent in the order of the given arguments
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);

            // The hash input is game ID, token and every score in argument order, so scores 120
            // and 3 give fields arg0=120, arg1=3 and hash input gameID + token + 1203.
            StringBuilder s = new StringBuilder(gameID + _accessToken);
            for (int cnt = 0; cnt < args.Length; cnt++)
            {
                string field = "arg" + cnt;
                string val = ((int)args[cnt]).ToString();
                form.AddField(field, val);
                s.Append(((int)args[cnt]).ToString());
            }
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(s.ToString()));

            WWW wwwPost = new WWW(serverUrl + "submitScore.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        public static void sumbitStageScore(string stageKey, int score, int version, ZallaDexLootCallback callback)
        {
            if (gameID == null)
            {
                // Every failure path passes new Reward(0), so the loot callback always receives a
                // Reward value.
                callback.Invoke("ElbeTix.PlayerProfile.sumbitStageScore : Game ID not set", null, new Reward(0));
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.sumbitStageScore : No access token", null, new Reward(0));
                return;
            }

            instance.StartCoroutine(instance.sumbitStageScoreWWW(stageKey, score, version, callback));
        }

        public IEnumerator sumbitStageScoreWWW(string stageKey, int score, int version, ZallaDexLootCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("stage", stageKey);
            form.AddField("score", score.ToString());
            form.AddField("version", version);
            // This hash leaves out the game ID and covers token, stage key and score, such as
            // token + stage1 + 500; the version is not covered.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(_accessToken + stageKey + score.ToString()));

            WWW wwwPost = new WWW(serverUrl + "submitStageScore.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null, new Reward(0));
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null, new Reward(0));
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text, new Reward(0));
                }
                else
                {
                    // loot must hold at least three comma-separated integers after quotes are
                    // removed, so 2,5,100 becomes Reward(2, 5, 100).
                    string[] l = json["loot"].ToString().Replace("\"", string.Empty).Split(new char[] { ',' });
                    Reward reward = new Reward(int.Parse(l[0]), int.Parse(l[1]), int.Parse(l[2]));
                    callback.Invoke(null, wwwPost.text, reward);
                }
            }
        }

        public static void retreiveStageScore(ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.retreiveStageScore : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.retreiveStageScore : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.retreiveStageScoreWWW(callback));
        }

        public IEnumerator retreiveStageScoreWWW(ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            WWW wwwPost = new WWW(serverUrl + "retreiveStageScore.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // A fresh map from stage key to hiScore node is built on each success, so
                    // stages missing from the reply read as 0 afterwards, and a stage listed twice
                    // keeps the later value.
                    stageScoreJSON = new JSONClass();
                    for (int k = 0; k < json["array"].Count; k++)
                    {
                        stageScoreJSON[(string)json["array"][k]["stage"]] = json["array"][k]["hiScore"];
                    }
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        public static void retreiveLeaderboard(string key, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboard : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboard : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.retreiveLeaderboardWWW(key, callback));
        }

        public IEnumerator retreiveLeaderboardWWW(string key, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("scoreKey", key);
            // The score key is added to the game ID and token in the hash.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken + key));

            WWW wwwPost = new WWW(serverUrl + "retreiveLeaderboard.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // r and s stay 0 unless an entry has isMe equal to 1; when several entries do,
                    // the last one wins.
                    int r = 0;
                    int s = 0;
                    Ranking[] board = new Ranking[json["array"].Count];
                    for (int k = 0; k < board.Length; k++)
                    {
                        board[k].rank = json["array"][k]["rank"].AsInt;
                        board[k].nick = (string)json["array"][k]["nick"];
                        // The score is read from the member named after the requested key, so the
                        // reply must use that key as its score column.
                        board[k].score = json["array"][k][key].AsInt;
                        board[k].isMe = json["array"][k]["isMe"].AsInt == 1;
                        if (board[k].isMe)
                        {
                            r = board[k].rank;
                            s = board[k].score;
                        }
                    }
                    // Each fetch appends a new board instead of replacing the earlier one, and the
                    // index records only the newest position, so older boards stay in the list.
                    if(leaderboardCache == null)
                    {
                        leaderboardCache = new List<Ranking[]>();
                    }

                    leaderboardCache.Add(board);
                    if (leaderboardCacheIndex == null)
                    {
                        leaderboardCacheIndex = new JSONClass();
                    }
                    // SimpleJSON creates the key's object on first write, and the position is the
                    // list's last index, so the third board fetched in a session records 2.
                    leaderboardCacheIndex[key]["leaderboard"].AsInt = leaderboardCache.Count - 1;
                    leaderboardCacheIndex[key]["myRank"].AsInt = r;
                    leaderboardCacheIndex[key]["myScore"].AsInt = s;
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        public static void retreiveLeaderboardTop(string key, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboardTop : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboardTop : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.retreiveLeaderboardTopWWW(key, callback));
        }

        public IEnumerator retreiveLeaderboardTopWWW(string key, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("scoreKey", key);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken + key));

            WWW wwwPost = new WWW(serverUrl + "retreiveLeaderboardTop.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                // Logs the raw reply before parsing.
                Debug.Log("raw: " + wwwPost.text);
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // Parses the board like retreiveLeaderboardWWW but leaves myRank and myScore
                    // untouched.
                    Ranking[] board = new Ranking[json["array"].Count];
                    for (int k = 0; k < board.Length; k++)
                    {
                        board[k].rank = json["array"][k]["rank"].AsInt;
                        board[k].nick = (string)json["array"][k]["nick"];
                        board[k].score = json["array"][k][key].AsInt;
                        board[k].isMe = json["array"][k]["isMe"].AsInt == 1;
                    }
                    if (leaderboardCache == null)
                    {
                        leaderboardCache = new List<Ranking[]>();
                    }
                    leaderboardCache.Add(board);
                    if (leaderboardCacheIndex == null)
                    {
                        leaderboardCacheIndex = new JSONClass();
                    }
                    leaderboardCacheIndex[key]["leaderboardTop"].AsInt = leaderboardCache.Count - 1;
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        public static void retreiveLeaderboardFriends(string key, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboardFriends : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.retreiveLeaderboardFriends : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.retreiveLeaderboardFriendsWWW(key, callback));
        }

        public IEnumerator retreiveLeaderboardFriendsWWW(string key, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("scoreKey", key);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken + key));

            // The friends board has its own script; it is cached like the top board and indexed
            // under leaderboardFriends.
            WWW wwwPost = new WWW(serverUrl + "retreiveLeaderboardFrd.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    Ranking[] board = new Ranking[json["array"].Count];
                    for (int k = 0; k < board.Length; k++)
                    {
                        board[k].rank = json["array"][k]["rank"].AsInt;
                        board[k].nick = (string)json["array"][k]["nick"];
                        board[k].score = json["array"][k][key].AsInt;
                        board[k].isMe = json["array"][k]["isMe"].AsInt == 1;
                    }
                    if (leaderboardCache == null)
                    {
                        leaderboardCache = new List<Ranking[]>();
                    }
                    leaderboardCache.Add(board);
                    if (leaderboardCacheIndex == null)
                    {
                        leaderboardCacheIndex = new JSONClass();
                    }
                    leaderboardCacheIndex[key]["leaderboardFriends"].AsInt = leaderboardCache.Count - 1;
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        
        /// <summary>
        /// Without Facebook user data this starts a Facebook login whose callback does nothing and
        /// returns without posting, so the caller must share again once login has finished.
        /// </summary>
        public static void shareToFB(string _link, string _title, string _caption, string _description, string _pictureLink)
        {
            if (SPFacebook.instance.userInfo == null)
            {
                loginFB(lang, instance.loginFbInGame);
                return;
            }

            // The action link and media fields are sent empty.
            string _actionLinkLink = string.Empty;
            string _actionLinkTitle = string.Empty;
            string _mediaSource = string.Empty;
	

            SPFacebook.instance.Post (string.Empty, _link, _title, _caption, _description, _pictureLink, _actionLinkLink, _actionLinkTitle, _mediaSource); 
        }

        public static void shareToGoogle(string _title, string _description, string _pictureLink)
        {
            // Runs as a coroutine because the picture must be downloaded before the share intent
            // can use it.
            instance.StartCoroutine(instance.googleSharing(_title, _description, _pictureLink));
        }

        IEnumerator googleSharing(string _title, string _description, string _pictureLink)
        {
            // request texture
            WWW imageRequest = new WWW(_pictureLink);

            // The share intent waits until the picture request has finished.
            yield return imageRequest;

            // Hands title, description and the downloaded texture to an Android share intent aimed
            // at one app package.
            AndroidSocialGate.StartShareIntent(_title, _description, imageRequest.texture, "com.google.android.apps.plus");
        }

        /// <summary>
        /// As in shareToFB, a missing Facebook session starts login and returns without sending;
        /// otherwise the callback is held until FbAppReqComplete.
        /// </summary>
        public static void inviteFB(string _title, ZallaDexFbInviteCallback callback)
        {
            if (SPFacebook.instance.userInfo == null)
            {
                loginFB(lang, instance.loginFbInGame);
                return;
            }

            // Only one invite callback is stored, so a second invite before the first completes
            // replaces it.
            instance.fbInviteCB = callback;
            // send invite
            SPFacebook.instance.AppRequest(_title, null, null, null, null, string.Empty, string.Empty);
        }

        /// <summary>
        /// Asks the player to rate the game and opens the store page on confirmation.
        /// </summary>
        public static void PromptRating(string androidurl, string iosAppID, string _title, string _text)
        {
            // The store URL is kept for onDiagClose, which opens it only when the player picks
            // Yes.
            playStoreUrl = androidurl;
            AndroidDialog dialog = AndroidDialog.Create(_title, _text, "Yes", "Later");
            dialog.addEventListener("complete", new UnionAssets.FLE.DataEventHandlerFunction(onDiagClose));
        }

        /// <summary>
        /// Removes its own listener before acting, so each dialog triggers it once.
        /// </summary>
        static void onDiagClose(UnionAssets.FLE.CEvent e)
        {
            (e.dispatcher as AndroidDialog).removeEventListener("complete", new UnionAssets.FLE.DataEventHandlerFunction(onDiagClose));
            if ((AndroidDialogResult)e.data == AndroidDialogResult.YES)
            {
                Application.OpenURL(playStoreUrl);
            }
        }

        /// <summary>
        /// Set by inviteFB and cleared after each app request result.
        /// </summary>
        ZallaDexFbInviteCallback fbInviteCB;

        /// <summary>
        /// Completion target for the logins started by shareToFB and inviteFB; it does nothing, so
        /// neither call reports when that login ends.
        /// </summary>
        void loginFbInGame(string error, string message)
        {
            // nothing to do
        }

        /// <summary>
        /// Results with no pending invite are ignored. A reply that does not parse is reported as a
        /// failure; otherwise every recipient ID in the to array is uploaded as a friend and passed
        /// to the invite callback.
        /// </summary>
        void FbAppReqComplete(FBResult result)
        {
            if (fbInviteCB == null)
            {
                return;
            } // send friend update
            JSONClass json = (JSONClass)JSON.Parse(result.Text);
            if (json == null)
            {
                fbInviteCB.Invoke("Fail to send request", null);
            }
            else
            {
                string[] friendsIDs = new string[json["to"].Count];
                for (int cnt = 0; cnt < friendsIDs.Length; cnt++)
                {
                    friendsIDs[cnt] = (string)json["to"][cnt];

                }
                StartCoroutine(updateFriendWWW(friendsIDs, OnFriendUpdated));
                fbInviteCB.Invoke(null, friendsIDs);
            }
            
            // Cleared on both branches, so the next app request result is ignored unless inviteFB
            // runs again.
            fbInviteCB = null;
        }

        public static void LoadFbProfilePic(string fbid, ZallaDexPictureCallback callback)
        {
            instance.StartCoroutine(instance.LoadFbProfilePicWWW(fbid, callback));
        }


        /// <summary>
        /// Uses the same disk files and PlayerPrefs timestamps as profilePicLoader, so a picture
        /// cached by either one is reused by the other; the texture goes to callback instead of
        /// ProfilePic.
        /// </summary>
        IEnumerator LoadFbProfilePicWWW(string fbid, ZallaDexPictureCallback callback)
        {
            // read profile image from file if exist. 
            FileInfo finfo = new FileInfo(Application.persistentDataPath + "/" + fbid + ".png");
            if (finfo != null && finfo.Exists && PlayerPrefs.HasKey(fbid))
            {
                // check the last access time
                DateTime lastTime = DateTime.Parse(PlayerPrefs.GetString(fbid), System.Globalization.DateTimeFormatInfo.CurrentInfo);
                TimeSpan timePassed = DateTime.Now - lastTime;
                double dayPassed = timePassed.TotalDays;
                // we keep local cache for 14 days, after two weeks, we download again
                if (dayPassed <= pictureCacheDay)
                {
                    byte[] picFile = File.ReadAllBytes(Application.persistentDataPath + "/" + fbid + ".png");
                    Texture2D pic = new Texture2D((int)profilePicSize.x, (int)profilePicSize.y);
                    pic.LoadImage(picFile);

                    callback.Invoke(null, pic);
                    yield break;
                }
                else
                {
                    File.Delete(Application.persistentDataPath + "/" + fbid + ".png");
                }
            }
            
            WWW imageRequest = new WWW("https://graph.facebook.com/" + fbid + "/picture?width=" + ((int)profilePicSize.x).ToString() + "&height=" + ((int)profilePicSize.y).ToString());
            yield return imageRequest;
	
            // On a download error nothing is cached and callback is not called.
            if (imageRequest.error == null)
            {
                Texture2D pic = imageRequest.texture;
                // The callback receives the texture before it is written to disk and timestamped.
                callback.Invoke(null, pic);

                File.WriteAllBytes(Application.persistentDataPath + "/" + fbid + ".png", pic.EncodeToPNG());
                // save current date to the player prefs
                PlayerPrefs.SetString(fbid, DateTime.Now.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo));

            }
        }

        /// <summary>
        /// Uploads the save string, and overwrites existing string.
        /// </summary>
        /// <param name="saveString">Save string.</param>
        /// <param name="callback">Callback</param>
        public static void uploadSave(string saveString, ZallaDexProfileCallback callback)
        {
            // Nothing is sent here; the save string and callback are queued for LateUpdate to
            // upload.
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.uploadSave : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.uploadSave : No access token", null);
                return;
            }

            // Each call overwrites the queued fields, so within one tick only the last string is
            // uploaded and only the last callback is called.
            instance._saveString = saveString;
            instance.cloudSaveCB = callback;
            instance._cloudsaving = true;
        }

        /// <summary>
        /// The queue shared by uploadSave and LateUpdate; _cloudsaving marks a pending upload.
        /// </summary>
        string _saveString;
        bool _cloudsaving = false;
        ZallaDexProfileCallback cloudSaveCB;
        float saveTimer = 0;

        /// <summary>
        /// Checks the queue about once per second of frame time: saveTimer adds deltaTime and
        /// resets to 0 once it reaches 1, roughly every 30th frame at 30 frames per second, so a
        /// queued save can wait up to a second.
        /// </summary>
        void LateUpdate()
        {
            saveTimer += Time.deltaTime;

            if(saveTimer < 1.0f)
            {
                return;
            }

            saveTimer = 0;

            if (_cloudsaving)
            {
                // Clearing the flag before starting means the same string is not sent again on the
                // next tick, while a later uploadSave can queue a new one while this upload runs.
                _cloudsaving = false;
                StartCoroutine(uploadSaveWWW(_saveString, cloudSaveCB));
            }
        }

        IEnumerator uploadSaveWWW(string message, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));
            // The save text is not part of the hash.
            form.AddField("save", message);

            WWW wwwPost = new WWW(serverUrl + "cloudSave.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    callback.Invoke(null, wwwPost.text);
                }
            }
        }

        /// <summary>
        /// Downloads the save string as string
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void downloadSave(ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.downloadSave : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.downloadSave : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.downloadSaveWWW(callback));
        }

        public IEnumerator downloadSaveWWW(ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            // Posts to the same script as uploadSaveWWW but without a save field; on success the
            // callback gets only the reply's save member, not the raw text.
            WWW wwwPost = new WWW(serverUrl + "cloudSave.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // A reply without a save member passes null as the response.
                    callback.Invoke(null, (string)json["save"]);
                }
            }
        }

        /// <summary>
        /// Gets the language file from the server
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void getLanguage(ZallaDexProfileCallback callback)
        {

            // Needs only the game ID and no token, so it can run before any login.
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getLanguage : Game ID not set", null);
                return;
            }

            instance.StartCoroutine(instance.languageWWW(callback));
        }

        public IEnumerator languageWWW(ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            // Sends the language last set by a login method or SetLang.
            form.AddField("lang", lang);
            Debug.Log("game id: " + gameID);

            WWW wwwPost = new WWW(serverUrl + "language.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else if (wwwPost.text.Length < 2)
            {
                // A reply shorter than two characters, such as an empty body, counts as no
                // language file; any longer text goes to the callback unparsed.
                callback.Invoke("No language file found", null);
                
            }
            else
            {
                callback.Invoke(null, wwwPost.text);
            }
        }

        /// <summary>
        /// Gets the extra string from the server
        /// </summary>
        /// <param name="version">Level version. Unavailable after version number exceeds</param>
        /// <param name="id">String name.</param>
        /// <param name="callback">Callback.</param>
        public static bool getExtraString(int version, string id, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.getExtraLevel : Game ID not set");
                return false;
            }

            if (_accessToken == null)
            {
                Debug.Log("ElbeTix.PlayerProfile.getExtraLevel : No access token");
                return false;
            }

            instance.StartCoroutine(instance.getExtraStringWWW(version, id, callback));
            return true;
        }

        public IEnumerator getExtraStringWWW(int version, string id, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("version", version);
            form.AddField("name", id);
            // Neither the version nor the name is part of the hash.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken));

            WWW wwwPost = new WWW(serverUrl + "extraString.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else if (wwwPost.text.Length < 2)
            {
                callback.Invoke("Failed to read extra string", null);
            }
            else if (wwwPost.text[0] == 'e')
            {
                // A reply that starts with the letter e is treated as an error message and passed
                // as the error argument, with a null response.
                callback.Invoke(wwwPost.text, null);
            }
            else
            {
                callback.Invoke(null, wwwPost.text);
            }
        }

        public static void getTransactionID(string sku, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getTransactionID : Game ID not set", null);
                return;
            }
            
            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getTransactionID : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.getTransactionIDWWW(sku, callback));
            
        }

        private IEnumerator getTransactionIDWWW(string sku, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("sku", sku);
            // The hash covers game ID, token and SKU.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken + sku));

            WWW wwwPost = new WWW(serverUrl + "iap-gp.php", form);
            float timer = 0f;
            while (timer < loginTimeOut && wwwPost.isDone == false)
            {
                yield return null;
                timer += Time.deltaTime;
            }
            if (!wwwPost.isDone)
            {
                callback.Invoke("WWW timeout", null);
            }
            else if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // The callback gets the payload node as serialised by ToString, not the raw
                    // reply.
                    callback.Invoke(null, json["payload"].ToString());
                }
            }
        }

        /// <summary>
        /// The error texts here carry the getTransactionID label.
        /// </summary>
        public static void verifyTransaction(string transactionID, string sku, string receipt, string signature, ZallaDexProfileCallback callback)
        {
            if (gameID == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getTransactionID : Game ID not set", null);
                return;
            }

            if (_accessToken == null)
            {
                callback.Invoke("ElbeTix.PlayerProfile.getTransactionID : No access token", null);
                return;
            }

            instance.StartCoroutine(instance.verifyTransactionWWW(transactionID, sku, receipt, signature, callback));

        }

        private IEnumerator verifyTransactionWWW(string transactionID, string sku, string receipt, string signature, ZallaDexProfileCallback callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("game", gameID);
            form.AddField("accessToken", _accessToken);
            form.AddField("sku", sku);
            // Sends the transaction ID, receipt and signature to the same script as
            // getTransactionID, but only game ID, token and SKU enter the hash.
            form.AddField("hash", GameSecurity.EncryptionHash.Md5Sum(gameID + _accessToken + sku));
            form.AddField("tid", transactionID);
            form.AddField("receipt", receipt);
            form.AddField("signature", signature);

            WWW wwwPost = new WWW(serverUrl + "iap-gp.php", form);
            // Waits for completion with no loginTimeOut limit, so the callback runs only when the
            // request ends.
            yield return wwwPost;

            if (wwwPost.error != null)
            {
                callback.Invoke(wwwPost.error, null);
            }
            else
            {
                JSONClass json = (JSONClass)JSON.Parse(wwwPost.text);
                string err = (string)json["error"];
                if (err != null && err.Length > 0)
                {
                    callback.Invoke(err, wwwPost.text);
                }
                else
                {
                    // On success the callback gets the sku node as serialised by ToString.
                    callback.Invoke(null, json["sku"].ToString());
                }
            }
        }
    }
}
