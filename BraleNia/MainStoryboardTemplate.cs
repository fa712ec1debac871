/*
 * Runs a page-to-page navigation flow as a loop of asynchronous steps. Each step calls an abstract
 * page hook with a new state object and awaits the outcome the page reports through one of that
 * state's CompleteWith methods. The outcome's Match then chooses the next step. Continue stores
 * that next step in one delegate field, and the loop in Run reads the field after each step
 * finishes. RunFromStart sets the first step before the loop starts, and a cancellation source
 * shared between the run and Stop ends it. Cancelling makes the pending await throw, Run swallows
 * that exception, and a cancelled run therefore returns normally.
 */
using System.Threading.Tasks;
using System.Threading;
using System;

namespace BraleNia
{
  /// <summary>
  /// Derived classes supply only the page hooks; the state types, the transition table in the
  /// runners and the run loop are fixed here. A hook returns void and is called before the runner
  /// awaits, so a hook that blocks holds up the whole loop. A hook that completes its state before
  /// returning works, because the outcome stays stored in the state's task until it is awaited.
  /// </summary>
  public abstract class MainStoryboardTemplate
  {
    /// <summary>
    /// Holds the next step as a closure that already carries its state object, so Run can call it
    /// with the token alone. Continue writes it and the loop reads it once per pass. It stays null
    /// on a new instance until RunFromStart calls Continue.
    /// </summary>
    private Func<CancellationToken, Task> stateRunner;
    /// <summary>
    /// The source whose token drives the current run. NewCts replaces it on each RunFromStart and
    /// Stop sets it to null. Code that bypasses those two helpers would skip the cancel-and-dispose
    /// of the source being replaced.
    /// </summary>
    protected CancellationTokenSource cts;
    /// <summary>
    /// Each hook below is the derived class's handle on one page. It receives the state object for
    /// that visit and ends the visit through one of the state's CompleteWith methods. Several hooks
    /// share a state type, and the runner bound in Continue, not the state type, decides where each
    /// outcome leads.
    /// </summary>
    protected abstract void AmazonLogin(AmazonLoginState state);
    protected abstract void BookshelfPage(BookshelfPageState state);
    /// <summary>
    /// BuyEmailPage, EmailPage and SellEmailPage all take EmailPageState. Their runners differ only
    /// in where close and send lead: back to the buy results, to the contact page, or to the sell
    /// results.
    /// </summary>
    protected abstract void BuyEmailPage(EmailPageState state);
    protected abstract void BuyResultsPage(BuyResultsPageState state);
    protected abstract void ContactPage(ContactPageState state);
    protected abstract void EmailPage(EmailPageState state);
    protected abstract void FacebookLogin(FacebookLoginState state);
    protected abstract void FaqPage(FaqPageState state);
    protected abstract void HomePage(HomePageState state);
    protected abstract void LogInPage(LogInPageState state);
    protected abstract void MyAccountPage(MyAccountPageState state);
    protected abstract void ResetPasswordPage(ResetPasswordPageState state);
    protected abstract void SellEmailPage(EmailPageState state);
    protected abstract void SellResultsPage(SellResultsPageState state);
    /// <summary>
    /// Takes the same state type as SellResultsPage, but its runner sends close to the bookshelf
    /// and opens the vendor step through VendorPageFromBookshelf, so a sell flow entered from the
    /// bookshelf keeps returning there.
    /// </summary>
    protected abstract void SellResultsPageFromBookshelf(SellResultsPageState state);
    protected abstract void SignUpPage(SignUpPageState state);
    /// <summary>
    /// Reached only from the home page's close outcome. Its state never receives a result here, so
    /// the run stays in this step until Stop or the caller's token cancels it. Until then
    /// RunFromStart does not complete.
    /// </summary>
    protected abstract void STOP(STOPState state);
    /// <summary>
    /// The first hook called in every run, because RunFromStart always starts with
    /// TutolialPageStateRunner. Its single outcome leads to the home page.
    /// </summary>
    protected abstract void TutolialPage(TutolialPageState state);
    protected abstract void UserPage(UserPageState state);
    /// <summary>
    /// VendorPage, VendorPage2 and VendorPageFromBookshelf share VendorPageState. Their close
    /// outcomes return to the buy results, the sell results and the bookshelf sell results, which
    /// are the pages that open each of them.
    /// </summary>
    protected abstract void VendorPage(VendorPageState state);
    protected abstract void VendorPage2(VendorPageState state);
    protected abstract void VendorPageFromBookshelf(VendorPageState state);
    protected abstract void XLogin(XLoginState state);
    /// <summary>
    /// Atomically installs a new source in the field and cancels and disposes the one it replaces,
    /// so at most one run is live. With tokens given, the new source is linked to them, so cancelling the
    /// caller's token also cancels the run. With none, only Stop or a later call can cancel it.
    /// </summary>
    private static CancellationTokenSource NewCts(ref CancellationTokenSource field, params CancellationToken[] linkedTokens)
    {
      // RunFromStart always passes exactly one token, so it always takes the linked branch. When
      // that token is CancellationToken.None, the link adds nothing and the source behaves like
      // the unlinked one.
      var source = linkedTokens.Length == 0? new CancellationTokenSource(): CancellationTokenSource.CreateLinkedTokenSource(linkedTokens);
      // Reading the old source and storing the new one happen as one step. Two racing callers
      // therefore each get a different old value, and each old source is cancelled and disposed
      // once.
      var old = Interlocked.Exchange(ref field, source);
      // Cancel must come before Dispose because the run waiting on the old token wakes only
      // through cancellation: its registration calls TrySetCanceled, its await throws, and Run
      // ends quietly. Disposing without cancelling would not wake it.
      old?.Cancel();
      // Disposing a linked source also removes its registrations on the tokens it was linked to,
      // so the caller's token stops referring to a finished run.
      old?.Dispose();
      return source;
    }

    /// <summary>
    /// Clears the field first, then cancels and disposes. A second Stop finds null and does nothing.
    /// </summary>
    private static void DeleteCts(ref CancellationTokenSource field)
    {
      // Swapping in null first means only one caller ever obtains a given source, so two racing
      // Stop calls, or a Stop racing a NewCts, cannot cancel or dispose the same source twice.
      var old = Interlocked.Exchange(ref field, null);
      // A later RunFromStart then finds null in the field, so its NewCts has no old source to
      // cancel.
      old?.Cancel();
      old?.Dispose();
    }

    /// <summary>
    /// Starts a run and completes when it ends. It completes quietly after cancellation, or faults
    /// with the exception that stopped the loop. Every call begins at TutolialPageStateRunner with
    /// a new state, because Continue overwrites whatever step an earlier run left in stateRunner.
    /// </summary>
    public async Task RunFromStart(CancellationToken externalToken)
    {
      // The source is installed before the first step is set. A run that is already going is
      // therefore cancelled before the shared stateRunner field is pointed at the new start.
      var token = NewCts(ref this.cts, externalToken).Token;
      // Continue has to come before Run, because Run calls stateRunner at once and that field is
      // null on a new instance.
      this.Continue<TutolialPageState>(this.TutolialPageStateRunner, new TutolialPageState());
      // Run keeps this token rather than reading the cts field. Replacing or clearing the field
      // later does not change which token this loop checks; it reaches the loop only through
      // cancelling the source behind the token.
      await Run(token);
    }

    /// <summary>
    /// Each pass calls the current step and awaits it. The step's Match replaces stateRunner before
    /// the await returns, so the next pass runs the next page. Example: pass one shows the Tutolial
    /// page, and CompleteWithOK makes ok call Continue with the home runner. Pass two shows the
    /// home page, and CompleteWithOpenSell moves on to SellResultsPageStateRunner, and so on until
    /// cancellation.
    /// </summary>
    private async Task Run(CancellationToken token)
    {
      try
      {
        // This check runs only between steps; a cancel during a step shows up as the exception
        // from GetResult instead. The check also covers an outcome and a cancel arriving together
        // with the outcome winning: that step finishes its transition, and the loop then exits
        // here.
        while(!token.IsCancellationRequested)
          await stateRunner(token);
      }
      catch(OperationCanceledException)
      {
        // Do nothing
      }
      catch(Exception)
      {
        // Any other exception, such as one thrown by a page hook or by a Match action, is rethrown
        // with its stack intact and faults the task returned by RunFromStart.
        throw;
      }
    }

    /// <summary>
    /// Lets derived code end the current run. The STOP step in particular ends only through this
    /// call or the caller's token. With no run active the field is already null, and nothing
    /// happens.
    /// </summary>
    protected void Stop()
    {
      DeleteCts(ref this.cts);
    }

    /// <summary>
    /// Binds the next runner to its state in a closure and stores it; nothing runs yet. The generic
    /// parameter lets the compiler check that runner and state match, for example
    /// SellEmailPageStateRunner with a new EmailPageState. Each Match action in the runners calls
    /// this exactly once. An action that returned without calling it would make the loop call the
    /// same closure again with a state that already holds its outcome, repeating that outcome at
    /// once.
    /// </summary>
    protected void Continue<TState>(Func<CancellationToken, TState, Task> nextRunner, TState state)
    {
      stateRunner = x => nextRunner(x, state);
    }

    /// <summary>
    /// Base of every page state: a one-shot slot for the page's outcome, backed by a
    /// TaskCompletionSource. Subclasses fill it only through TrySetResult, so the first outcome or
    /// cancel wins and later calls return false without effect. A second click on the same page
    /// therefore cannot move the flow twice.
    /// </summary>
    public class State<T>
    {
      /// <summary>
      /// Awaits the outcome but gives up when the token is cancelled, by cancelling the shared task
      /// itself. The await then throws TaskCanceledException, an OperationCanceledException that
      /// Run catches. If the outcome was set first, TrySetCanceled fails and the outcome is
      /// returned even though the token is already cancelled.
      /// </summary>
      public async Task<T> GetResult(CancellationToken token)
      {
        // The registration is disposed when the await ends, so each finished step removes its
        // callback from the run's long-lived token instead of leaving one behind per page visited.
        // On a token that is already cancelled, Register runs the callback straight away.
        using(token.Register(()=>completion.TrySetCanceled()))
          return await this.completion.Task;
      }

      /// <summary>
      /// Returns the same task with no token. It completes with the outcome, or ends cancelled if a
      /// GetResult(token) call on this state was cancelled first, because both calls share one
      /// completion.
      /// </summary>
      public Task<T> GetResult()
      {
        return this.completion.Task;
      }

      /// <summary>
      /// Created without options, so continuations on its task may run inline on the thread that
      /// sets the result unless the awaiting code captured a context. The runner's Match and the
      /// next page hook can therefore start inside a CompleteWith call.
      /// </summary>
      protected TaskCompletionSource<T> completion = new TaskCompletionSource<T>();
    }

    /// <summary>
    /// Has one outcome only. AmazonLoginStateRunner turns it into the user page, in the same way as
    /// the Facebook and X login states.
    /// </summary>
    public class AmazonLoginState: State<AmazonLoginState.Result>
    {
      /// <summary>
      /// Each CompleteWith method stores a new instance of one Result subclass. The instance
      /// carries no data, so the outcome is simply which subclass it is.
      /// </summary>
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      /// <summary>
      /// A closed set of outcomes. Match takes one action per case, and each subclass calls only
      /// its own action, so a runner handles every case without type checks. Adding a case means
      /// adding a parameter here, in every override and in the runner's Match call.
      /// </summary>
      public abstract class Result
      {
        public abstract void Match(Action close);

        public class Close: Result
        {
          public override void Match(Action close)
          {
            close();
          }
        }
      }
    }

    /// <summary>
    /// Has five CompleteWith methods. Through BookshelfPageStateRunner they lead home on close, to
    /// the contact, FAQ or user page, or to the sell results variant that returns to the bookshelf.
    /// </summary>
    public class BookshelfPageState: State<BookshelfPageState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenSell()
      {
        this.completion.TrySetResult(new Result.OpenSell());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public abstract class Result
      {
        public abstract void Match(Action close, Action openContact, Action openFaq, Action openHome, Action openSell, Action openUser);

        public class Close: Result
        {
          public override void Match(Action close, Action openContact, Action openFaq, Action openHome, Action openSell, Action openUser)
          {
            close();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action close, Action openContact, Action openFaq, Action openHome, Action openSell, Action openUser)
          {
            openContact();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action close, Action openContact, Action openFaq, Action openHome, Action openSell, Action openUser)
          {
            openFaq();
          }
        }

        public class OpenSell: Result
        {
          public override void Match(Action close, Action openContact, Action openFaq, Action openHome, Action openSell, Action openUser)
          {
            openSell();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action close, Action openContact, Action openFaq, Action openHome, Action openSell, Action openUser)
          {
            openUser();
          }
        }
      }
    }

    /// <summary>
    /// Has eight outcomes. BuyResultsPageStateRunner sends close and openHome both to the home
    /// page, openEmail to the buy email page, and openVendor to VendorPage, whose close comes back
    /// here.
    /// </summary>
    public class BuyResultsPageState: State<BuyResultsPageState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenEmail()
      {
        this.completion.TrySetResult(new Result.OpenEmail());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenHome()
      {
        this.completion.TrySetResult(new Result.OpenHome());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public void CompleteWithOpenVendor()
      {
        this.completion.TrySetResult(new Result.OpenVendor());
      }

      public abstract class Result
      {
        /// <summary>
        /// Every parameter is an Action, so the runners pass them by name. A positional call with
        /// two arguments swapped would still compile and send that outcome to the wrong page.
        /// </summary>
        public abstract void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor);

        public class Close: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            close();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openContact();
          }
        }

        public class OpenEmail: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openEmail();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openFaq();
          }
        }

        public class OpenHome: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openHome();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openUser();
          }
        }

        public class OpenVendor: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openVendor();
          }
        }
      }
    }

    /// <summary>
    /// Contact's openEmail leads to EmailPage, whose close and send both return to contact. The
    /// email step therefore behaves as a sub-page of contact.
    /// </summary>
    public class ContactPageState: State<ContactPageState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenEmail()
      {
        this.completion.TrySetResult(new Result.OpenEmail());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenHome()
      {
        this.completion.TrySetResult(new Result.OpenHome());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public abstract class Result
      {
        public abstract void Match(Action close, Action openBookshelf, Action openEmail, Action openFaq, Action openHome, Action openUser);

        public class Close: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openEmail, Action openFaq, Action openHome, Action openUser)
          {
            close();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openEmail, Action openFaq, Action openHome, Action openUser)
          {
            openBookshelf();
          }
        }

        public class OpenEmail: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openEmail, Action openFaq, Action openHome, Action openUser)
          {
            openEmail();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openEmail, Action openFaq, Action openHome, Action openUser)
          {
            openFaq();
          }
        }

        public class OpenHome: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openEmail, Action openFaq, Action openHome, Action openUser)
          {
            openHome();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openEmail, Action openFaq, Action openHome, Action openUser)
          {
            openUser();
          }
        }
      }
    }

    /// <summary>
    /// Shared by three hooks. The state does not know which hook it serves; the runner bound in
    /// Continue decides that.
    /// </summary>
    public class EmailPageState: State<EmailPageState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenHome()
      {
        this.completion.TrySetResult(new Result.OpenHome());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      /// <summary>
      /// Send and Close are separate cases, but each of the three email runners sends both to the
      /// same page.
      /// </summary>
      public void CompleteWithSend()
      {
        this.completion.TrySetResult(new Result.Send());
      }

      public abstract class Result
      {
        public abstract void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser, Action send);

        public class Close: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser, Action send)
          {
            close();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser, Action send)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser, Action send)
          {
            openContact();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser, Action send)
          {
            openFaq();
          }
        }

        public class OpenHome: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser, Action send)
          {
            openHome();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser, Action send)
          {
            openUser();
          }
        }

        public class Send: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser, Action send)
          {
            send();
          }
        }
      }
    }

    /// <summary>
    /// Has one outcome; FacebookLoginStateRunner sends close to the user page.
    /// </summary>
    public class FacebookLoginState: State<FacebookLoginState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public abstract class Result
      {
        public abstract void Match(Action close);

        public class Close: Result
        {
          public override void Match(Action close)
          {
            close();
          }
        }
      }
    }

    /// <summary>
    /// Has five outcomes, none of which returns to FAQ; close and openHome both lead home.
    /// </summary>
    public class FaqPageState: State<FaqPageState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenHome()
      {
        this.completion.TrySetResult(new Result.OpenHome());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public abstract class Result
      {
        public abstract void Match(Action close, Action openBookshelf, Action openContact, Action openHome, Action openUser);

        public class Close: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openHome, Action openUser)
          {
            close();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openHome, Action openUser)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openHome, Action openUser)
          {
            openContact();
          }
        }

        public class OpenHome: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openHome, Action openUser)
          {
            openHome();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openHome, Action openUser)
          {
            openUser();
          }
        }
      }
    }

    /// <summary>
    /// The hub of the flow. Its close is the only route into STOP. Its openSell uses the plain
    /// SellResultsPage, not the bookshelf variant.
    /// </summary>
    public class HomePageState: State<HomePageState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenBuy()
      {
        this.completion.TrySetResult(new Result.OpenBuy());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenSell()
      {
        this.completion.TrySetResult(new Result.OpenSell());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public abstract class Result
      {
        public abstract void Match(Action close, Action openBookshelf, Action openBuy, Action openContact, Action openFaq, Action openSell, Action openUser);

        public class Close: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openBuy, Action openContact, Action openFaq, Action openSell, Action openUser)
          {
            close();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openBuy, Action openContact, Action openFaq, Action openSell, Action openUser)
          {
            openBookshelf();
          }
        }

        public class OpenBuy: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openBuy, Action openContact, Action openFaq, Action openSell, Action openUser)
          {
            openBuy();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openBuy, Action openContact, Action openFaq, Action openSell, Action openUser)
          {
            openContact();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openBuy, Action openContact, Action openFaq, Action openSell, Action openUser)
          {
            openFaq();
          }
        }

        public class OpenSell: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openBuy, Action openContact, Action openFaq, Action openSell, Action openUser)
          {
            openSell();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openBuy, Action openContact, Action openFaq, Action openSell, Action openUser)
          {
            openUser();
          }
        }
      }
    }

    /// <summary>
    /// Has ten outcomes, the most of any state. Amazon, Facebook and X each open a login step whose
    /// single close leads to the user page, not back here.
    /// </summary>
    public class LogInPageState: State<LogInPageState.Result>
    {
      public void CompleteWithAmazon()
      {
        this.completion.TrySetResult(new Result.Amazon());
      }

      public void CompleteWithFacebook()
      {
        this.completion.TrySetResult(new Result.Facebook());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenHome()
      {
        this.completion.TrySetResult(new Result.OpenHome());
      }

      public void CompleteWithOpenSignUp()
      {
        this.completion.TrySetResult(new Result.OpenSignUp());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public void CompleteWithResetPassword()
      {
        this.completion.TrySetResult(new Result.ResetPassword());
      }

      public void CompleteWithX()
      {
        this.completion.TrySetResult(new Result.X());
      }

      public abstract class Result
      {
        public abstract void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x);

        public class Amazon: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            amazon();
          }
        }

        public class Facebook: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            facebook();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            openContact();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            openFaq();
          }
        }

        public class OpenHome: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            openHome();
          }
        }

        public class OpenSignUp: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            openSignUp();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            openUser();
          }
        }

        public class ResetPassword: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            resetPassword();
          }
        }

        public class X: Result
        {
          public override void Match(Action amazon, Action facebook, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openSignUp, Action openUser, Action resetPassword, Action x)
          {
            x();
          }
        }
      }
    }

    /// <summary>
    /// Has no close outcome, so leaving this page always opens one of the five listed pages.
    /// </summary>
    public class MyAccountPageState: State<MyAccountPageState.Result>
    {
      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenHome()
      {
        this.completion.TrySetResult(new Result.OpenHome());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public abstract class Result
      {
        public abstract void Match(Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser);

        public class OpenBookshelf: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openContact();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openFaq();
          }
        }

        public class OpenHome: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openHome();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openUser();
          }
        }
      }
    }

    /// <summary>
    /// Its LogIn outcome returns to a new login step, and none of its five outcomes leads home.
    /// </summary>
    public class ResetPasswordPageState: State<ResetPasswordPageState.Result>
    {
      public void CompleteWithLogIn()
      {
        this.completion.TrySetResult(new Result.LogIn());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public abstract class Result
      {
        public abstract void Match(Action logIn, Action openBookshelf, Action openContact, Action openFaq, Action openUser);

        public class LogIn: Result
        {
          public override void Match(Action logIn, Action openBookshelf, Action openContact, Action openFaq, Action openUser)
          {
            logIn();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action logIn, Action openBookshelf, Action openContact, Action openFaq, Action openUser)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action logIn, Action openBookshelf, Action openContact, Action openFaq, Action openUser)
          {
            openContact();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action logIn, Action openBookshelf, Action openContact, Action openFaq, Action openUser)
          {
            openFaq();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action logIn, Action openBookshelf, Action openContact, Action openFaq, Action openUser)
          {
            openUser();
          }
        }
      }
    }

    /// <summary>
    /// One state type used by two runners. SellResultsPageStateRunner and
    /// SellResultsPageFromBookshelfStateRunner differ in close (home versus bookshelf) and
    /// openVendor (VendorPage2 versus VendorPageFromBookshelf).
    /// </summary>
    public class SellResultsPageState: State<SellResultsPageState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenEmail()
      {
        this.completion.TrySetResult(new Result.OpenEmail());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenHome()
      {
        this.completion.TrySetResult(new Result.OpenHome());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public void CompleteWithOpenVendor()
      {
        this.completion.TrySetResult(new Result.OpenVendor());
      }

      public abstract class Result
      {
        public abstract void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor);

        public class Close: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            close();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openContact();
          }
        }

        public class OpenEmail: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openEmail();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openFaq();
          }
        }

        public class OpenHome: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openHome();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openUser();
          }
        }

        public class OpenVendor: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openEmail, Action openFaq, Action openHome, Action openUser, Action openVendor)
          {
            openVendor();
          }
        }
      }
    }

    /// <summary>
    /// Has no close outcome; OpenLogIn leads back to the login page, which can return here through
    /// openSignUp.
    /// </summary>
    public class SignUpPageState: State<SignUpPageState.Result>
    {
      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenLogIn()
      {
        this.completion.TrySetResult(new Result.OpenLogIn());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public abstract class Result
      {
        public abstract void Match(Action openBookshelf, Action openContact, Action openFaq, Action openLogIn, Action openUser);

        public class OpenBookshelf: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openLogIn, Action openUser)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openLogIn, Action openUser)
          {
            openContact();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openLogIn, Action openUser)
          {
            openFaq();
          }
        }

        public class OpenLogIn: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openLogIn, Action openUser)
          {
            openLogIn();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action openBookshelf, Action openContact, Action openFaq, Action openLogIn, Action openUser)
          {
            openUser();
          }
        }
      }
    }

    /// <summary>
    /// Declares no CompleteWith method, and its Result has no concrete subclass, so GetResult on it
    /// finishes only through cancellation. Match takes no actions because there is no next step.
    /// </summary>
    public class STOPState: State<STOPState.Result>
    {
      public abstract class Result
      {
        public abstract void Match();
      }
    }

    /// <summary>
    /// Has a single OK outcome, which leads to the home page.
    /// </summary>
    public class TutolialPageState: State<TutolialPageState.Result>
    {
      public void CompleteWithOK()
      {
        this.completion.TrySetResult(new Result.OK());
      }

      public abstract class Result
      {
        public abstract void Match(Action ok);

        public class OK: Result
        {
          public override void Match(Action ok)
          {
            ok();
          }
        }
      }
    }

    /// <summary>
    /// Has only two outcomes and no close. UserPageStateRunner sends them to the login page or to
    /// MyAccountPage. Most other pages' openUser outcomes land here, making it the branch point
    /// between those two.
    /// </summary>
    public class UserPageState: State<UserPageState.Result>
    {
      public void CompleteWithOpenLogin()
      {
        this.completion.TrySetResult(new Result.OpenLogin());
      }

      public void CompleteWithOpenMyAccount()
      {
        this.completion.TrySetResult(new Result.OpenMyAccount());
      }

      public abstract class Result
      {
        public abstract void Match(Action openLogin, Action openMyAccount);

        public class OpenLogin: Result
        {
          public override void Match(Action openLogin, Action openMyAccount)
          {
            openLogin();
          }
        }

        public class OpenMyAccount: Result
        {
          public override void Match(Action openLogin, Action openMyAccount)
          {
            openMyAccount();
          }
        }
      }
    }

    /// <summary>
    /// Shared by three vendor hooks, and has five CompleteWith methods. Only the close target
    /// differs between the three vendor runners.
    /// </summary>
    public class VendorPageState: State<VendorPageState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public void CompleteWithOpenBookshelf()
      {
        this.completion.TrySetResult(new Result.OpenBookshelf());
      }

      public void CompleteWithOpenContact()
      {
        this.completion.TrySetResult(new Result.OpenContact());
      }

      public void CompleteWithOpenFaq()
      {
        this.completion.TrySetResult(new Result.OpenFaq());
      }

      public void CompleteWithOpenUser()
      {
        this.completion.TrySetResult(new Result.OpenUser());
      }

      public abstract class Result
      {
        public abstract void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser);

        public class Close: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            close();
          }
        }

        public class OpenBookshelf: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openBookshelf();
          }
        }

        public class OpenContact: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openContact();
          }
        }

        public class OpenFaq: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openFaq();
          }
        }

        public class OpenUser: Result
        {
          public override void Match(Action close, Action openBookshelf, Action openContact, Action openFaq, Action openHome, Action openUser)
          {
            openUser();
          }
        }
      }
    }

    /// <summary>
    /// Has one outcome; XLoginStateRunner sends close to the user page.
    /// </summary>
    public class XLoginState: State<XLoginState.Result>
    {
      public void CompleteWithClose()
      {
        this.completion.TrySetResult(new Result.Close());
      }

      public abstract class Result
      {
        public abstract void Match(Action close);

        public class Close: Result
        {
          public override void Match(Action close)
          {
            close();
          }
        }
      }
    }

    /// <summary>
    /// Every runner takes the same two steps. It calls the hook with the state it was bound to,
    /// then awaits that state's outcome and lets Match call Continue with the next runner and a new
    /// state. Because each visit gets a new state, an outcome set later on an old state object
    /// cannot affect the current visit.
    /// </summary>
    private async Task AmazonLoginStateRunner(CancellationToken token, AmazonLoginState state)
    {
      this.AmazonLogin(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// openSell picks the FromBookshelf runner so that its close and vendor steps come back to the
    /// bookshelf; close and openHome both go home.
    /// </summary>
    private async Task BookshelfPageStateRunner(CancellationToken token, BookshelfPageState state)
    {
      this.BookshelfPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openSell: ()=>this.Continue<SellResultsPageState>(this.SellResultsPageFromBookshelfStateRunner, new SellResultsPageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// Both close and send return to BuyResultsPageStateRunner with a new BuyResultsPageState, so
    /// the buy results hook receives a new state object rather than the one it completed earlier.
    /// </summary>
    private async Task BuyEmailPageStateRunner(CancellationToken token, EmailPageState state)
    {
      this.BuyEmailPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<BuyResultsPageState>(this.BuyResultsPageStateRunner, new BuyResultsPageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()),
        send: ()=>this.Continue<BuyResultsPageState>(this.BuyResultsPageStateRunner, new BuyResultsPageState()));
    }
    /// <summary>
    /// openVendor uses VendorPageStateRunner, whose close comes back here, and openEmail uses
    /// BuyEmailPageStateRunner, whose close and send also come back here. Trace: BuyResults, then
    /// openVendor, then VendorPage, then close, then BuyResults again.
    /// </summary>
    private async Task BuyResultsPageStateRunner(CancellationToken token, BuyResultsPageState state)
    {
      this.BuyResultsPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openEmail: ()=>this.Continue<EmailPageState>(this.BuyEmailPageStateRunner, new EmailPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()),
        openVendor: ()=>this.Continue<VendorPageState>(this.VendorPageStateRunner, new VendorPageState()));
    }
    /// <summary>
    /// openEmail picks the plain EmailPageStateRunner, which pairs the shared email state with the
    /// contact return path.
    /// </summary>
    private async Task ContactPageStateRunner(CancellationToken token, ContactPageState state)
    {
      this.ContactPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openEmail: ()=>this.Continue<EmailPageState>(this.EmailPageStateRunner, new EmailPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// close, openContact and send all lead to a new contact step, so this email page always has a
    /// way back to where it was opened.
    /// </summary>
    private async Task EmailPageStateRunner(CancellationToken token, EmailPageState state)
    {
      this.EmailPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()),
        send: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()));
    }
    /// <summary>
    /// Follows the same single transition as the Amazon and X login runners: close leads to the
    /// user page.
    /// </summary>
    private async Task FacebookLoginStateRunner(CancellationToken token, FacebookLoginState state)
    {
      this.FacebookLogin(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// Has no openFaq case, so the FAQ page is never re-entered directly from itself.
    /// </summary>
    private async Task FaqPageStateRunner(CancellationToken token, FaqPageState state)
    {
      this.FaqPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// close moves into STOPStateRunner, which stays there. From that point only cancellation ends
    /// the step, and the loop then exits instead of coming back here.
    /// </summary>
    private async Task HomePageStateRunner(CancellationToken token, HomePageState state)
    {
      this.HomePage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<STOPState>(this.STOPStateRunner, new STOPState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openBuy: ()=>this.Continue<BuyResultsPageState>(this.BuyResultsPageStateRunner, new BuyResultsPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openSell: ()=>this.Continue<SellResultsPageState>(this.SellResultsPageStateRunner, new SellResultsPageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// The busiest step, with ten named actions, one per LogInPageState outcome. resetPassword and
    /// openSignUp each lead to pages that can return here through logIn and openLogIn.
    /// </summary>
    private async Task LogInPageStateRunner(CancellationToken token, LogInPageState state)
    {
      this.LogInPage(state);
      (await state.GetResult(token)).Match(
        amazon: ()=>this.Continue<AmazonLoginState>(this.AmazonLoginStateRunner, new AmazonLoginState()),
        facebook: ()=>this.Continue<FacebookLoginState>(this.FacebookLoginStateRunner, new FacebookLoginState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openSignUp: ()=>this.Continue<SignUpPageState>(this.SignUpPageStateRunner, new SignUpPageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()),
        resetPassword: ()=>this.Continue<ResetPasswordPageState>(this.ResetPasswordPageStateRunner, new ResetPasswordPageState()),
        x: ()=>this.Continue<XLoginState>(this.XLoginStateRunner, new XLoginState()));
    }
    /// <summary>
    /// openUser returns to the user page, which can come straight back here through openMyAccount.
    /// </summary>
    private async Task MyAccountPageStateRunner(CancellationToken token, MyAccountPageState state)
    {
      this.MyAccountPage(state);
      (await state.GetResult(token)).Match(
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// logIn returns to a new login step; none of these actions leads straight home.
    /// </summary>
    private async Task ResetPasswordPageStateRunner(CancellationToken token, ResetPasswordPageState state)
    {
      this.ResetPasswordPage(state);
      (await state.GetResult(token)).Match(
        logIn: ()=>this.Continue<LogInPageState>(this.LogInPageStateRunner, new LogInPageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// close and send both go to SellResultsPageStateRunner with a new SellResultsPageState.
    /// </summary>
    private async Task SellEmailPageStateRunner(CancellationToken token, EmailPageState state)
    {
      this.SellEmailPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<SellResultsPageState>(this.SellResultsPageStateRunner, new SellResultsPageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()),
        send: ()=>this.Continue<SellResultsPageState>(this.SellResultsPageStateRunner, new SellResultsPageState()));
    }
    /// <summary>
    /// openVendor uses VendorPage2StateRunner, whose close comes back to this runner; openEmail
    /// uses SellEmailPageStateRunner.
    /// </summary>
    private async Task SellResultsPageStateRunner(CancellationToken token, SellResultsPageState state)
    {
      this.SellResultsPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openEmail: ()=>this.Continue<EmailPageState>(this.SellEmailPageStateRunner, new EmailPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()),
        openVendor: ()=>this.Continue<VendorPageState>(this.VendorPage2StateRunner, new VendorPageState()));
    }
    /// <summary>
    /// Differs from SellResultsPageStateRunner in two places. close goes to the bookshelf, and
    /// openVendor uses VendorPageFromBookshelfStateRunner so that the vendor step's close returns
    /// here.
    /// </summary>
    private async Task SellResultsPageFromBookshelfStateRunner(CancellationToken token, SellResultsPageState state)
    {
      this.SellResultsPageFromBookshelf(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openEmail: ()=>this.Continue<EmailPageState>(this.SellEmailPageStateRunner, new EmailPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()),
        openVendor: ()=>this.Continue<VendorPageState>(this.VendorPageFromBookshelfStateRunner, new VendorPageState()));
    }
    /// <summary>
    /// openLogIn leads to the login page; the other four actions open the shared pages that every
    /// runner offers.
    /// </summary>
    private async Task SignUpPageStateRunner(CancellationToken token, SignUpPageState state)
    {
      this.SignUpPage(state);
      (await state.GetResult(token)).Match(
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openLogIn: ()=>this.Continue<LogInPageState>(this.LogInPageStateRunner, new LogInPageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// Match() takes no actions and calls no Continue. Cancellation throws out of the await before
    /// Match is reached, so Match never runs on a cancelled step.
    /// </summary>
    private async Task STOPStateRunner(CancellationToken token, STOPState state)
    {
      this.STOP(state);
      (await state.GetResult(token)).Match();
    }
    /// <summary>
    /// The entry step of every run; its only action moves to the home page.
    /// </summary>
    private async Task TutolialPageStateRunner(CancellationToken token, TutolialPageState state)
    {
      this.TutolialPage(state);
      (await state.GetResult(token)).Match(
        ok: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()));
    }
    /// <summary>
    /// Both actions open a new step with a new state, so returning here later always hands UserPage
    /// a new state object.
    /// </summary>
    private async Task UserPageStateRunner(CancellationToken token, UserPageState state)
    {
      this.UserPage(state);
      (await state.GetResult(token)).Match(
        openLogin: ()=>this.Continue<LogInPageState>(this.LogInPageStateRunner, new LogInPageState()),
        openMyAccount: ()=>this.Continue<MyAccountPageState>(this.MyAccountPageStateRunner, new MyAccountPageState()));
    }
    /// <summary>
    /// close returns to the buy results. The two vendor runners below differ from this one only in
    /// their close target.
    /// </summary>
    private async Task VendorPageStateRunner(CancellationToken token, VendorPageState state)
    {
      this.VendorPage(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<BuyResultsPageState>(this.BuyResultsPageStateRunner, new BuyResultsPageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// close returns to SellResultsPageStateRunner, closing the loop that
    /// SellResultsPageStateRunner's openVendor began.
    /// </summary>
    private async Task VendorPage2StateRunner(CancellationToken token, VendorPageState state)
    {
      this.VendorPage2(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<SellResultsPageState>(this.SellResultsPageStateRunner, new SellResultsPageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// close returns to SellResultsPageFromBookshelfStateRunner, so the vendor step opened from the
    /// bookshelf chain stays in that chain.
    /// </summary>
    private async Task VendorPageFromBookshelfStateRunner(CancellationToken token, VendorPageState state)
    {
      this.VendorPageFromBookshelf(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<SellResultsPageState>(this.SellResultsPageFromBookshelfStateRunner, new SellResultsPageState()),
        openBookshelf: ()=>this.Continue<BookshelfPageState>(this.BookshelfPageStateRunner, new BookshelfPageState()),
        openContact: ()=>this.Continue<ContactPageState>(this.ContactPageStateRunner, new ContactPageState()),
        openFaq: ()=>this.Continue<FaqPageState>(this.FaqPageStateRunner, new FaqPageState()),
        openHome: ()=>this.Continue<HomePageState>(this.HomePageStateRunner, new HomePageState()),
        openUser: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
    /// <summary>
    /// Has the same shape as the Amazon and Facebook login runners: close leads to the user page.
    /// </summary>
    private async Task XLoginStateRunner(CancellationToken token, XLoginState state)
    {
      this.XLogin(state);
      (await state.GetResult(token)).Match(
        close: ()=>this.Continue<UserPageState>(this.UserPageStateRunner, new UserPageState()));
    }
  }
}
