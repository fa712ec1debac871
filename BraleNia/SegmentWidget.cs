/*
 * Implements a segmented control: a rounded background holds a horizontal grid with one button per
 * item. The button at SegmentIndex gets the active colors and active icon, and every other button
 * gets the inactive ones. Items come from SegmentWidgetItemInfo, which converts implicitly from a
 * plain title or from a pair of lazy icons with a size. Changes to the index or to any of the four
 * active/inactive color values rerun the recoloring.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

using static RgbaColors;

internal class SegmentWidget : OverflowWidget
{
	protected override bool PropogateTheme => false;

	public readonly StyledBindableValue<RgbaColor>
		BackgroundColorValue = new(White),
		ActiveBackColorValue = new(Black),
		ActiveForeColorValue = new(White),
		InactiveBackColorValue = new(default),
		InactiveForeColorValue = new(Black);

	public RgbaColor ActiveBackColor => ActiveBackColorValue.Value;
	public RgbaColor ActiveForeColor => ActiveForeColorValue.Value;
	public RgbaColor InactiveBackColor => InactiveBackColorValue.Value;
	public RgbaColor InactiveForeColor => InactiveForeColorValue.Value;

	public readonly BindableValue<int>
		SegmentIndexValue = new(0);

	public int SegmentIndex
	{
		get => SegmentIndexValue.Value;
		set => SegmentIndexValue.Value = value;
	}

	private readonly HorizontalGridWidget _host;

	public SegmentWidget()
	{
		var bg = new BorderWidget
		{
			Radius = 8
		};

		Widgets =
		[
			bg,
			_host = new HorizontalGridWidget
			{
				Spacing = 2,
				Constraints =
				{
					Margin = 2,
				},
			}
		];

		BackgroundColorValue.Subscribe(v => bg.FillColor = v);
		SegmentIndexValue.Subscribe(UpdateColors);
		ActiveBackColorValue.Subscribe(UpdateColors);
		ActiveForeColorValue.Subscribe(UpdateColors);
		InactiveBackColorValue.Subscribe(UpdateColors);
		InactiveForeColorValue.Subscribe(UpdateColors);
	}

	private SegmentWidgetItemInfo[] _segmentItems;

	public SegmentWidgetItemInfo[] SegmentItems
	{
		set => SetItems(value);
	}

	private void SetItems(SegmentWidgetItemInfo[] items)
	{
		_segmentItems = items;
		var widgets = new List<AWidget>();
		for (var index = 0; index < items.Length; index++)
		{
			// A per-iteration copy of the index. Without it, every click lambda would capture the
			// shared loop variable and see items.Length after the loop.
			var itemIndex = index;
			var item = new ButtonWidget
			{
				BorderRadius = 7,
				ClickAction = () =>
				{
					SegmentIndex = itemIndex;
					UpdateColors();
				}
			};
			
			// An item with an active icon shows only that icon. An item without one shows its
			// title as text.
			var icon = items[index].ActiveIcon;
			if (icon != null)
			{
				item.Icon = icon;
			}
			else
			{
				item.Text = items[index].Title;
			}
			
			widgets.Add(item);
		}
		_host.Widgets = widgets;
		UpdateColors();
	}

	private void UpdateColors()
	{
		for (var i = 0; i < _host.Widgets.Count; i++)
		{
			if (_host.Widgets[i] is ButtonWidget btn)
			{
				var isActive = i == SegmentIndex;
				btn.TextColor = isActive ? ActiveForeColor : InactiveForeColor;
				btn.BorderFillColor = isActive ? ActiveBackColor : InactiveBackColor;

				// Items are looked up by button position, so _segmentItems and the button list
				// must stay the same length; SetItems assigns both together.
				var info = _segmentItems[i];
				// Title-only items have both icons null, so null is assigned here.
				btn.Icon = isActive ? info.ActiveIcon : info.InactiveIcon;
				if (info.IconSize.HasValue)
				{
					btn.IconSize = info.IconSize.Value;
				}
			}
		}
	}
}

internal class SegmentWidgetItemInfo
{
	public readonly string Title;
	public readonly IImage ActiveIcon;
	public readonly IImage InactiveIcon;
	public readonly Vector2? IconSize;

	public SegmentWidgetItemInfo(string title, IImage activeIcon, IImage inactiveIcon, Vector2? iconSize)
	{
		Title = title;
		ActiveIcon = activeIcon;
		InactiveIcon = inactiveIcon;
		IconSize = iconSize;
	}

	/// <summary>
	/// A string becomes a title-only item with no icons and no icon size.
	/// </summary>
	public static implicit operator SegmentWidgetItemInfo(string s)
	{
		return new(s, null, null, default);
	}

	public static implicit operator SegmentWidgetItemInfo(
		(Lazy<IImage> ActiveIcon, Lazy<IImage> InactiveIcon, Vector2 IconSize) s)
	{
		// Both lazy images are forced as soon as the conversion runs, and Title is left null.
		return new(null, s.ActiveIcon.Value, s.InactiveIcon.Value, s.IconSize);
	}
}
