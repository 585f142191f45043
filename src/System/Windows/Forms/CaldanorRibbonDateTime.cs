/*
 * Shows a ribbon item with an optional image, a label and a box area. The box area is split into
 * an upper time half and a lower date half. Clicking a half creates a DateTimePicker on the Canvas
 * over that half. When a picker closes or commits, getDateTimeValue merges the date from the date
 * picker and the time of day from the time picker into _value. OnDateTimeChanged then pushes
 * _value back into any open picker, notifies the owner and raises DateTimeBoxChanged. MeasureSize
 * must run before SetBounds, because the layout reads the _textSize it stores.
 */
using System.Drawing;

namespace System.Windows.Forms
{
    using Size = System.Drawing.Size;
	public class CaldanorRibbonDateTime : PhionaRibbonItem
	{
		private DateTimePicker _actualTimeBox = null;
		private DateTimePicker _actualDateBox = null;
		/// <summary>
		/// Start true and become false only at the end of Place*Box. Remove*Box returns early while
		/// the flag is true, so removal calls that re-enter through picker events during removal do
		/// nothing.
		/// </summary>
		private bool _removingActualTimeBox = true;
		private bool _removingActualDateBox = true;
		/// <summary>
		/// Stays false while the date picker's calendar drop-down is open. This stops mouse clicks,
		/// focus events and keys from closing the pickers while the calendar has focus.
		/// </summary>
		private bool _Remove = true;
		/// <summary>
		/// Upper and lower halves of the box area, recomputed in SetBounds.
		/// </summary>
		protected Rectangle _timeBoxBounds = Rectangle.Empty;
		protected Rectangle _dateBoxBounds = Rectangle.Empty;
		/// <summary>
		/// Written by MeasureSize and read by SetBounds to size the label area.
		/// </summary>
		protected Size _textSize = Size.Empty;
		protected string _timeText = null;
		protected DateTime _value;

		/// <summary>
		/// Sets _value directly, so no change event is raised. The label and image constructors
		/// chain here with DateTime.Now.
		/// </summary>
		public CaldanorRibbonDateTime(DateTime initialValue)
			: base()
		{
			_readOnly = false;
			this.TextAlignment = TextAlignment.West;
			_value = initialValue;
		}

		public CaldanorRibbonDateTime(string label)
			: this(DateTime.Now)
		{
			Text = label;
		}

		public CaldanorRibbonDateTime(Image image)
			: this(DateTime.Now)
		{
			Image = image;
		}

		public CaldanorRibbonDateTime(string label, DateTime initialValue)
			: this(initialValue)
		{
			Text = label;
		}

		public CaldanorRibbonDateTime(Image image, DateTime initialValue)
			: this(initialValue)
		{
			Image = image;
		}

		private static DateTime _MFC_TimeOrigin = new DateTime(1970, 1, 1);

		public int MFCTime 
		{
			get
			{
				// Subtracts the origin and the local UTC offset at _value, so local time becomes
				// seconds since the origin in UTC. Example: with offset +1h, 01:00 on the origin
				// day gives 3600 - 3600 = 0. The int cast drops fractional seconds.
				return (int)(_value - _MFC_TimeOrigin - TimeZone.CurrentTimeZone.GetUtcOffset(_value)).TotalSeconds;
			}
			set
			{
				// Adds the seconds to the origin, then adds the offset taken at that UTC instant.
				// Example: 0 with offset +1h gives 01:00 on the origin day.
				_value = _MFC_TimeOrigin + new TimeSpan(0, 0, value);
				_value += TimeZone.CurrentTimeZone.GetUtcOffset(_value);
				OnDateTimeChanged(EventArgs.Empty);
			}
		}

		public string TimeText
		{
			get
			{
				return _value.ToString();
			}
			set
			{
				// Parses with the current culture. Null or unparsable text throws before _value
				// changes, so no event is raised.
				_value = DateTime.Parse(value);
				OnDateTimeChanged(EventArgs.Empty);
			}
		}

		public DateTime Time
		{
			get
			{
				return(_value);
			}
			set
			{
				_value = value;
				OnDateTimeChanged(EventArgs.Empty);
			}
		}

		public Rectangle TimeBoxBounds
		{
			get
			{
				return _timeBoxBounds;
			}
		}

		public Rectangle DateBoxBounds
		{
			get
			{
				return _dateBoxBounds;
			}
		}

		/// <summary>
		/// True exactly while a time picker exists, between PlaceActualTimeBox and
		/// RemoveActualTimeBox.
		/// </summary>
		public bool EditingTime
		{
			get
			{
				return (_actualTimeBox != null);
			}
		}

		public bool EditingDate
		{
			get
			{
				return (_actualDateBox != null);
			}
		}

		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				_readOnly = value;
			}
		}

		/// <summary>
		/// displayed name of this RibbonDateTime Element
		/// </summary>
		/// <returns>displayed name of this RibbonDateTime Element</returns>
		override public string ToString()
		{
			return "CaldanorRibbonDateTime: " + Text;
		}

		/// <summary>
		/// it's called, when PhionaRibbonItem has recalculates it's position und size
		/// </summary>
		/// <param name="bounds">rectangle of placement</param>
		public override void SetBounds(Rectangle bounds)
		{
			// A hidden item gets zero size, and the box halves and any open pickers keep their old
			// bounds.
			if (!(Visible))
			{
				bounds.Width = 0;
				bounds.Height = 0;
				SetBoundsDirect(bounds);
				return;
			}

			SetBoundsDirect(bounds);

			Size imageSize = Size.Empty;
			if (Image != null)
				imageSize = adjustImageSize(DefImageSize);

			// Align Button with PanelTopBars
			if (Image != null)
				_imageBounds = new Rectangle(Bounds.Left + Owner.ItemMargin.Left + (DefImageSize.Width - imageSize.Width) / 2, Bounds.Top + (LastMeasuredSize.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
			else
				_imageBounds = new Rectangle(Bounds.Left + Owner.ItemMargin.Left, Bounds.Top, 0, 0);
			// The label starts at the image's right edge and takes the width measured in the last
			// MeasureSize.
			if (Text.Length != 0)
				_textBounds = Rectangle.FromLTRB(_imageBounds.Right, Bounds.Top + Owner.ItemMargin.Top, _imageBounds.Right + _textSize.Width, Bounds.Bottom - Owner.ItemMargin.Bottom);
			else
				_textBounds = new Rectangle(_imageBounds.Right, _imageBounds.Bottom, 0, 0);

			// The box area is whatever lies right of the label, at full item height. It is halved
			// at the vertical midpoint: top 10 and bottom 50 give time 10..30 and date 30..50.
			Rectangle box = Rectangle.FromLTRB(_textBounds.Right, Bounds.Top, Bounds.Right - Owner.ItemMargin.Right, Bounds.Bottom);

			_timeBoxBounds = Rectangle.FromLTRB(box.Left, box.Top, box.Right, (box.Top + box.Bottom) / 2);
			_dateBoxBounds = Rectangle.FromLTRB(box.Left, (box.Top + box.Bottom) / 2, box.Right, box.Bottom);

			// Moves any open pickers to follow the new layout.
			PositionTimeBox();
			PositionDateBox();
		}

		/// <summary>
		/// it's called, when CaldanorRibbonPanel makes measure
		/// </summary>
		/// <param name="sender">an IRibbonElement object</param>
		/// <param name="e">event arguments</param>
		/// <returns></returns>
		public override Size MeasureSize(object sender, RibbonElementMeasureSizeEventArgs e)
		{
			if (!(Visible))
			{
				SetLastMeasuredSize(Size.Empty);
				SetBoundsDirect(Rectangle.Empty);
				return Size.Empty;
			}

			// This path skips text measurement, so _textSize keeps its earlier value for
			// SetBounds.
			if (UsesExactWidth)
			{
				SetLastMeasuredSize(new Size(_exactWidth, DefItemSize.Height));
				return LastMeasuredSize;
			}

			// A fixed 95 is added to the image and text widths, and it is the only width left for
			// the box area. Example: image 16 and text 40 give 151.
			int spacer = 95; // Spacing between image and text
			_textSize = MeasureTextSize(e.Graphics);

			Size actualImageSize = Size.Empty;
			if (Image != null)
				actualImageSize = new Size(Math.Min(Image.Width, DefImageSize.Width), Math.Min(Image.Height, DefImageSize.Height));

			Size calculatedSize = new Size(actualImageSize.Width + _textSize.Width + spacer, DefImageSize.Height);

			if (CalcIndividualWidth)
			{
				SetLastMeasuredSize(calculatedSize);
			}
			else
			{
				// In Panel mode only the panel's shared PhionaSmallButtonWidth can grow;
				// LastMeasuredSize is not set and keeps its previous value. In Button mode the
				// width is at least DefItemSize.Width.
				switch (RibbonPanel.PhionaButtonWidthMode)
				{
					case PhionaButtonWidthToTextMode.Panel:
						if (OwnerPanel.PhionaSmallButtonWidth < calculatedSize.Width)
							OwnerPanel.PhionaSmallButtonWidth = calculatedSize.Width;
						break;
					case PhionaButtonWidthToTextMode.Button:
						SetLastMeasuredSize(new Size(Math.Max(calculatedSize.Width, DefItemSize.Width), DefItemSize.Height));
						break;
				}
			}

			return LastMeasuredSize;
		}

		#region _ICaldanorCanvasElement_ UIX implementation

		#region _ICaldanorCanvasElement_ methods for UIX
		/// <summary>
		/// it's called, when mouse enter PhionaRibbonItem
		/// </summary>
		/// <param name="e"></param>
		public override void OnMouseEnter(MouseEventArgs e)
		{
			if (!Enabled)
				return;

			base.OnMouseEnter(e);
			// The I-beam cursor appears only over the two box halves, and only when the item is
			// editable.
			if ((_timeBoxBounds.Contains(e.X, e.Y) || _dateBoxBounds.Contains(e.X, e.Y)) && !ReadOnly)
				Canvas.Cursor = Cursors.IBeam;
			else
				Canvas.Cursor = Cursors.Default;
		}

		/// <summary>
		/// it's called, when mouse leave PhionaRibbonItem
		/// </summary>
		/// <param name="e"></param>
		public override void OnMouseLeave(MouseEventArgs e)
		{
			if (!Enabled ||
				 Static)
				return;

			base.OnMouseLeave(e);
			Canvas.Cursor = Cursors.Default;
		}

		/// <summary>
		/// it's called, when mouse down PhionaRibbonItem
		/// </summary>
		/// <param name="e"></param>
		public override void OnMouseDown(MouseEventArgs e)
		{
			if (!Enabled ||
				 Static ||
				 ReadOnly)
				return;

			base.OnMouseDown(e);
			// A click outside an open picker's half commits that picker's value and closes it.
			if (EditingTime && !_timeBoxBounds.Contains(e.X, e.Y))
				RemoveActualTimeBox();
			if (EditingDate && !_dateBoxBounds.Contains(e.X, e.Y))
				RemoveActualDateBox();

			if (_timeBoxBounds.Contains(e.X, e.Y))
			{
				PlaceActualTimeBox();
				_actualTimeBox.Focus();
			}
			if (_dateBoxBounds.Contains(e.X, e.Y))
			{
				PlaceActualDateBox();
				_actualDateBox.Focus();
			}
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			if (!Enabled ||
				 Static)
				return;

			base.OnMouseMove(e);
			if ((_timeBoxBounds.Contains(e.X, e.Y) || _dateBoxBounds.Contains(e.X, e.Y)) && !ReadOnly)
				Owner.Cursor = Cursors.IBeam;
			else
				Owner.Cursor = Cursors.Default;
		}
		#endregion _ICaldanorCanvasElement_ methods for UIX

		#endregion _ICaldanorCanvasElement_ UIX implementation

		#region Edit-Methods
		/// <summary>
		/// Closes the date picker first, so only the time picker is open.
		/// </summary>
		public void EditTime()
		{
			RedrawItem();
			if (_actualDateBox != null)
				RemoveActualDateBox();
			PlaceActualTimeBox();
			_actualTimeBox.Focus();
			_actualTimeBox.Select();
		}

		public void EditDate()
		{
			RedrawItem();
			if (_actualTimeBox != null)
				RemoveActualTimeBox();
			PlaceActualDateBox();
			_actualDateBox.Focus();
			_actualDateBox.Select();
			// Redraws again once the picker is placed and focused.
			RedrawItem();
		}

		/// <summary>
		/// Each Remove method does nothing when its picker is absent, so this works with none, one
		/// or both open.
		/// </summary>
		public void StopEdit()
		{
			RemoveActualDateBox();
			RemoveActualTimeBox();
		}
		#endregion Edit-Methods

		#region Editor-Control
		/// <summary>
		/// it's called, when the text edit box should appear 
		/// </summary>
		protected void PlaceActualTimeBox()
		{
			// A fresh picker is created on each placement and seeded from _value; ShowUpDown gives
			// a spinner instead of a calendar.
			_actualTimeBox = new DateTimePicker();
			_actualTimeBox.Value = _value;
			_actualTimeBox.Format = DateTimePickerFormat.Time;
			_actualTimeBox.ShowUpDown = true;
			// Positioning happens before the handlers are attached, so this first move does not
			// reach the remover. The removing flag also stays true until the last line, so events
			// fired while the picker is shown and added are ignored by RemoveActualTimeBox.
			PositionTimeBox();
			_actualTimeBox.KeyDown += new KeyEventHandler(_actualTextbox_KeyDown);
			// Losing focus, leaving, or being moved (for example by PositionTimeBox after a
			// relayout) all commit and close the picker.
			_actualTimeBox.LostFocus += new EventHandler(_actualTextBox_SimpleRemoveEvent);
			_actualTimeBox.Leave += new EventHandler(_actualTextBox_SimpleRemoveEvent);
			_actualTimeBox.LocationChanged += new EventHandler(_actualTextBox_SimpleRemoveEvent);
			// One subscription is added per placement, and each removal takes one back out.
			Owner.MouseDown += new MouseEventHandler(Owner_MouseDown);
			_actualTimeBox.Visible = true;
			Canvas.Controls.Add(_actualTimeBox);
			_removingActualTimeBox = false;
		}
		/// <summary>
		/// it's called, when the text edit box should appear 
		/// </summary>
		protected void PlaceActualDateBox()
		{
			_actualDateBox = new DateTimePicker();
			_actualDateBox.Value = _value;
			_actualDateBox.Format = DateTimePickerFormat.Short;
			PositionDateBox();
			// DropDown and CloseUp toggle _Remove, so focus moving into the calendar popup does
			// not close the picker.
			_actualDateBox.DropDown += new EventHandler(_actualDateBox_DropDown);
			_actualDateBox.CloseUp += new EventHandler(_actualDateBox_CloseUp);
			_actualDateBox.KeyDown += new KeyEventHandler(_actualTextbox_KeyDown);
			_actualDateBox.LostFocus += new EventHandler(_actualTextBox_SimpleRemoveEvent);
			_actualDateBox.Leave += new EventHandler(_actualTextBox_SimpleRemoveEvent);
			_actualDateBox.LocationChanged += new EventHandler(_actualTextBox_SimpleRemoveEvent);
			Owner.MouseDown += new MouseEventHandler(Owner_MouseDown);
			_actualDateBox.Visible = true;
			Canvas.Controls.Add(_actualDateBox);
			_removingActualDateBox = false;
		}

		private void _actualDateBox_DropDown(object sender, EventArgs e)
		{
			_Remove = false;
		}

		private void _actualDateBox_CloseUp(object sender, EventArgs e)
		{
			_Remove = true;
			// When the calendar closes, the chosen date is committed and the pickers close.
			_actualTextBox_SimpleRemoveEvent(this, EventArgs.Empty);
		}

		private void Owner_MouseDown(object sender, MouseEventArgs e)
		{
			if (!(_Remove))
				return;

			RemoveActualTimeBox();
			RemoveActualDateBox();
		}

		/// <summary>
		/// Commits first, then raises the event and redraws. The pickers close only if no calendar
		/// is open.
		/// </summary>
		private void _actualTextBox_SimpleRemoveEvent(object sender, EventArgs e)
		{
			getDateTimeValue();

			OnDateTimeChanged(EventArgs.Empty);

			RedrawItem();

			if (!(_Remove))
				return;

			RemoveActualTimeBox();
			RemoveActualDateBox();
		}

		private void _actualTextbox_KeyDown(object sender, KeyEventArgs e)
		{
			if (!(_Remove))
				return;

			// Return, Escape and Tab all commit the picker value; Escape does not restore the
			// earlier value.
			if (e.KeyCode == (Keys.Return) ||
				 e.KeyCode == (Keys.Escape) ||
				 e.KeyCode == (Keys.Tab))
			{
				getDateTimeValue();

				OnDateTimeChanged(EventArgs.Empty);

				RedrawItem();
				RemoveActualTimeBox();
				RemoveActualDateBox();
			}

		}

		/// <summary>
		/// it's called, when the text edit box must be undisplayed
		/// </summary>
		protected void RemoveActualTimeBox()
		{
			if (_actualTimeBox == null ||
				 _removingActualTimeBox)
				return;
			// The flag is set before the control is removed and disposed, so focus events fired
			// meanwhile return early. The value is read from the picker before the reference is
			// cleared.
			_removingActualTimeBox = true;
			Owner.MouseDown -= new MouseEventHandler(Owner_MouseDown);
			getDateTimeValue();
			// Remove Textbox but not rest of Control
			if (_actualTimeBox.Parent != null)
				_actualTimeBox.Parent.Controls.Remove(_actualTimeBox);
			// Dispose Ressources of Textbox since it is no longer needed.
			_actualTimeBox.Dispose();
			_actualTimeBox = null;

			// The picker is null by now, so OnDateTimeChanged no longer writes into it.
			OnDateTimeChanged(EventArgs.Empty);
			RedrawItem();
		}

		protected void RemoveActualDateBox()
		{
			if (_actualDateBox == null ||
				 _removingActualDateBox)
				return;
			_removingActualDateBox = true;
			Owner.MouseDown -= new MouseEventHandler(Owner_MouseDown);
			getDateTimeValue();
			// Remove Textbox but not rest of Control
			if (_actualDateBox.Parent != null)
				_actualDateBox.Parent.Controls.Remove(_actualDateBox);
			// Dispose Ressources of Textbox since it is no longer needed.
			_actualDateBox.Dispose();
			_actualDateBox = null;

			OnDateTimeChanged(EventArgs.Empty);
			RedrawItem();
		}

		/// <summary>
		/// Takes the date part from the date picker if one is open, else from _value. It then adds
		/// the time of day from the time picker if one is open, else from _value. Example: _value
		/// is day D at 08:15 and the time picker shows 14:30 with no date picker, giving D at
		/// 14:30.
		/// </summary>
		protected void getDateTimeValue()
		{
			DateTime date = _value.Date;
			TimeSpan time = _value.TimeOfDay;

			if (_actualDateBox != null)
				_value = _actualDateBox.Value.Date;
			else
				_value = date;


			if (_actualTimeBox != null)
				_value += _actualTimeBox.Value.TimeOfDay;
			else
				_value += time;
		}

		protected void PositionTimeBox()
		{
			if (_actualTimeBox == null)
				return;
			// Uses the half's left edge and width with the picker's own height, aligned to the top
			// of the upper half.
			_actualTimeBox.SetBounds(_timeBoxBounds.Left, _timeBoxBounds.Top, _timeBoxBounds.Width, _actualTimeBox.Height);
		}

		protected void PositionDateBox()
		{
			if (_actualDateBox == null)
				return;
			// Aligned to the bottom of the lower half, so the two pickers sit at the item's top
			// and bottom edges.
			_actualDateBox.SetBounds(_dateBoxBounds.Left, _dateBoxBounds.Bottom - _actualDateBox.Height, _dateBoxBounds.Width, _actualDateBox.Height);
		}
		#endregion Editor-Control

		#region EventArgs
		public event EventHandler DateTimeBoxChanged;
		/// <summary>
		/// it's called, when the text edit box have change the content
		/// </summary>
		public void OnDateTimeChanged(EventArgs e)
		{
			// When disabled, a caller's change to _value stays, but the pickers, the owner and the
			// subscribers are not told.
			if (!Enabled)
				return;

			// Writes _value back into open pickers to keep them in step with values set through
			// Time, TimeText or MFCTime.
			if (_actualTimeBox != null)
				_actualTimeBox.Value = _value;
			if (_actualDateBox != null)
				_actualDateBox.Value = _value;

			// The owner is notified before subscribers see the event.
			NotifyOwnerRegionsChanged();
			if (DateTimeBoxChanged != null)
			{
				DateTimeBoxChanged(this, e);
			}
		}
		#endregion EventArgs
	}
}
