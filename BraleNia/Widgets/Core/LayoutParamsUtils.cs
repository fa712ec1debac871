/*
 * Extension methods that give LayoutConstraints typed accessors over fixed keys: left, right, top,
 * bottom, width, height, order and the proportional keys. The With methods write through
 * SetFloatValue and return the same instance, so calls chain. The TryGet methods report whether a
 * key has a value, and the Get methods substitute a fallback.
 */
#pragma warning disable CA1822

namespace Widgets.Core;

public static class LayoutParamsUtils
{
    /// <summary>
    /// Tolerates a null receiver by reporting not found with a result of 0; TryGetWidthProportional
    /// is declared on a nullable receiver and relies on this.
    /// </summary>
    static bool TryGetValueInternal(this LayoutConstraints? self, string key, out float result)
    {
        if (self != null)
        {
            return self.TryGetFloatValue(key, out result);
        }

        result = 0;
        return false;
    }
    
    /// <summary>
    /// Returns the fallback when the key is missing, so GetRight and GetBottom read 0 for unset
    /// edges.
    /// </summary>
    static float GetValueInternal(this LayoutConstraints self, string key, float fallback)
    {
        if (!TryGetValueInternal(self, key, out var result)) return fallback;

        return result;
    }

    public static bool TryGetLeft(this LayoutConstraints self, out float result) =>
        self.TryGetValueInternal("left", out result);

    public static bool TryGetRight(this LayoutConstraints self, out float result) =>
        self.TryGetValueInternal("right", out result);

    public static bool TryGetTop(this LayoutConstraints self, out float result) =>
        self.TryGetValueInternal("top", out result);

    public static bool TryGetBottom(this LayoutConstraints self, out float result) =>
        self.TryGetValueInternal("bottom", out result);

    public static float GetRight(this LayoutConstraints self) => self.GetValueInternal("right", 0);
    public static float GetBottom(this LayoutConstraints self) => self.GetValueInternal("bottom", 0);

    public static LayoutConstraints WithLeft(this LayoutConstraints self, float value) =>
        self.SetFloatValue("left", value);

    public static LayoutConstraints WithRight(this LayoutConstraints self, float value) =>
        self.SetFloatValue("right", value);

    public static LayoutConstraints WithTop(this LayoutConstraints self, float value) =>
        self.SetFloatValue("top", value);

    public static LayoutConstraints WithBottom(this LayoutConstraints self, float value) =>
        self.SetFloatValue("bottom", value);

    /// <summary>
    /// Each edge is a separate write, so one call can notify subscribers up to four times, in the
    /// order left, top, right, bottom.
    /// </summary>
    public static LayoutConstraints WithMargin(this LayoutConstraints self, float left, float top, float right,
        float bottom)
    {
        self.WithLeft(left);
        self.WithTop(top);
        self.WithRight(right);
        self.WithBottom(bottom);
        return self;
    }

    public static LayoutConstraints WithWidth(this LayoutConstraints self, float value) =>
        self.SetFloatValue("width", value);

    public static LayoutConstraints WithHeight(this LayoutConstraints self, float value) =>
        self.SetFloatValue("height", value);

    /// <summary>
    /// Chaining works because WithWidth returns the same instance it changed.
    /// </summary>
    public static LayoutConstraints WithSize(this LayoutConstraints self, float width, float height) =>
        self.WithWidth(width)
            .WithHeight(height);

    public static bool TryGetHeight(this LayoutConstraints self, out float result) => self.TryGetValueInternal("height", out result);

    public static bool TryGetWidthProportional(this LayoutConstraints? self, out float result) => self.TryGetValueInternal("width_proportional", out result);
    public static bool TryGetHeightProportional(this LayoutConstraints self, out float result) => self.TryGetValueInternal("height_proportional", out result);

    /// <summary>
    /// The int is stored as a float, which holds every integer exactly up to a magnitude of
    /// 16,777,216.
    /// </summary>
    public static LayoutConstraints WithOrder(this LayoutConstraints self, int value) =>
        self.SetFloatValue("order", value);

    /// <summary>
    /// When no order is set, the result is still assigned: value is 0, so result is 0 and the
    /// method returns false. A stored 3 reads back as 3.
    /// </summary>
    public static bool TryGetOrder(this LayoutConstraints self, out int result)
    {
        var found = self.TryGetValueInternal("order", out var value);
        result = (int)value;
        return found;
    }
}
