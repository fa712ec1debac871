/*
 * Holds a received login until the local bookshelf is dealt with. OnLogin saves the email and
 * token and activates them at once only if the local shelf is empty; otherwise OnSave or OnDelete
 * activates the saved pair later.
 */
namespace BraleNia;

internal class BookshelfMergeController
{
  private readonly BookshelfControllerManager _bookshelfControllerManager;
  private readonly ActiveUserController _activeUserController;
  
  private string? _savedEmail;
  private string? _savedToken;

  public BookshelfMergeController(BookshelfControllerManager bookshelfControllerManager, ActiveUserController activeUserController)
  {
    _bookshelfControllerManager = bookshelfControllerManager;
    _activeUserController = activeUserController;
  }

  //! False -> Will merge/delete
  //! True -> Completed
  public async Task<bool> OnLogin(string? email, string token)
  {
    _savedEmail = email;
    _savedToken = token;
    
    if (await _bookshelfControllerManager.IsLocalBookshelfEmptyAsync())
    {
      // From the Amazon flow the email is null and is passed on as it is.
      _activeUserController.SetActiveLogin(email!, token);
      return true;
    }

    return false;
  }
  
  internal async Task OnSave(IProgress<(int, int)> progress)
  {
    // The login is set before moving, so the move runs with the new user active; OnDelete instead
    // clears local items before switching.
    _activeUserController.SetActiveLogin(_savedEmail!, _savedToken!);
    await _bookshelfControllerManager.MoveLocalItemsToRemoteAsync(progress);
  }
  
  internal async Task OnDelete()
  {
    await _bookshelfControllerManager.RemoveAllLocalItemsAsync();
    _activeUserController.SetActiveLogin(_savedEmail!, _savedToken!);
  }

  internal async Task OnCancelLogin()
  {
  }


}
