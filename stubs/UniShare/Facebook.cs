// Stand-in for UniShare's Facebook (instance, IsBinded, GetToken, GetUserID, Authorize and its callback)
// and PlatformType: a sign-in that no one passes, so Authorize reports failure, unless a test has signed a
// user in with SignInForTest. Not UniShare.
using UnityEngine;

namespace UniShare
{
    public enum PlatformType { Facebook }

    /// <summary>Told when an authorization ends (the shape of MainMenuManager.oauthCallback).</summary>
    public delegate void OAuthCallback(PlatformType pType, bool success);

    public class Facebook
    {
        public static readonly Facebook instance = new Facebook();

        string m_token, m_userId;                 // set once bound
        string m_testToken, m_testUserId;         // the account the sign-in would accept

        static Facebook() { EngineHost.Resetting += () => instance.ResetForTest(); }

        /// <summary>Raised at the end of every Authorize, with its result.</summary>
        public event OAuthCallback authorizeCallback;

        public bool IsBinded { get { return m_token != null; } }
        public string GetToken() { return m_token ?? string.Empty; }
        public string GetUserID() { return m_userId ?? string.Empty; }

        public void Authorize() { Authorize(null); }
        public void Authorize(OAuthCallback callback)
        {
            bool success = m_testToken != null;
            if (success) { m_token = m_testToken; m_userId = m_testUserId; }
            else Debug.Log("UniShare: Facebook authorization failed (no user signed in)");
            if (callback != null) callback(PlatformType.Facebook, success);
            if (authorizeCallback != null) authorizeCallback(PlatformType.Facebook, success);
        }

        /// <summary>Not UniShare API: a test's user who will pass the next Authorize (not bound until then).</summary>
        public static void SignInForTest(string userId, string token)
        {
            instance.m_testUserId = userId;
            instance.m_testToken = token;
        }

        /// <summary>Not UniShare API: forgets the test user, the binding and the callbacks.</summary>
        public void ResetForTest()
        {
            m_token = m_userId = m_testToken = m_testUserId = null;
            authorizeCallback = null;
        }
    }
}
