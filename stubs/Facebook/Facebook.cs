// Stand-in for the Facebook SDK (Facebook.Unity) sign-in: there is no Facebook here, so every
// login answers cancelled and nobody is ever logged in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    internal class LoginResult : ILoginResult
    {
        public string Error { get { return null; } }
        public bool Cancelled { get { return true; } }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return null; } }
        public string TokenString { get; private set; }
    }

    public static class FB
    {
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete)
        {
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            callback?.Invoke(new LoginResult());
        }

        public static void LogOut()
        {
        }
    }
}
