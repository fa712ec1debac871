/*
 * Acts as the app's composition root. One shared instance builds the API service, repositories,
 * theme, settings, user session, bookshelf manager and main storyboard from the platform
 * dependencies, and passes the same objects to each consumer. It keeps the active page's bookshelf
 * bubble in step with the book count. It also starts the storyboard on demand and skips a start
 * while a run is in progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Services;
using Widgets.Core;

namespace BraleNia
{
    public class BraleNiaAppBase
    {
        private readonly PageActivatorBase _pageActivator;
        private readonly BookshelfControllerManager _bookshelfControllerManager;
        private readonly MainStoryboard _storyboard;
        private readonly BraleNiaAppDependencies _dependencies;

        public static BraleNiaAppBase Shared { get; private set; }

        /// <summary>
        /// Must be called before Shared is read; a second call throws rather than replacing the
        /// existing instance.
        /// </summary>
        public static void Create(BraleNiaAppDependencies dependencies)
        {
            if (Shared != null)
            {
                throw new Exception("BraleniaAppBase already initialized");
            }
            Shared = new(dependencies);
        }

        /// <summary>
        /// True while no RunFromStart call is in progress; StartFromMainIfStopped sets it false for
        /// the length of each run.
        /// </summary>
        private bool _storyboardStopped = true;
        
        private BraleNiaAppBase(BraleNiaAppDependencies dependencies)
        {
            _dependencies = dependencies;

            // This one API service and one price provider are passed to both the bookshelf manager
            // and the storyboard, so both work on the same instances.
            var braleNiaApi = new BraleNiaApiService();
            var bookPriceProvider = new BookPriceProvider(braleNiaApi, dependencies.Storage);
            var imageRepository = new ImageRepository(dependencies.ImageFactory);
            var fontRepository = new FontRepository(dependencies.ImageFactory);
            var theme = new BraleniaTheme(fontRepository, imageRepository);

            // Settings are built before the user controller because its constructor reads the
            // stored token from them at once.
            var settingsController = new SettingsController(dependencies.Storage);
            var activeUserController = new ActiveUserController(braleNiaApi, settingsController);
            _pageActivator = new PageActivatorBase(
                theme,
                dependencies.SingleWindowHost,
                imageRepository,
                fontRepository,
                dependencies.PlatformInfo,
                activeUserController,
                settingsController);

            _bookshelfControllerManager = new BookshelfControllerManager(
                dependencies.LocalBookshelfBackend,
                activeUserController,
                braleNiaApi,
                bookPriceProvider);

            _storyboard = new MainStoryboard(
                _pageActivator,
                _dependencies,
                dependencies.ExternalAppService,
                dependencies.CameraPermissionService,
                dependencies.ToastService,
                dependencies.CopyPasteService,
                braleNiaApi,
                bookPriceProvider,
                _bookshelfControllerManager,
                settingsController,
                activeUserController,
                dependencies.SystemActionsService,
                dependencies.PlatformInfo,
                dependencies.AppLifecycleService);

            // UpdateBookshelfCounter reads both the page and the count itself, so one handler
            // serves both subscriptions.
            _bookshelfControllerManager.Wrapper.BookCountValue.Subscribe(UpdateBookshelfCounter);
            _pageActivator._activePageValue.Subscribe(UpdateBookshelfCounter);
        }

        /// <summary>
        /// A call made during a run does not start another one and returns the current Closed value
        /// at once. Otherwise it waits for the whole run before reporting whether the storyboard
        /// closed.
        /// </summary>
        public async Task<bool> StartFromMainIfStopped()
        {
            if (_storyboardStopped)
            {
                _storyboardStopped = false;
                await _storyboard.RunFromStart(CancellationToken.None);
                _storyboardStopped = true;
            }
            return _storyboard.Closed;
        }

        private void UpdateBookshelfCounter()
        {
            var page = _pageActivator._activePageValue.Value;
            if (page == null)
            {
                return;
            }

            var bookCount = _bookshelfControllerManager.Wrapper.BookCountValue.Value;
            // A count of zero sets the text to null; any other count is shown as its decimal
            // string, so 12 gives "12".
            page.BookshelfBubbleText = bookCount == 0 ? null : bookCount.ToString();
        }
    }

    /// <summary>
    /// Every property is required and init-only, so an instance can only be created with all
    /// fourteen services set in its initializer.
    /// </summary>
    public class BraleNiaAppDependencies
    {
        public required IImageFactory ImageFactory { get; init; }
        public required ICameraPermissionService CameraPermissionService { get; init; }
        public required IToastService ToastService { get; init; }
        public required ICopyPasteService CopyPasteService { get; init; }
        public required IStorage Storage { get; init; }
        public required ILocalBookshelfBackend LocalBookshelfBackend { get; init; }
        public required IAnalyticsService AnalyticsService { get; init; }
        public required ISystemActionsService SystemActionsService { get; init; }
        public required IPlatformInfo PlatformInfo { get; init; }
        public required IExternalAppService ExternalAppService { get; init; }
        public required ISingleWindowHost SingleWindowHost { get; init; }
        public required IAppLifecycleService AppLifecycleService { get; init; }
        public required IGoogleHelperService GoogleHelper { get; init; }
        public required IAppleSignInService AppleSignIn { get; init; }
    }
}
