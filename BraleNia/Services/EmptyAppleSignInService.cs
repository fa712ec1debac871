/*
 * Provides an Apple sign-in service that does nothing: it reports itself unavailable and completes
 * sign-in with no account. Every AppleAccount property getter throws NotSupportedException instead
 * of returning a value.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Services
{
    public class EmptyAppleSignInService : IAppleSignInService
    {
        /// <summary>
        /// It has no setter and nothing assigns it, so it stays false.
        /// </summary>
        public bool IsAvailable { get; }
        /// <summary>
        /// Returns an already completed task whose result is null, so callers must handle a null
        /// account.
        /// </summary>
        public Task<AppleAccount> SignInAsync() { return Task.FromResult<AppleAccount>(null); }
    }

    public class AppleAccount
    {
        /// <summary>
        /// NoInlining keeps each throwing getter as a separate method call.
        /// </summary>
        public string UserId { [MethodImpl(MethodImplOptions.NoInlining)] get => throw new System.NotSupportedException("Linked away"); }
        public string Token { [MethodImpl(MethodImplOptions.NoInlining)] get => throw new System.NotSupportedException("Linked away"); }
        public string Email { [MethodImpl(MethodImplOptions.NoInlining)] get => throw new System.NotSupportedException("Linked away"); }
        public string FamilyName { [MethodImpl(MethodImplOptions.NoInlining)] get => throw new System.NotSupportedException("Linked away"); }
        public string GivenName { [MethodImpl(MethodImplOptions.NoInlining)] get => throw new System.NotSupportedException("Linked away"); }
        public string RealUserStatus { [MethodImpl(MethodImplOptions.NoInlining)] get => throw new System.NotSupportedException("Linked away"); }
    }
}
