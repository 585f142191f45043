/*
 * Implements a ribbon button with a small close area in its top-right corner that raises
 * CloseClick instead of the normal click. Mouse moves track whether the pointer is over that area
 * and redraw only when the hover state flips. OnMouseDown records a press inside the area, and
 * OnClick consumes it: it invokes CloseClick when the click lands in the area again, and otherwise
 * clears the press and falls back to the base click. SetBounds places the area.
 */
using System;

namespace System.Windows.Forms
{
	public class CaldanorRibbonButtonCloseable : PhionaRibbonButton
	{
		protected System.Drawing.Rectangle _closeButtonBounds;
		protected bool _closeButtonHightlighted;
		protected bool _closeButtonPressed;


		#region public

		public CaldanorRibbonButtonCloseable(string caption, System.Drawing.Image image)
				: base(caption, image) { }

		public CaldanorRibbonButtonCloseable(string caption)
				: base(caption) { }

		/// <summary>
		/// Reports hover only while CloseClick has a subscriber, so a button nobody can close never
		/// shows a highlighted close area.
		/// </summary>
		public bool CloseButtonHightlighted
		{
			get { return _closeButtonHightlighted && CloseClick != null; }
		}

		public bool CloseButtonPressed
		{
			get { return _closeButtonPressed && _closeButtonHightlighted && (CloseClick != null); }
		}

		public System.Drawing.Rectangle CloseButtonBounds
		{
			get { return _closeButtonBounds; }
			set { _closeButtonBounds = value; }
		}

		#endregion public

		#region events

		public virtual event EventHandler CloseClick;

		/// <summary>
		/// A press inside the close area is kept from the base class, so the ordinary button press
		/// state is not entered.
		/// </summary>
		public override void OnMouseDown(MouseEventArgs e)
		{
			if (CloseButtonBounds.Contains(e.X, e.Y))
			{
				_closeButtonPressed = true;
			}
			else
				base.OnMouseDown(e);
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Checked = true;
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			if (!Enabled)
				return;
			bool oldCloseButtonHighlighted = _closeButtonHightlighted;
			if (CloseButtonBounds.Contains(e.X, e.Y))
			{
				_closeButtonHightlighted = true;
			}
			else
			{
				_closeButtonHightlighted = false;
			}

			if (oldCloseButtonHighlighted != _closeButtonHightlighted)
				RedrawItem();
			base.OnMouseMove(e);
		}

		public override void OnMouseLeave(MouseEventArgs e)
		{
			_closeButtonHightlighted = false;
			base.OnMouseLeave(e);
		}

		public override void OnClick(MouseEventArgs e)
		{
			if (!Enabled)
				return;
			// CloseClick fires only when the press began in the close area and the click position
			// is still inside it.
			if (_closeButtonPressed && CloseButtonBounds.Contains(e.Location) && (CloseClick != null))
			{
				_closeButtonPressed = false;
				CloseClick.Invoke(this, e);
			}
			else
			{
				if (_closeButtonPressed)
				{
					_closeButtonPressed = false;
					RedrawItem();
				}
				base.OnClick(e);
			}
		}
		public override void SetBounds(System.Drawing.Rectangle bounds)
		{
			base.SetBounds(bounds);
			// The close area is a 16 by 16 square anchored at the top-right corner. For example,
			// bounds of (0,0,100,40) give (84,0)-(100,16). Any value set through CloseButtonBounds
			// is replaced on the next SetBounds.
			_closeButtonBounds = System.Drawing.Rectangle.FromLTRB(this.Bounds.Right - 16, this.Bounds.Top, this.Bounds.Right, this.Bounds.Top + 16);
		}
		#endregion

	}
}// namespace
