/*
 * Signs the player into Firebase with a Facebook access token and syncs progress with the realtime
 * database. AuthenticateUser starts a polling coroutine, sets up the database reference and signs
 * in. On success the continuation records the user and raises OnAuthorizationCompletedEvent, whose
 * handler from Awake sets IsAuthorized and requests each friend's record. The coroutine then sees
 * the flag and saves the player's record, which is also saved whenever the application pauses.
 * Records live under users/<Facebook id>, so a friend's Facebook id finds their saved level, stars
 * and skin.
 */
using System;
using System.Collections;
using Facebook.Unity;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using MazeGame.Core;
using UnityEngine;
using Firebase.Unity.Editor;

namespace MazeGame.Managers
{
    public class FirebaseDatabaseManager : Manager<FirebaseDatabaseManager>
    {
        private FirebaseAuth _auth;
        private FirebaseUser _currentFirebaseUser;

        public delegate void OnAuthorizationCompleted();

        public event OnAuthorizationCompleted OnAuthorizationCompletedEvent;

        private User _currentDataUser;

        private DatabaseReference _databaseRef;

        public bool IsAuthorized { get; private set; }

        public void InitializeDatabase()
        {
            // Sets the database URL for the default Firebase app before the root reference is
            // taken; runs on every AuthenticateUser call.
            FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://your-project-id.firebaseio.com//");
            _databaseRef = FirebaseDatabase.DefaultInstance.RootReference;
        }

        private void OnApplicationPause(bool pause)
        {
            if(pause) SaveUserRecord();
        }

        private void Awake()
        {
            // Subscribed once here, so every successful sign-in sets IsAuthorized and loads
            // friends.
            OnAuthorizationCompletedEvent += AuthorizationCompleted;
        }

        public void AuthenticateUser(String accessToken)
        {
            //When authorization is completed then save data.
            
            StartCoroutine(CheckForAuthorizationComplete());
           
            // The coroutine started just before saves only once IsAuthorized becomes true.
            InitializeDatabase();
            
            _auth = FirebaseAuth.DefaultInstance;
            
            Credential credential = FacebookAuthProvider.GetCredential(accessToken);

            // On cancel or fault the error is logged and IsAuthorized stays false, so the polling
            // coroutine keeps waiting and nothing is saved.
            _auth.SignInWithCredentialAsync(credential).ContinueWith(task => {
                if (task.IsCanceled) {
                    Debug.LogError("SignInWithCredentialAsync was canceled.");
                    return;
                }
                if (task.IsFaulted) {
                    Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
                    return;
                }

                _currentFirebaseUser = task.Result;

                _auth.StateChanged += AuthStateChanged;
                // Called once directly so the stored user is checked against the current auth user
                // right away, not only on the next state change.
                AuthStateChanged(this, null);

                if (OnAuthorizationCompletedEvent != null)
                    OnAuthorizationCompletedEvent();
            });
            
        }

        

        /// <summary>
        /// Polls every 0.2 s from Unity's update loop, so the save runs there rather than inside
        /// the sign-in continuation.
        /// </summary>
        private IEnumerator CheckForAuthorizationComplete()
        {
            while (!IsAuthorized)
            {
                yield return new WaitForSeconds(0.2f);
            }

            SaveUserRecord();
            
        }

        private void AuthorizationCompleted()
        {
            IsAuthorized = true;
            
            LoadUserFriends();
            

        }
        
        private void AuthStateChanged(object sender, System.EventArgs eventArgs)
        {
            Debug.Log("Auth state changed!");
            // Only a change of user is handled: a non-null new user logs a sign-in, a null one
            // after a known user logs a sign-out, and the stored user is replaced either way.
            if (_auth.CurrentUser != _currentFirebaseUser) {
                bool signedIn = _currentFirebaseUser != _auth.CurrentUser &&_auth.CurrentUser != null;
                if (!signedIn && _currentFirebaseUser != null)
                {
                    Debug.Log("Signed out: " + _currentFirebaseUser.UserId);
                }
                _currentFirebaseUser = _auth.CurrentUser;
                if (signedIn) {
                    
                    Debug.Log("Signed in: " + _currentFirebaseUser.UserId);
                }
            }
        }


        public void SaveUserRecord()
        {
            //Save user if authorized.
            if (!IsAuthorized) return;
            
            // Level, stars and skin id are read from other managers at save time; the Firebase uid
            // is stored inside the record.
            _currentDataUser = new User(_currentFirebaseUser.UserId, UserDataManager.MaximumUnlockedLevel,
                Manager<StarManager>.Instance.GetAllReceivedStars(), Manager<SkinManager>.Instance.GetCurrentSkin().Id);

            String data = JsonUtility.ToJson(_currentDataUser);  
            Debug.Log(data);
           // Keyed by the player's Facebook id, not the Firebase uid, matching the key
           // GetUserFriend reads for each friend. The write is not awaited.
           _databaseRef.Child("users").Child(FacebookManager.Instance.PlayerFacebookPerson.Id).SetRawJsonValueAsync(data);

        }

        public void GetUserFriend(FacebookPerson friend)
        {

            // The child names read below are the User field names, since JsonUtility writes public
            // fields under their own names.
            _databaseRef.Child("users").Child(friend.Id).GetValueAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.Log("couldn't find user!");
                    return;
                }

                if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;

                    if (snapshot != null)
                    {
                        FacebookManager.Instance.UpdateFriend(friend.Id,
                            snapshot.Child("LevelNr").Value.ToString(),
                            snapshot.Child("Stars").Value.ToString(),
                            snapshot.Child("Skin").Value.ToString());
                    }
                }
            });
        }

        public void LoadUserFriends()
        {
            foreach (FacebookPerson friend in FacebookManager.Instance.FacebookFriends)
            {
               GetUserFriend(friend);
            }
        }

        /// <summary>
        /// Serialized with JsonUtility as a JSON object of these public fields; level and stars are
        /// doubles.
        /// </summary>
        private class User
        {
            public string FireBaseId;
            public double Stars;

            public double LevelNr;
            public string Skin;
            

            public User(string fireBaseId, double levelNr, double stars, string skin)
            {
                this.FireBaseId = fireBaseId;
                this.LevelNr = levelNr;
                this.Stars = stars;
                this.Skin = skin;
                
            }
            
            
        }

        
        
        
    }
}
