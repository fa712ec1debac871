using System.Runtime.CompilerServices;
using Utils;
using Widgets.Core;

namespace BraleNia;

/// <summary>
/// Manage two bookshelf controllers: Local and Remote depends on whether the user Log-in.
/// It construct the remote bookshelf controller when the user Log-in and reuse it when the server token does not change.
///
/// Expose <see cref="IBookshelfModelController"/> as the public interface for bookshelf manipulation.
/// </summary>
public class BookshelfControllerManager
{
    /// <summary>
    /// The facade controller that holds internal model controller
    /// When the user Log-out or in 'Local Mode', it holds the local model controller.
    /// When the user Log-in, it holds the remote model controller.
    /// The model controllers can be change dynamically based on the Log-In state.
    /// </summary>
    private readonly WrapperBookshelfController _wrapper;

    public IBookshelfModelController Wrapper => _wrapper;

    private readonly ActiveUserController _activeUserController;
    private readonly BraleNiaApiService _braleNiaApiService;
    private readonly BookPriceProvider _bookPriceProvider;
    private readonly ILocalBookshelfBackend _orininalLocalBookshelfBackend;
    private readonly BookshelfModelController LocalBookshelfModel;

    // Remote book shelf chains
    private RemoteBookshelfBackend? _remoteBookshelfBackend;
    private BookshelfModelController? _remoteBookshelfModel;

    public BookshelfControllerManager(
        ILocalBookshelfBackend localBookshelfBackend,
        ActiveUserController activeUserController,
        BraleNiaApiService braleNiaApiService,
        BookPriceProvider bookPriceProvider)
    {
        this._orininalLocalBookshelfBackend = localBookshelfBackend;
        LocalBookshelfModel = new BookshelfModelController(localBookshelfBackend);
        this._activeUserController = activeUserController;
        this._braleNiaApiService = braleNiaApiService;
        this._bookPriceProvider = bookPriceProvider;

        _wrapper = new WrapperBookshelfController();

        // Watch for active user token change
        activeUserController.Token.Subscribe(UpdateCurrentBookshelf);
    }

    /// <summary>
    /// Runs on every token change. Null token means signed out: switch to the local list and drop
    /// the remote chain. The same token reuses the existing remote chain; a different one builds a
    /// new one.
    /// </summary>
    private void UpdateCurrentBookshelf()
    {
        var token = _activeUserController.Token.Value;
        if (token == null)
        {
            // The wrapper is switched before the remote fields are cleared, so callers never reach
            // a dropped controller.
            _wrapper.SetController(LocalBookshelfModel);

            // Delete remote bookshelf chain.
            _remoteBookshelfModel = null;
            _remoteBookshelfBackend = null;
            return;
        }

        if (_remoteBookshelfModel == null || _remoteBookshelfBackend == null || _remoteBookshelfBackend.Token != token)
        {
            _remoteBookshelfBackend = new RemoteBookshelfBackend(_braleNiaApiService, token);
            _remoteBookshelfModel = new BookshelfModelController(_remoteBookshelfBackend);
        }

        _wrapper.SetController(_remoteBookshelfModel);
    }

    /// <summary>
    /// Does nothing when signed out. Items go straight into the local backend, bypassing the model,
    /// so the local count is refreshed by hand afterwards.
    /// </summary>
    public async Task SaveRemoteItemsToLocalAsync(IProgress<(int current, int total)>? progress)
    {
        if (_remoteBookshelfModel != null)
        {
            var remoteItems = await _remoteBookshelfModel.GetAllAsync();

            foreach (var (it, i) in remoteItems.Select((it, i) => (it, i)))
            {
                await _orininalLocalBookshelfBackend.AddAsync(it);
                // Reports one-based progress, e.g. (3, 10) after the third of ten items.
                progress?.Report((i + 1, remoteItems.Count()));

            }

            var localItems = await LocalBookshelfModel.GetAllAsync(); // To 'Refresh'
            LocalBookshelfModel.BookCountValue.Value = localItems.Count;
        }
    }

    /// <summary>
    /// Copies only local items the remote list lacks, then empties the local list. Does nothing
    /// when signed out.
    /// </summary>
    public async Task MoveLocalItemsToRemoteAsync(IProgress<(int current, int total)>? progress)
    {
        if (_remoteBookshelfModel != null)
        {
            // Add local list items to remote list if they are not existed
            var localItems = await LocalBookshelfModel.GetAllAsync();
            // Reads from the backend, not the model, to compare against the server's current
            // contents.
            var remoteItems = await _remoteBookshelfBackend!.GetAllAsync();
            foreach (var (it, i) in localItems.Select((it, i) => (it, i)))
            {
                if (!remoteItems.Contains(it))
                {
                    await _remoteBookshelfBackend.AddAsync(it);
                }
                // Reports one-based progress for every item, added or already there.
                progress?.Report((i + 1, localItems.Count()));
            }

            // Refresh the remote bookshelf, then clear the local bookshelf to simulate 'Move'
            await _remoteBookshelfModel.GetAllAsync();
            // Local items are removed only after every add has finished; a failed add throws
            // before this, leaving the local list intact.
            await LocalBookshelfModel.RemoveAllAsync();
        }
    }

    internal async Task RemoveAllLocalItemsAsync()
    {
        await LocalBookshelfModel.RemoveAllAsync();
    }

    internal async Task<bool> IsLocalBookshelfEmptyAsync()
    {
        var localItems = await LocalBookshelfModel.GetAllAsync();
        return localItems.Count == 0;
    }

    /// <summary>
    /// Signed out counts as empty.
    /// </summary>
    internal async Task<bool> IsRemoteBookshelfEmptyAsync()
    {
        if (_remoteBookshelfModel == null)
            return true;

        var remoteItems = await _remoteBookshelfModel.GetAllAsync();
        return remoteItems.Count == 0;
    }

    /// <summary>
    /// Forwards every call to whichever controller is current and mirrors its book count into one
    /// stable value callers can bind to.
    /// </summary>
    private class WrapperBookshelfController : IBookshelfModelController
    {
        private IDisposable? _countSubs;

        private IBookshelfModelController? _controller;

        public BindableValue<int> BookCountValue => _bookCountValue;
        private readonly BindableValue<int> _bookCountValue = new BindableValue<int>(0);

        public void SetController(IBookshelfModelController controller)
        {
            // Drops the old count subscription so a replaced controller can no longer overwrite
            // the count.
            _countSubs?.Dispose();

            this._controller = controller;
            this._countSubs = controller.BookCountValue.Subscribe(() => BookCountValue.Value = _controller.BookCountValue.Value);
        }

        public Task AddAsync(ISBN13 isbn)
        {
            // Throws if called before the first SetController.
            return _controller!.AddAsync(isbn);
        }

        public Task<bool> ContainsAsync(ISBN13 isbn)
        {
            return _controller!.ContainsAsync(isbn);
        }

        public Task<IReadOnlyList<ISBN13>> GetAllAsync()
        {
            return _controller!.GetAllAsync();
        }

        public Task RemoveAsync(ISBN13 isbn)
        {
            return _controller!.RemoveAsync(isbn);
        }

        public Task RemoveAllAsync()
        {
            return _controller!.RemoveAllAsync();
        }
    }
}
