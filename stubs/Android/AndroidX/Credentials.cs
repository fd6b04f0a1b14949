// Stand-in for AndroidX.Credentials (the Credential Manager behind passkeys) and
// AndroidX.Core.Content.ContextCompat.GetMainExecutor. This phone has no passkey provider: asking for a
// passkey answers "no credential", and making one answers that there is no place to create it (each
// through the callback, on the executor given, as Android does). Also Org.Json (imported only) and
// Xamarin.Android.Net's AndroidClientHandler (the platform's HTTP handler: .NET's own here).
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Java.Util.Concurrent;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>Runs what it is given on the main thread.</summary>
        public static IExecutor GetMainExecutor(Context context) => new MainExecutor();

        private sealed class MainExecutor : Java.Lang.Object, IExecutor
        {
            public void Execute(Java.Lang.IRunnable command) => Android.App.ActivityThread.Post(command.Run);
        }
    }
}

namespace AndroidX.Credentials
{
    public abstract class CredentialOption : Java.Lang.Object
    {
    }

    public sealed class GetPublicKeyCredentialOption : CredentialOption
    {
        public GetPublicKeyCredentialOption(string requestJson) => RequestJson = requestJson;

        public string RequestJson { get; }
    }

    public sealed class GetCredentialRequest : Java.Lang.Object
    {
        /// <summary>
        /// Only the options and origin are kept, and nothing is checked; AndroidX rejects an empty
        /// options list.
        /// </summary>
        public GetCredentialRequest(IList<CredentialOption> credentialOptions, string origin, bool preferIdentityDocUi,
            ComponentName preferUiBrandingComponentName, bool preferImmediatelyAvailableCredentials)
        {
            CredentialOptions = credentialOptions;
            Origin = origin;
        }

        public IList<CredentialOption> CredentialOptions { get; }
        public string Origin { get; }
    }

    public sealed class CreatePublicKeyCredentialRequest : Java.Lang.Object
    {
        /// <summary>
        /// The client data hash and preference are dropped, and the JSON is not checked, unlike
        /// AndroidX, which rejects JSON it cannot parse.
        /// </summary>
        public CreatePublicKeyCredentialRequest(string requestJson, byte[] clientDataHash, bool preferImmediatelyAvailableCredentials, string origin)
        {
            RequestJson = requestJson;
            Origin = origin;
        }

        public string RequestJson { get; }
        public string Origin { get; }
    }

    public abstract class Credential : Java.Lang.Object
    {
    }

    public sealed class PublicKeyCredential : Credential
    {
        public PublicKeyCredential(string authenticationResponseJson) => AuthenticationResponseJson = authenticationResponseJson;

        public string AuthenticationResponseJson { get; }
    }

    public sealed class GetCredentialResponse : Java.Lang.Object
    {
        public GetCredentialResponse(Credential credential) => Credential = credential;

        public Credential Credential { get; }
    }

    public sealed class CreatePublicKeyCredentialResponse : Java.Lang.Object
    {
        public CreatePublicKeyCredentialResponse(string registrationResponseJson) => RegistrationResponseJson = registrationResponseJson;

        public string RegistrationResponseJson { get; }
    }

    public interface ICredentialManagerCallback
    {
        void OnResult(Java.Lang.Object result);
        void OnError(Java.Lang.Object e);
    }

    public interface ICredentialManager
    {
        void GetCredentialAsync(Context context, GetCredentialRequest request, CancellationSignal cancellationSignal, IExecutor executor, ICredentialManagerCallback callback);

        void CreateCredentialAsync(Context context, CreatePublicKeyCredentialRequest request, CancellationSignal cancellationSignal, IExecutor executor, ICredentialManagerCallback callback);
    }

    public static class CredentialManager
    {
        public static ICredentialManager Create(Context context) => new NoProviderCredentialManager();

        private sealed class NoProviderCredentialManager : ICredentialManager
        {
            /// <summary>
            /// The request, context and cancellation signal go unread: cancelling has no effect,
            /// and every call ends in OnError, run through the given executor.
            /// </summary>
            public void GetCredentialAsync(Context context, GetCredentialRequest request, CancellationSignal cancellationSignal, IExecutor executor, ICredentialManagerCallback callback) =>
                executor.Execute(new Java.Lang.Runnable(() => callback.OnError(new Exceptions.GetCredentialException(
                    Exceptions.GetCredentialException.TypeNoCredential, "No credentials available"))));

            public void CreateCredentialAsync(Context context, CreatePublicKeyCredentialRequest request, CancellationSignal cancellationSignal, IExecutor executor, ICredentialManagerCallback callback) =>
                executor.Execute(new Java.Lang.Runnable(() => callback.OnError(new Exceptions.CreateCredentialException(
                    Exceptions.CreateCredentialException.TypeNoCreateOptions, "No create options available"))));
        }
    }
}

namespace AndroidX.Credentials.Exceptions
{
    /// <summary>
    /// In AndroidX this is an exception, and a missing credential arrives as its
    /// NoCredentialException subclass. Here it is a plain object carrying only a type and a
    /// message.
    /// </summary>
    public class GetCredentialException : Java.Lang.Object
    {
        public const string TypeNoCredential = "android.credentials.GetCredentialException.TYPE_NO_CREDENTIAL";

        public GetCredentialException(string type, string errorMessage)
        {
            Type = type;
            ErrorMessage = errorMessage;
        }

        public string Type { get; }
        public string ErrorMessage { get; }
    }

    public class CreateCredentialException : Java.Lang.Object
    {
        public const string TypeNoCreateOptions = "android.credentials.CreateCredentialException.TYPE_NO_CREATE_OPTIONS";

        public CreateCredentialException(string type, string errorMessage)
        {
            Type = type;
            ErrorMessage = errorMessage;
        }

        public string Type { get; }
        public string ErrorMessage { get; }
    }
}

namespace Org.Json
{
    /// <summary>Keeps this imported namespace in existence; nothing in it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace Xamarin.Android.Net
{
    /// <summary>The platform's HTTP handler; .NET's own handler does the work here.</summary>
    public class AndroidClientHandler : System.Net.Http.HttpClientHandler
    {
    }
}
