/*
 * Keeps the signed-in user's session. The e-mail and raw token are stored through
 * SettingsController, and Token exposes the current token as a bindable value. A stored token is
 * restored when the object is built, then checked against the API in the background. Logging in,
 * logging out and deleting the account each change storage and Token together.
 */
using System;
using System.Threading.Tasks;
using Widgets.Core;

namespace BraleNia;

public class ActiveUserController
{
    private readonly BraleNiaApiService _braleNiaApi;
    private readonly SettingsController _settingsController;

    public readonly BindableValue<BraleniaApiToken?> Token = new((BraleniaApiToken?)null);

    public string? Email
    {
        get => _settingsController.UserEmail;
        private set => _settingsController.UserEmail = value;
    }

    public bool HasToken => Token.Value != null;

    public ActiveUserController(
        BraleNiaApiService braleNiaApi,
        SettingsController settingsController)
    {
        _braleNiaApi = braleNiaApi;
        _settingsController = settingsController;

        InitAsync();
    }

    /// <summary>
    /// Runs without being awaited from the constructor, so Token holds the saved token before the
    /// GetUserAsync check finishes. Any exception from that check clears Token but leaves the token
    /// in settings.
    /// </summary>
    private async void InitAsync()
    {
        var savedToken = _settingsController.UserToken;
        if (String.IsNullOrEmpty(savedToken))
        {
            return;
        }

        var apiToken = new BraleniaApiToken(savedToken);
        Token.Value = apiToken;

        try
        {
            await _braleNiaApi.GetUserAsync(apiToken);
        }
        catch (Exception)
        {
            Token.Value = null;
        }
    }

    public void SetActiveLogin(string email, string token)
    {
        Email = email;
        _settingsController.UserToken = token;
        Token.Value = new(token);
    }

    /// <summary>
    /// Email stays in settings; only the token is cleared.
    /// </summary>
    public void LogOut()
    {
        _settingsController.UserToken = null;
        Token.Value = null;
    }

    /// <summary>
    /// Returns false only when no e-mail or no token is set. A failed lookup or delete is logged
    /// and local state is still cleared, so true means the local session was removed.
    /// </summary>
    public async Task<bool> DeleteActiveUser()
    {
        if (String.IsNullOrEmpty(Email))
        {
            return false;
        }

        var token = Token.Value;
        if (token == null)
        {
            return false;
        }

        try
        {
            var user = await _braleNiaApi.GetUserAsync(token);
            await _braleNiaApi.DeleteUserAsync(user.Id!, token);
        }
        catch (Exception e)
        {
            BraleNiaLoggerBuilder.Shared.Error(e);
        }

        Email = null;
        Token.Value = null;
        _settingsController.UserToken = null;

        return true;
    }
}
