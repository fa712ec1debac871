#pragma warning disable CS1591

using System;
using System.Collections.Generic;

namespace Widgets.Core;

/// <summary>
/// Base of every widget: position and size in widget units (observable), visibility, layout
/// constraints read by the parent's layout, and the theme with the style id it applies.
/// </summary>
public abstract class AWidget
{
	public readonly BindableValue<Vector2> PositionValue = new (new Vector2 ());
	public readonly BindableValue<Vector2> SizeValue = new (new Vector2 ());
	public readonly BindableValue<bool> VisibleValue = new (true);
	public readonly BindableValue<Thickness> MarginValue = new (new Thickness ());

	public LayoutConstraints Constraints { get; } = new ();

	/// <summary>
	/// The widgets inside this one, for theme propagation and tree walks; none by default.
	/// </summary>
	public virtual IEnumerable<AWidget> InnerWidgets => Array.Empty<AWidget> ();

	/// <summary>
	/// Whether a theme set on this widget is passed on to its inner widgets.
	/// </summary>
	protected virtual bool PropogateTheme => false;

	public Vector2 Position
	{
		get => PositionValue.Value;
		set => PositionValue.Value = value;
	}

	public Vector2 Size
	{
		get => SizeValue.Value;
		set => SizeValue.Value = value;
	}

	public float X
	{
		get => Position.X;
		set => Position = (value, Position.Y);
	}

	public float Y
	{
		get => Position.Y;
		set => Position = (Position.X, value);
	}

	public float Width
	{
		get => Size.X;
		set => Size = (value, Size.Y);
	}

	public float Height
	{
		get => Size.Y;
		set => Size = (Size.X, value);
	}

	public bool Visible
	{
		get => VisibleValue.Value;
		set => VisibleValue.Value = value;
	}

	public Thickness Margin
	{
		get => MarginValue.Value;
		set => MarginValue.Value = value;
	}

	public Alignment HorizontalAlignment { get; set; } = Alignment.Stretch;

	public Alignment VerticalAlignment { get; set; } = Alignment.Stretch;

	ITheme? _theme;
	string? _styleId;

	/// <summary>
	/// Setting a theme applies its style for this widget's type and StyleId, then passes the theme
	/// on to the inner widgets when PropogateTheme is true.
	/// </summary>
	public ITheme? Theme
	{
		get => _theme;
		set
		{
			_theme = value;
			ApplyTheme ();
		}
	}

	public string? StyleId
	{
		get => _styleId;
		set
		{
			if (_styleId == value)
				return;
			_styleId = value;
			_theme?.Apply (this, _styleId);
		}
	}

	void ApplyTheme ()
	{
		if (_theme is null)
			return;
		_theme.Apply (this, _styleId);
		PropogateThemeToInnerWidgets ();
	}

	protected void PropogateThemeToInnerWidgets ()
	{
		if (!PropogateTheme || _theme is null)
			return;
		foreach (var widget in InnerWidgets)
		{
			if (widget != null)
				widget.Theme = _theme;
		}
	}
}
