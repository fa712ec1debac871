/*
 * Maps a footer code to one of four optional callbacks, invokes it, and reports whether it did. A
 * null callback means the caller doesn't handle that code, so the method returns false without
 * calling anything. It does the same for any code outside the four, which lets the caller carry on
 * with its own loop.
 */
using System;

namespace BraleNia;

public static class FooterActionUtils {
    public static bool TryMatch(
        this FooterAction.Codes code,
        Action? completeWithBookshelf,
        Action? completeWithFaq,
        Action? completeWithContact,
        Action? openLogin
    ) {
        switch (code) {
            case FooterAction.Codes.OpenBookshelf:
                if (completeWithBookshelf == null) {
                    return false;
                }

                completeWithBookshelf();
                return true;
            case FooterAction.Codes.OpenFaq:
                if (completeWithFaq == null) {
                    return false;
                }

                completeWithFaq();
                return true;
            case FooterAction.Codes.OpenContact:
                if (completeWithContact == null) {
                    return false;
                }

                completeWithContact();
                return true;
            case FooterAction.Codes.OpenLogin:
                if (openLogin == null) {
                    return false;
                }

                openLogin();
                return true;
            default:
                return false;
        }
    }
}
