/*
 * Lays pages side by side in one host container and scrolls by moving the host's X. Clamp keeps
 * that X between 0 and minus (pages − 1) × width. On finger down PagerGesture records the nearest
 * page, and each move drags the host. On release the pager advances one page for a tap, or snaps
 * to the previous, next or same page, then animates there in a few halving steps.
 */
using Widgets.Core;

namespace BraleNia
{
	class PagerWidget : ContainerWidget
	{
		//Must not reset. It may be scrolling animation
		int _downPage = 0;
		readonly ContainerWidget _host = new();
		private void FingerDownAnimated()
		{
			_downPage = (int)Math.Round(XToPage(_host.X));
		}

		private async void FingerUpAnimated(bool tap)
		{
			int page;
			if (tap)
			{
				// A tap advances one page; PageToX clamps, so tapping on the last page stays
				// there.
				page = _downPage + 1;
			}
			else
			{
				var pageX = PageToX(_downPage);
				var x = _host.X;
				// Drags under 20% of the width snap back. At width 100 a drag of 15 stays on the
				// page and a drag of 30 moves one page.
				if (Math.Abs(pageX - x) < Width * 0.2)
				{
					page = _downPage;
				}
				else
				{
					if (x > pageX)//Swipe р
					{
						page = (int)XToPage(pageX + Width);
					}
					else
					{
						page = (int)XToPage(pageX - Width);
					}
				}
			}
			var px = PageToX(page);//Page x

			const int N = 3;// Количество кадров анимации
			for (var i = 0; i < N; i++)
			{
				// Each frame halves the distance to the target. Going from 0 to −100 gives −50,
				// −75 and −87.5, and the final assignment lands exactly on −100.
				_host.X = Clamp((_host.X + px) / 2);
				await Task.Delay(1);
			}
			_host.X = Clamp(px);
		}

		private void MovePages(float dx)
		{
			_host.X = Clamp(_host.X + dx);
		}

		private float Clamp(float x)
		{
			if (x >= 0)
			{
				return 0;
			}
			// Example: 3 pages at width 100 give minX −200, the X of the last page.
			var minX = -(_host.Widgets.Count - 1) * Width;

			if (x <= minX)
			{
				return minX;
			}
			return x;
		}

		private float XToPage(float x)
		{
			x = Clamp(x);
			return -x / Width;
		}
		private float PageToX(float page)
		{
			var x = Clamp(-(page * Width));
			return x;
		}



		public ImmutableList<AWidget> Pages { get => _host.Widgets; set => _host.Widgets = value; }

		public PagerWidget()
		{
			Widgets = _host;
			Gestures.Add(new PagerGesture(this));

			SizeValue.Subscribe(OnSize);
			WidgetsValue.Subscribe(OnSize);
		}

		/// <summary>
		/// Runs on resize and on page changes: each page is placed at its index times the width and
		/// sized to the pager, and the host is widened to hold them all.
		/// </summary>
		private void OnSize()
		{
			var (w, h) = Size;
			var childs = _host.Widgets;
			_host.Size = (w * childs.Count, h);
			for (var i = 0; i < childs.Count; i++)
			{
				var widget = childs[i];
				widget.Position = (i * w, 0);
				widget.Size = Size;
			}
		}

		class PagerGesture : CustomGesture
		{
			readonly PagerWidget _pager;
			public PagerGesture(PagerWidget pager)
			{
				_pager = pager;
			}

			float _x;
			Vector2 _down;
			public override void Down(float x, float y)
			{
				_x = x;
				_down = (x, y);
				_moved = false;
				_pager.FingerDownAnimated();
			}

			bool _moved = false;
			public override void Move(float x, float y)
			{
				_pager.MovePages(x - _x);
				_x = x;
				if ((_down - (x, y)).Length() > 5)
				{
					_moved = true;
				}
			}

			public override void Up(float x, float y)
			{
				// A tap needs under 5 units between down and up, and no move that ever went more
				// than 5 from the down point.
				var tap = (_down - (x, y)).Length() < 5 && !_moved;
				_pager.FingerUpAnimated(tap);
			}

			public override void Cancel(float x, float y)
			{
				_pager.FingerUpAnimated(false);
			}
		}
	}
}
