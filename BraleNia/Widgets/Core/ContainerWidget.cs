/*
 * Holds child widgets in a bindable collection whose validator maps null to an empty collection,
 * and subscribes PropogateThemeToInnerWidgets to every change of that collection. Gestures and two
 * context-menu callbacks sit alongside the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Widgets.Core;

public class ContainerWidget : AWidget
{
    public override string ToString() => base.ToString()+", count:"+Widgets.Count;

    public override IEnumerable<AWidget> InnerWidgets => WidgetsValue.Value;

    protected override bool PropogateTheme => true;
    
    public WidgetCollection Widgets
    {
        get => WidgetsValue.Value;
        set => WidgetsValue.Value = value;
    }

    public readonly BindableValue<WidgetCollection> WidgetsValue =
        new ValidatableBindableValue<WidgetCollection>(v => v ?? WidgetCollection.Empty);

    public ContainerWidget()
    {
        WidgetsValue.Changed += PropogateThemeToInnerWidgets;
    }

    public List<AGesture> Gestures { get; } = new();

    public readonly BindableCallback ShowContextMenu = new();
    public readonly BindableCallback ShowBottomContextMenu = new();

    /// <summary>
    /// Replaces the children with a new collection that ends with the child.
    /// </summary>
    public void AddChild(AWidget child)
    {
        // Goes through the Widgets setter, so the new collection passes WidgetsValue's validator;
        // the old collection object is not modified.
        Widgets = new WidgetCollection(Widgets.Append(child));
    }
}

[Obsolete]
public static class ContainerWidgetUtils
{
    /// <summary>
    /// Instance methods take precedence over extension methods, so a container.AddChild call binds
    /// to ContainerWidget.AddChild rather than to this one.
    /// </summary>
    public static void AddChild(this ContainerWidget container, AWidget child)
    {
        var children = container.Widgets.ToList();
        children.Add(child);
        container.Widgets = (WidgetCollection)children.ToImmutableList();
    }
}
