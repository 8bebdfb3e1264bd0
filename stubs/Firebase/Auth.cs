// Stands in for Firebase Auth: a Facebook credential signs in the local Facebook user.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential
    {
        internal readonly string FacebookToken;

        internal Credential(string facebookToken)
        {
            FacebookToken = facebookToken;
        }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential(accessToken);
        }
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    public class FirebaseAuth
    {
        private static readonly List<Action> Replies = new List<Action>();

        static FirebaseAuth()
        {
            UnityEngine.Host.PlayerLoop.Resetting += () =>
            {
                DefaultInstance = new FirebaseAuth();
                Replies.Clear();
            };
            // The service answers on a later frame, as over the network: the caller's code after the call runs first.
            UnityEngine.Host.PlayerLoop.EndOfFrame += () =>
            {
                Action[] due = Replies.ToArray();
                Replies.Clear();
                foreach (Action reply in due)
                {
                    reply();
                }
            };
        }

        public static FirebaseAuth DefaultInstance { get; private set; } = new FirebaseAuth();

        public event EventHandler StateChanged;

        public FirebaseUser CurrentUser { get; private set; }

        // Accepts the token of the Facebook user now logged in; any other token is refused, as the real service does.
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            var answer = new TaskCompletionSource<FirebaseUser>();
            var token = Facebook.Unity.AccessToken.CurrentAccessToken;
            var user = Facebook.Unity.LocalUser.Load();
            // The check is local: the token must match the current Facebook access token of the
            // loaded local user, whereas the real service verifies the token with Facebook.
            if (token == null || user == null || token.TokenString != credential.FacebookToken || token.UserId != user.Id)
            {
                Replies.Add(() => answer.SetException(new InvalidOperationException("The supplied auth credential is malformed or has expired.")));
                return answer.Task;
            }
            Replies.Add(() =>
            {
                // The user id is derived as "fb-" plus the Facebook id, whereas the real service
                // assigns its own id.
                string uid = "fb-" + user.Id;
                if (CurrentUser == null || CurrentUser.UserId != uid)
                {
                    CurrentUser = new FirebaseUser { UserId = uid, DisplayName = user.Name };
                    if (StateChanged != null)
                    {
                        StateChanged(this, EventArgs.Empty);
                    }
                }
                answer.SetResult(CurrentUser);
            });
            return answer.Task;
        }
    }
}
