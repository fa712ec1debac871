/*
 * Builds a hidden modal dialog with a title, a message and two buttons over a tinted full-screen
 * backdrop. The constructor stacks four layers: the backdrop, a full-screen container with a click
 * gesture, a rounded grey panel, and the content stack, which is centered at 273 by 142. The
 * public properties pass straight through to the title, message and button widgets. Callers set
 * the texts, click actions and red or blue button colours after construction, then make the widget
 * visible.
 */
#pragma warning disable CS1591

using System;

namespace BraleNia
{
	internal class Popup2Widget : global::Widgets.Ext.OverflowWidget {
		public Popup2Widget (FontRepository fontRepository)
		{
			// Starts hidden, so the owner must set Visible to true to show the dialog.
			Visible = false;
			var backdrop = new Widgets.Ext.BorderWidget {
				FillColor = ImageRepository.ColorBlue2.WithAlpha (0x99),
				HorizontalAlignment = global::Widgets.Core.Alignment.Stretch,
				VerticalAlignment = global::Widgets.Core.Alignment.Stretch,
			};

		var background = new Widgets.Core.ContainerWidget {
			HorizontalAlignment = global::Widgets.Core.Alignment.Stretch,
			VerticalAlignment = global::Widgets.Core.Alignment.Stretch,
		};
		// Gives the full-screen layer a left-click gesture with no action, so a click outside the
		// panel is taken here and does nothing.
		background.Gestures.Add (global::Widgets.Core.LeftClickGesture.Empty);

			_title = new Widgets.Core.TextWidget {
				Height = 24,
				Margin = (16, 16, 16, 0),
				TextSize = 16,
				TextColor = ImageRepository.ColorBlue2,
				Font = fontRepository.Bold,
			};

			_message = new Widgets.Core.TextWidget {
				Height = 32,
				Margin = (16, 8, 16, 16),
				TextSize = 14,
				Multiline = true,
			};

			var line1 = new Widgets.Ext.BorderWidget {
				Height = 1,
				FillColor = global::Widgets.Core.RgbaColor.FromRgb (0x3C3C43).WithAlpha (0x5B),
			};

			var line2 = new Widgets.Ext.BorderWidget {
				Width = 1,
				HorizontalAlignment = global::Widgets.Core.Alignment.Fixed,
				FillColor = line1.FillColor,
			};

			_button1 = new Widgets.Ext.ButtonWidget {
				Text = "Yes",
				TextColor = ImageRepository.ColorBlue2,
				Font = fontRepository.Bold,
			};

			_button2 = new Widgets.Ext.ButtonWidget {
				Text = "No",
				TextColor = ImageRepository.ColorBlue2,
				Font = fontRepository.Bold,
			};

			// The grid lists button2, the divider and then button1, so with the default texts "No"
			// sits left of "Yes".
			var row = new Widgets.Ext.HorizontalGridWidget {
				Height = 46,
				Widgets = ((Widgets.Core.AWidget) _button2, (Widgets.Core.AWidget) line2, (Widgets.Core.AWidget) _button1),
			};

			var stack = new Widgets.Ext.VerticalStackWidget {
				Size = (273, 142),
				HorizontalAlignment = global::Widgets.Core.Alignment.Center,
				VerticalAlignment = global::Widgets.Core.Alignment.Center,
				Widgets = ((Widgets.Core.AWidget) _title, (Widgets.Core.AWidget) _message, (Widgets.Core.AWidget) line1, (Widgets.Core.AWidget) row),
			};

			// The panel copies the stack's size once at construction, so changing the stack size
			// later leaves the grey panel at 273 by 142.
			var panelBackground = new Widgets.Ext.BorderWidget {
				FillColor = (0xCC, 0xCC, 0xCC),
				Radius = 14,
				Size = stack.Size,
				HorizontalAlignment = global::Widgets.Core.Alignment.Center,
				VerticalAlignment = global::Widgets.Core.Alignment.Center,
			};

			Widgets = ((Widgets.Core.AWidget) backdrop, (Widgets.Core.AWidget) background, (Widgets.Core.AWidget) panelBackground, (Widgets.Core.AWidget) stack);
		}

		public string Title {
			get => _title.Text;
			set => _title.Text = value;
		}
		readonly Widgets.Core.TextWidget _title;

		public string Message {
			get => _message.Text;
			set => _message.Text = value;
		}
		readonly Widgets.Core.TextWidget _message;

		public string Button1Text {
			get => _button1.Text;
			set => _button1.Text = value;
		}
		public Action Button1Action {
			get => _button1.ClickAction;
			set => _button1.ClickAction = value;
		}
		/// <summary>
		/// Write-only: true switches the text to ColorRed1, and false restores ColorBlue2, the
		/// colour the constructor sets.
		/// </summary>
		public bool Button1Red {
			set => _button1.TextColor = value ? ImageRepository.ColorRed1 : ImageRepository.ColorBlue2;
		}
		readonly Widgets.Ext.ButtonWidget _button1;

		public string Button2Text {
			get => _button2.Text;
			set => _button2.Text = value;
		}
		public Action Button2Action {
			get => _button2.ClickAction;
			set => _button2.ClickAction = value;
		}
		public bool Button2Red {
			set => _button2.TextColor = value ? ImageRepository.ColorRed1 : ImageRepository.ColorBlue2;
		}
		readonly Widgets.Ext.ButtonWidget _button2;
	}
}
