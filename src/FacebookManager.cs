/*
 * Connects the game to the Facebook SDK and keeps a list of the player's Facebook friends, along
 * with their level, stars and skin, for the UI. Awake starts SDK initialization and polls it for
 * up to 30 seconds. A login, whether from the button or the automatic check, runs UserLoggedIn,
 * which authenticates with FirebaseDatabaseManager and requests /me and, if allowed, /me/friends.
 * Friend progress arriving through UpdateFriend is queued and handed to subscribers by a coroutine
 * while the level selection screen is shown. Friends with progress are cached as binary files
 * under persistentDataPath/FacebookFriends, written on pause, read by LoadLocalFacebookFriends and
 * removed on logout or deletion.
 */
using System;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using MazeGame.Managers;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MazeGame.Util.Logging;
using MazeGame.Util.Extensions;
using UnityEngine;

public class FacebookManager : Manager<FacebookManager>
{
    public delegate void OnFacebookLoggedInChanged(bool loggedIn);
    /// <summary>
    /// Raised with true from UserLoggedIn and with false from LogoutFacebook, both through
    /// ToggleLoginLogoutButton.
    /// </summary>
    public event OnFacebookLoggedInChanged OnFacebookLoggedInEvent;
    /// <summary>
    /// Set to true by CheckIfFacebookIsActivated, but only when the SDK finished initializing
    /// within the polling window.
    /// </summary>
    public bool FacebookActivated { get; set; }

    /// <summary>
    /// Created in Awake and filled from /me/friends responses and cached files; UpdateFriend
    /// changes entries in place, and logout replaces the whole list with a new one.
    /// </summary>
    public List<FacebookPerson> FacebookFriends { get; private set; }
    public FacebookPerson PlayerFacebookPerson { get; private set; }
    public delegate void OnFacebookFriendUpdated(FacebookPerson friend);
    public event OnFacebookFriendUpdated OnFacebookFriendUpdateEvent;

    public delegate void OnFacebookFriendDelete(FacebookPerson friend);
    public event OnFacebookFriendDelete OnFacebookFriendDeleteEvent;

    /// <summary>
    /// Static flag set once the polling coroutine ends, whether or not initialization succeeded.
    /// </summary>
    public static bool FacebookInitializationProcessFinished { get; set; }

    /// <summary>
    /// Raw "data" array from the /me/friends JSON, each element a dictionary with "id" and "name";
    /// it stays null until the first successful friends request or a logout.
    /// </summary>
    private List<object> _friendsPlaying;

    private sealed class FacebookPersonBinder : SerializationBinder
    {
        /// <summary>
        /// Accepts a type only when its assembly full name matches the assembly holding
        /// FacebookPerson and the name resolves there; any other type throws
        /// SerializationException, which surfaces from Deserialize.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type allowedAssemblyType = typeof(FacebookPerson);
            if (assemblyName == allowedAssemblyType.Assembly.FullName)
            {
                Type type = allowedAssemblyType.Assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }

            throw new SerializationException("Type not allowed: " + typeName);
        }
    }

    // Use this for initialization
    private void Awake()
    {
        FacebookFriends = new List<FacebookPerson>();
        // With analytics off, no Facebook setup or screen subscription happens, but
        // FacebookFriends still exists so the other methods see an empty list.
        if (AnalyticsHandler.IsAnalyticsTurnedOn)
        {
            ActivateFacebook();
            StartCoroutine(CheckIfFacebookIsActivated());
            MenuManager.Instance.OnScreenChange += OnScreenChange;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        Debug.Log("OnApplicationPause FB: " + pause.ToString());
        // Only pausing triggers a save; resuming does nothing.
        if (pause)
        {
            SaveLocalFacebookFriends();
        }
    }

    public void BtnLoginFacebook()
    {
        LoginFacebook();
    }
    public void BtnLogoutFacebook()
    {
        LogoutFacebook();
    }

    private void OnScreenChange(ScreenInfo screen)
    {
        if (screen.Type == ScreenType.LevelSelection)
        {
            StartCoroutine(CheckForFriendUpdate());
        }
    }

    public void ActivateFacebook()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            // Passing ActivateApp as the init callback makes activation run after asynchronous
            // initialization completes.
            FB.Init(FB.ActivateApp);
        }
    }

    private IEnumerator CheckIfFacebookIsActivated()
    {
        // realtimeSinceStartup counts from app start, not from this coroutine, so waiting stops
        // once the app has run 30 seconds; yielding 0 waits one frame.
        while (FB.IsInitialized == false && Time.realtimeSinceStartup < 30f)
        {
            yield return 0;
        }

        if (FB.IsInitialized)
        {
            FacebookActivated = true;
        }

        FacebookInitializationProcessFinished = true;
    }

    public void CheckAutoLoginFacebook()
    {
        // Returns quietly before initialization; only a session the SDK already holds leads to
        // UserLoggedIn.
        if (!FB.IsInitialized)
            return;

        if (FB.IsLoggedIn)
        {
            UserLoggedIn();
        }
    }

    private void LoginFacebook()
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        var perms = new List<string>();
        perms.Add("public_profile");
        perms.Add("user_friends");
        // AuthCallback looks at FB.IsLoggedIn rather than at the result, so a cancelled or failed
        // login only logs.
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    private void LogoutFacebook()
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        FB.LogOut();
        // Clears in-memory friends, tells subscribers about the logout, then removes every cached
        // friend file.
        _friendsPlaying = new List<object>();
        FacebookFriends = new List<FacebookPerson>();
        ToggleLoginLogoutButton(false);
        DeleteLocalFacebookFriends();
    }

    private void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            UserLoggedIn();
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }

    private void UserLoggedIn()
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        if (FB.IsLoggedIn)
        {
            ToggleLoginLogoutButton(true);
            var result = AccessToken.CurrentAccessToken;
            Debug.Log(result.UserId);

            // Hands the Facebook access token string to the Firebase manager for authentication.
            FirebaseDatabaseManager.Instance.AuthenticateUser(result.TokenString);

            bool hasFriendPermission = false;
            // The friend list is requested only if the granted permissions include "user_friends".
            foreach (string perm in result.Permissions)
            {
                Debug.Log(perm);
                if (perm == "user_friends")
                {
                    hasFriendPermission = true;
                }
            }

            // Both Graph calls are asynchronous, so PlayerFacebookPerson and the friend list are
            // set later in their callbacks.
            SetPlayerFacebookInformation();

            if (hasFriendPermission)
            {
                SetFriendsPlayingThisGame();
            }
        }
    }

    private void SaveLocalFacebookFriends()
    {
        if (FacebookFriends != null && FacebookFriends.Count > 0)
        {
            foreach (FacebookPerson fp in FacebookFriends)
            {
                // Friends with LevelNr 0 or below are not written; a friend with Id "123" goes to
                // FacebookFriends/Friend-123.bytes.
                if (fp.LevelNr > 0)
                {
                    Debug.Log("save friend: " + fp.Name);
                    string directory = string.Format("{0}/FacebookFriends", Application.persistentDataPath);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    string file = string.Format("{0}/Friend-{1}.bytes", directory, fp.Id);
                    Debug.Log("friend file: " + file);
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }

                    BinaryFormatter bf = new BinaryFormatter();
                    FileStream f = File.Create(file);

                    bf.Serialize(f, fp);
                    f.Close();
                }
            }
        }
    }

    /// <summary>
    /// Reads every file in the directory regardless of name, casts each one to FacebookPerson and
    /// appends it, then raises the update event for the whole list.
    /// </summary>
    public void LoadLocalFacebookFriends()
    {
        Debug.Log("load local friend!: ");
        string directory = string.Format("{0}/FacebookFriends", Application.persistentDataPath);
        Debug.Log("directory exists: " + Directory.Exists(directory));
        if (Directory.Exists(directory))
        {
            string[] fileArray = Directory.GetFiles(directory);
            Debug.Log("file info length: " + fileArray.Length);
            foreach (string file in fileArray)
            {
                BinaryFormatter bf = new BinaryFormatter();
                // The binder limits which types the formatter will create while reading the file.
                bf.Binder = new FacebookPersonBinder();
                FileStream f = File.Open(file, FileMode.Open);

                FacebookPerson player = (FacebookPerson)bf.Deserialize(f);
                Debug.Log("load friend: " + player.Name);
                f.Close();

                FacebookFriends.Add(player);
            }

            ForceShowFacebookFriends();
        }
    }

    private void DeleteLocalFacebookFriends()
    {
        string directory = string.Format("{0}/FacebookFriends", Application.persistentDataPath);
        if (Directory.Exists(directory))
        {
            string[] fileArray = Directory.GetFiles(directory);
            
            foreach (string file in fileArray)
            {
                Debug.Log("delete user!");
                File.Delete(file);
            }
        }
    }

    private void DeleteLocalFacebookFriend(FacebookPerson friend)
    {
        string directory = string.Format("{0}/FacebookFriends", Application.persistentDataPath);
        string file = string.Format("{0}/Friend-{1}.bytes", directory, friend.Id);
        if (File.Exists(file))
        {
            File.Delete(file);
        }
    }

    private void ForceShowFacebookFriends()
    {
        // Raises the update event for every entry, including ones added before this load.
        foreach (FacebookPerson fp in FacebookFriends)
        {
            if (OnFacebookFriendUpdateEvent != null)
                OnFacebookFriendUpdateEvent(fp);
        }
    }

    private void SetPlayerFacebookInformation()
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        FB.API("/me", HttpMethod.GET, result =>
        {
            if (result.Error == null)
            {
                // Builds the player from the "name" and "id" fields of the /me response.
                PlayerFacebookPerson = new FacebookPerson(result.ResultDictionary["name"].ToString(), result.ResultDictionary["id"].ToString());
            }
            else
            {
                Debug.Log(result.Error);
            }
        });
    }

    /// <summary>
    /// Matches by Id and does nothing if none matches; for levelNr "5" and stars "3" the friend
    /// gets LevelNr 5 and Stars 3. int.Parse throws FormatException on non-numeric text, leaving
    /// the fields set before it in place.
    /// </summary>
    public void UpdateFriend(string friendId, string levelNr, string stars, string skin)
    {
        foreach (FacebookPerson fp in FacebookFriends)
        {
            if (friendId == fp.Id)
            {
                fp.LevelNr = int.Parse(levelNr);
                fp.Stars = int.Parse(stars);
                fp.SkinName = skin;
                
                // Queued instead of raised at once, so CheckForFriendUpdate delivers it on its
                // next 0.2 second pass.
                _updatedFriends.Add(fp);
            }
        }
    }

    /// <summary>
    /// Queue shared by UpdateFriend and CheckForFriendUpdate and drained from the front; one friend
    /// updated twice appears twice.
    /// </summary>
    private List<FacebookPerson> _updatedFriends = new List<FacebookPerson>();

    public IEnumerator CheckForFriendUpdate()
    {
        // Runs only while level selection is the current screen and ends when the screen changes;
        // OnScreenChange starts it again on return.
        while (MenuManager.Instance.GetCurrentScreenInfo().Type == ScreenType.LevelSelection)
        {
            while (_updatedFriends.Count > 0)
            {
                Debug.Log("coroutine update: " + _updatedFriends[0].Name);
                if (OnFacebookFriendUpdateEvent != null)
                    OnFacebookFriendUpdateEvent(_updatedFriends[0]);

                _updatedFriends.RemoveAt(0);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    private void CompareLocalAndOnlineFriends()
    {
        // Loops over a copy because DeleteFriend removes entries from FacebookFriends.
        foreach (FacebookPerson fp in new List<FacebookPerson>(FacebookFriends))
        {
            bool friendStillPlaysGame = false;
            foreach (Dictionary<string, object> item in _friendsPlaying)
            {
                if (item["id"].ToString() == fp.Id)
                {
                    friendStillPlaysGame = true;
                }
            }

            if (!friendStillPlaysGame)
            {
                DeleteFriend(fp);
            }
        }
    }

    public void DeleteFriend(FacebookPerson friend)
    {
        // Removes the friend from the list, notifies subscribers, then deletes that friend's
        // cached file.
        FacebookFriends.Remove(friend);
        if (OnFacebookFriendDeleteEvent != null)
            OnFacebookFriendDeleteEvent(friend);

        DeleteLocalFacebookFriend(friend);
    }

    private void SetFriendsPlayingThisGame()
    {
        FB.API("/me/friends", HttpMethod.GET, result =>
        {
            if (result.Error == null)
            {
                // MiniJSON turns the raw response into dictionaries and lists, and the friends sit
                // under the "data" key.
                Dictionary<string, object> friends = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.RawResult);
                _friendsPlaying = (List<object>)friends["data"];
                // Stale friends are removed before new ones are merged; known friends get the
                // update event, and new ones are added without it.
                CompareLocalAndOnlineFriends();

                foreach (Dictionary<string, object> item in _friendsPlaying)
                {
                    FacebookPerson friend = new FacebookPerson(item["name"].ToString(), item["id"].ToString());
                    bool shouldFriendBeAdded = true;
                    foreach (FacebookPerson fp in FacebookFriends)
                    {
                        if (friend.Id == fp.Id)
                        {
                            if (OnFacebookFriendUpdateEvent != null)
                                OnFacebookFriendUpdateEvent(fp);
                            shouldFriendBeAdded = false;
                        }
                    }

                    if (shouldFriendBeAdded)
                        FacebookFriends.Add(friend);
                }
            }
            else
            {
                Debug.Log(result.Error);
            }
        });
    }
 
    private void ToggleLoginLogoutButton(bool loggedIn)
    {
        // The null check skips raising the event when nothing is subscribed.
        if (OnFacebookLoggedInEvent != null)
            OnFacebookLoggedInEvent(loggedIn);
    }

}
