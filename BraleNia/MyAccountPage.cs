/*
 * Builds the account screen: a header, a footer, a row with an avatar and the user's email, a
 * BraleNia Pro row, Log Out and Delete account buttons, and two popups layered with the content. A
 * controller fills the page through the write-only Email, ProAccount and BookshelfIsEmpty setters.
 * Button presses do not act directly. Each one either shows a popup or dispatches an
 * IOnLogOutRequested or IOnDeleteUserRequested call through Interaction to the registered handler.
 * Logout reads BookshelfIsEmpty when pressed to choose between logging out at once and asking
 * whether to keep the bookshelf locally.
 */
using Widgets.Core;
using Widgets.Ext;
namespace BraleNia;
public class MyAccountPage : DefaultPage
{
    private readonly ImageRepository _imageRepository;
    private readonly FontRepository _fontRepository;
    private readonly TextWidget _email;
    private readonly AWidget _braleNiaPro;
    private readonly DestructivePopupWidget _popupClear;
    private readonly UniversalPopupWidget _logoutPopup;
    /// <summary>
    /// Action run by the BraleNia Pro row. It is read at press time, so it can be replaced after
    /// construction.
    /// </summary>
    private System.Action _proAccountAction;
    public string Email
    {
        set => _email.Text = value;
    }
    /// <summary>
    /// Stores the action and shows the BraleNia Pro row only for a non-null value. With null the
    /// row is hidden, and a press would do nothing because of the null-conditional invoke.
    /// </summary>
    public System.Action ProAccount
    {
        set
        {
            _proAccountAction = value;
            _braleNiaPro.Visible = value != null;
        }
    }
    /// <summary>
    /// Read by Logout on each Log Out press. It stays false until a caller sets it, so a press
    /// before then shows the save-bookshelf popup.
    /// </summary>
    public bool BookshelfIsEmpty { get; internal set; }
    public MyAccountPage(ImageRepository imageRepository, FontRepository fontRepository) : base(null)
    {
        _imageRepository = imageRepository;
        _fontRepository = fontRepository;
        Header = new HeaderWidget(imageRepository);
        Footer = new FooterWidget(imageRepository, FooterAction.Codes.OpenLogin, null, Interaction);
        ImageWidget image = new ImageWidget()
        {
            Image = imageRepository.GetImage("MyAccountAvatar.png")
        };
        image.Constraints.Width = 38f;
        // Shows a dash until the Email setter replaces the text.
        _email = new TextWidget()
        {
            Text = "-",
            TextColor = ImageRepository.ColorBlue2,
            Font = fontRepository.Shrink,
            FontSize = 18f,
            HorizontalTextAlignment = TextAlignment.Left
        };
        HorizontalGridWidget gridWidget = new HorizontalGridWidget()
        {
            Widgets = (image, _email),
            Spacing = 8f
        };
        gridWidget.Constraints.Height = 38f;
        CheckboxWidget collegeStudentCheckbox = new CheckboxWidget();
        collegeStudentCheckbox.Text = "Current College Student";
        collegeStudentCheckbox.TextColor = ImageRepository.ColorBlue2;
        collegeStudentCheckbox.Constraints.Left = 0f;
        collegeStudentCheckbox.Constraints.Height = 24f;
        CheckboxWidget newsletterCheckbox = new CheckboxWidget();
        newsletterCheckbox.Text = "Receive Newsletter";
        newsletterCheckbox.TextColor = ImageRepository.ColorBlue2;
        newsletterCheckbox.Constraints.Left = 0f;
        newsletterCheckbox.Constraints.Height = 24f;
        CreateButton("Change Password", () => { });
        BorderWidget borderWidget = new BorderWidget()
        {
            FillColor = ImageRepository.ColorBlue2
        };
        borderWidget.Constraints.Height = 1f;
        CreateButton("Buyback Vendors", () => { });
        // Kept in a field so the ProAccount setter can toggle its visibility. The lambda reads
        // _proAccountAction only when the row is pressed.
        _braleNiaPro = CreateButton("BraleNia Pro", () => _proAccountAction?.Invoke());
        TextWidget textWidget = new TextWidget();
        ButtonWidget logoutButton = new ButtonWidget()
        {
            StyleId = "Secondary1",
            Text = "Log Out"
        };
        logoutButton.Constraints.Height = 42f;
        // Logout decides at press time whether a popup is needed.
        logoutButton.Command.Add(Logout);
        ButtonWidget deleteButton = new ButtonWidget()
        {
            Text = "Delete account",
            TextColor = ImageRepository.ColorRed1,
            Font = fontRepository.Normal
        };
        deleteButton.Constraints.Height = 24f;
        // The lambda reads _popupClear only when pressed, so it sees the popup assigned in the
        // next statement.
        deleteButton.Command.Add(() => _popupClear.ShowPopup());
        // Only this popup's destructive action dispatches DeleteUser, so deleting always goes
        // through a confirmation step.
        _popupClear = new DestructivePopupWidget(fontRepository)
        {
            Message = "Do you really want to delete account?",
            DestructiveAction = () => Interaction.Dispatch<IOnDeleteUserRequested>(h => h.DeleteUser())
        };
        // Both main buttons dispatch to IOnLogOutRequested. One asks the handler to save the
        // bookshelf before logging out, the other to log out directly. The secondary button is
        // given no action here.
        _logoutPopup = new UniversalPopupBuilder(fontRepository).WithTitle("Bookshelf").WithMessage("Do you want to save your Bookshelf locally for logged-out use?").WithButton("Save Bookshelf Locally", () => Interaction.Dispatch<IOnLogOutRequested>(h => h.SaveBookshelfAndLogOut())).WithButton("Clear Local Bookshelf", () => Interaction.Dispatch<IOnLogOutRequested>(h => h.LogOut())).WithSecondaryButton("Cancel Log Out").Build();

        // Rows are laid out top to bottom with 16-unit padding and spacing. The array size must
        // match the six entries.
        VerticalGridWidget verticalGridWidget = new VerticalGridWidget()
        {
            Padding = (Thickness)16f,
            Spacing = 16f,
            Widgets = new AWidget[6]
            {
                gridWidget,
                borderWidget,
                _braleNiaPro,
                textWidget,
                logoutButton,
                deleteButton
            }
        };
        BorderWidget background = new BorderWidget()
        {
            FillColor = ImageRepository.ColorBG
        };
        // The background, content grid and both popups share one overflow layer, so the popups
        // occupy the same area as the page content when made visible.
        Content = new OverflowWidget()
        {
            Widgets = (
                background,
                verticalGridWidget,
                _popupClear,
                _logoutPopup)
        };
        CompleteInitialization();
    }
    /// <summary>
    /// With an empty bookshelf there is nothing to save, so this logs out at once. Otherwise it
    /// shows the popup where the user picks saving or clearing.
    /// </summary>
    private void Logout()
    {
        if (BookshelfIsEmpty)
        {
            Interaction.Dispatch<IOnLogOutRequested>(h => h.LogOut());
        }
        else
        {
            _logoutPopup.Visible = true;
        }
    }
    /// <summary>
    /// Builds one navigation row: a button, left-aligned 18-size text and a 24x24 arrow pinned
    /// right, all stacked in a 32-unit-high overflow widget. The action is attached to the button,
    /// and the row is returned for the caller to keep or place.
    /// </summary>
    private AWidget CreateButton(string text, System.Action action)
    {
        ButtonWidget button = new ButtonWidget();
        button.Command.Add(action);
        TextWidget textWidget = new TextWidget()
        {
            Text = text,
            TextColor = ImageRepository.ColorBlue2,
            Font = _fontRepository.Shrink,
            FontSize = 18f,
            HorizontalTextAlignment = TextAlignment.Left
        };
        ImageWidget arrow = new ImageWidget()
        {
            Image = _imageRepository.GetImage("MyAccountArrowRight.png")
        };
        arrow.Constraints.Size = (24f, 24f);
        arrow.Constraints.Right = 0f;
        OverflowWidget overflowWidget = new OverflowWidget()
        {
            Widgets = (button, textWidget, arrow)
        };
        overflowWidget.Constraints.Height = 32f;
        return overflowWidget;
    }
}
