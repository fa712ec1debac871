/*
 * Small handler interfaces for account flows: sign-up, switching between login and sign-up pages,
 * copying text, login by credentials or external providers, logout, answering a bookshelf merge,
 * password reset and user deletion. Each one is separate, so a type implements only the ones it
 * needs.
 */
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public interface IOnSignUpRequested
{
	void SignUp(string email, string password);
}
public interface IOnShowSignUpPagePressedHandler
{
	void ShowSignUp();
}
public interface IOnCopyText
{
	void CopyText(string text);
}
public interface IOnShowLogInPagePressedHandler
{
	void ShowLogIn();
}
public interface IOnLogInRequested
{
	void LogIn(string email, string password);
	void LogInWithGoogle();
	void LogInWithApple();
	void LogInWithX();
	void LogInWithFacebook();
	void LogInWithAmazon();
	void ForgotPassword();
}
/// <summary>
/// Two logout entry points: plain, and one that saves the bookshelf first.
/// </summary>
public interface IOnLogOutRequested
{
	void LogOut();
	void SaveBookshelfAndLogOut();
}
/// <summary>
/// Three parameterless answers: Save, Delete or Cancel.
/// </summary>
public interface IOnMergeBookshelfAnswer
{
	void Save();
	void Delete();
	void Cancel();
}
public interface IOnResetPasswordRequested
{
	void ResetPassword(string email);
}
public interface IOnDeleteUserRequested
{
	void DeleteUser();
}
