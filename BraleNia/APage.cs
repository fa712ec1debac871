/*
 * Builds a page's widget tree and turns user choices into awaitable results. Subclasses assign
 * Header, Content and Footer, then call CompleteInitialization, which stacks the header, the
 * content with a shadow overlay and the footer vertically, and layers a loading overlay, a
 * touch-blocking layer and an optional alert popup on top. GetActionAsync2 waits for the next
 * value pushed by RaiseAction2. Making the page inactive during that wait completes it with the
 * default value. Loading state is driven through disposable handles returned by LoadingUsing.
 */
using System;
using System.Text.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BraleNia;
using Services;
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public abstract class APage<T> : IPage2<T>
{
    /// <summary>
    /// Starts hidden and carries an empty click gesture; LockUI shows it for a fixed time.
    /// </summary>
    private readonly Widgets.Core.ContainerWidget _touchLocker;
    /// <summary>
    /// Created only when a font repository is passed; otherwise no alert widget is added to the
    /// root.
    /// </summary>
    private readonly AlertPopupPrefab              _alert;
    
    public InteractionBus Interaction { get; } = new InteractionBus();

    protected APage(FontRepository? fontRepository = null)
    {
        _loading            =  new LoadingWidget();
        _touchLocker        =  new Widgets.Core.ContainerWidget();
        _touchLocker.Gestures.Add( SimpleClickGesture.Empty );
        _touchLocker.Visible = false;
        
        if (fontRepository != null)
            _alert = new AlertPopupPrefab( fontRepository );
    }
    
    protected void CompleteInitialization()
    {
        // Header must be assigned before this call, and it always gets a fixed height of 48.
        Header!.Constraints.Height = 48f;
        
        var mainGrid = new VerticalGridWidget
        {
            Widgets = new AWidget?[]
            {
                Header,
                new OverflowWidget
                {
                    Widgets = new AWidget?[] { Content, new ShadowWidget() }
                },
                Footer,
            }.Where( it => it != null ).ToImmutableList() 
        };
        
        // Later entries sit above earlier ones, so the loading and locking layers cover the main
        // grid.
        var rootWidgets = new List<AWidget?>{ mainGrid, _loading, _touchLocker };
        
        var alertWidget = _alert?.Widget;
        if (alertWidget != null)
            rootWidgets.Add( alertWidget );
        
        Root = new RootWidget
        {
            Content = new OverflowWidget
            {
                Widgets = rootWidgets
            }
        };
        
        // Both size and safe-area changes reapply the padding.
        Root.SizeValue     .Subscribe( OnSafeAreaAndSize );
        Root.SafeAreaValue .Subscribe( OnSafeAreaAndSize );

        // The hardware back key takes the same close path as RaiseClosePage.
        Root.Gestures.Add(new PhoneBackKeyPressedGesture(RaiseClosePage));
    }
    
    protected void RaiseClosePage()
    {
        // The subclass hook runs before IOnClosePage handlers on the interaction bus are notified.
        RaiseHardwareCloseAction2();
        Interaction.Dispatch<IOnClosePage>(  it => it.Close() );
    }
    

    private Subject<T> _actions2 = new Subject<T>();
    private bool     _awaitForAction;
    private bool     _isActive;

    protected abstract void RaiseHardwareCloseAction2();

    public bool IsActive
    {
        get => _isActive;
        set
        {
            if (_isActive == value) return;
            _isActive = value;

            // Pushing default lets a pending GetActionAsync2 finish when the page goes inactive,
            // instead of waiting forever.
            if (!_isActive && _awaitForAction)
                _actions2.OnNext( default! );
        }
    }
    
    public async Task<T> GetActionAsync2()
    {
        // Set before awaiting so the IsActive setter knows a caller is waiting; a Subject keeps no
        // history, so actions raised while nobody awaits are dropped.
        _awaitForAction = true;
        var action = await _actions2.FirstAsync();
        _awaitForAction = false;
        return action;
    }
    
    protected void RaiseAction2( T  action )
    {
        _actions2.OnNext( action );
    }
    
    private LoadingWidget _loading;
    
    public bool IsLoading       => _loading.Visible;
    public IProgress<(int Done, int Total)> Progress      => _loading.Progress;
    public bool HasActiveUser { set { if (Footer != null) Footer.HasActiveUser = value; } }
    
    public (string Title, string Description) Alert { set => _alert.Alert = value; }
    
    public async Task ShowAlertAsync(string title,string description)
    {
        _alert.Alert = ( title, description );
        var tcs = new TaskCompletionSource();
            
        // The task completes the first time the alert widget reports itself hidden.
        var subscription = _alert.Widget.VisibleValue.Subscribe( vis => { if ( !vis ) tcs.TrySetResult(); } );

        try
        {
            await tcs.Task;
        }
        finally
        {
            subscription.Dispose();
        }
    }


    public RootWidget  Root    { get; private set; }
    protected AWidget? Content { get; set; }
    protected HeaderWidget? Header  { get; set; }
    protected FooterWidget? Footer  { get; set; }
    
    public string? BookshelfBubbleText { set { if (Footer != null) Footer.BubbleText = value; } }

    public IDisposable LoadingUsing( string? text, int done, int total )
    {
        _loading.Text    = text;
        _loading.Visible = true;
        _loading.Progress.Report( (done,total) );
        
        // Handles are not counted, so disposing any one of them hides the overlay even while
        // another is still open.
        return new DisposableAction( () => _loading.Visible = false );
    }
    
    public IDisposable LoadingUsing( string? text = null )
    {
        _loading.Text    = text;
        _loading.Visible = true;
        // Progress (0, 0) clears any progress left from an earlier call.
        _loading.Progress.Report( (0, 0 ) );
        
        return new DisposableAction( () => _loading.Visible = false );
    }
    
    protected void UnfocusAll() => UnfocusGesture.UnfocusRecursive( Content! );
    
    void OnSafeAreaAndSize()
    {
        // Padding the outer overlay insets every layer, including the loading and locking layers,
        // by the safe area.
        if (Root.Content as OverflowWidget is { } overflow)
            overflow.Padding = Root.SafeArea;
    }
    
    /// <summary>
    /// Callers cannot await this method; with overlapping calls, the first delay to end hides the
    /// locker even while a later delay is still running.
    /// </summary>
    public async void LockUI( int delay = 400 )
    {
        _touchLocker.Visible = true;
        await Task.Delay( delay );
        _touchLocker.Visible = false;
    }
}
