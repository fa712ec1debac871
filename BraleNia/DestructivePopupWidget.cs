/*
 * Asks for confirmation before a destructive action. ShowPopup puts a random digit into the prompt
 * text, and DestructiveAction runs only when Yes is clicked while the typed input, put through the
 * same template, reproduces that prompt.
 */
using Utils;
using Widgets.Core;
using System;

namespace BraleNia;

class DestructivePopupWidget : PopupInput2Widget
{
    public Action? DestructiveAction;
    public string Message2Format = "To continue, type “{0}” below and click ‘Yes’";

    private static readonly Random _random = new();

    public DestructivePopupWidget(FontRepository fontRepository) : base(fontRepository)
    {
        Visible = false;

        InputType = TextInputWidget.InputTypes.Email;
        InputChanged = OnInputChanged;
        Title = "Oh no! :(";
        Message = "Do you really want to delete everything?";
        Button1Text = "Yes";
        Button1Action = OnYesClicked;
        Button2Text = "NO";
        Button2Action = OnNoClicked;
        Button2Red = true;
    }

    public void ShowPopup()
    {
        // Next(10) yields 0 to 9, and the input is cleared so each showing starts empty.
        Message2 = Message2Format.F(_random.Next(10));
        Input = "";
        Visible = true;
    }

    private void OnNoClicked()
    {
        InputFocused = false;
        Visible = false;
    }

    private void OnInputChanged()
    {
        // Yes is enabled only when the resulting string equals Message2 exactly; a partial match
        // is not enough.
        var expect = Message2Format.F(Input);
        Button1Enabled = Message2 == expect;
    }

    private void OnYesClicked()
    {
        if (!Button1Enabled)
            return;

        InputFocused = false;
        Visible = false;
        // The comparison is repeated here, so the action depends on the current input and not only
        // on the enabled flag.
        var expect = Message2Format.F(Input);
        if (Message2 == expect)
            DestructiveAction?.Invoke();
    }
}
