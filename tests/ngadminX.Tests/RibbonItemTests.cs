/*
 * Tests single ribbon items. It checks the sizes measured for labels, images and fixed widths,
 * hiding, panel-wide equalizing, and text alignment. It also covers the close area of a closeable
 * button, the date-time field, the spinner and drop-down selection. OnRibbon places the given
 * items in one panel of one tab on a 1200 by 100 ribbon, so each has an owner panel and bounds. At
 * builds a single left-button mouse event at a point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace ngadminX.Tests
{
    public class RibbonItemTests
    {
        private static Ribbon OnRibbon(params RibbonItem[] items)
        {
            Ribbon ribbon = new Ribbon(null);
            ribbon.Size = new System.Drawing.Size(1200, 100);
            RibbonTab tab = new RibbonTab();
            RibbonPanel panel = new RibbonPanel("Panel");
            foreach (RibbonItem item in items)
                panel.Items.Add(item);
            tab.Panels.Add(panel);
            ribbon.Tabs.Add(tab);
            return ribbon;
        }

        private static MouseEventArgs At(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        [Fact]
        public void ItemSizeFollowsLabelImageAndExactWidth()
        {
            // Both buttons have the same text. Without ForceSingleLine the label may wrap, which
            // makes it narrower and, as checked below, exactly twice as tall.
            PhionaRibbonButton twoLines = new PhionaRibbonButton("Show in new Tab") { CalcIndividualWidth = true };
            PhionaRibbonButton oneLine = new PhionaRibbonButton("Show in new Tab") { CalcIndividualWidth = true, ForceSingleLine = true };
            // ExactWidth overrides measuring: the width is 101 whatever the text.
            PhionaRibbonButton exact = new PhionaRibbonButton("Filter") { ExactWidth = 101 };
            PhionaRibbonButton withImage = new PhionaRibbonButton("Filter", new Bitmap(64, 48)) { CalcIndividualWidth = true };
            PhionaRibbonButton withoutImage = new PhionaRibbonButton("Filter") { CalcIndividualWidth = true };
            using (Ribbon ribbon = OnRibbon(twoLines, oneLine, exact, withImage, withoutImage))
            using (Graphics g = ribbon.CreateGraphics())
            {
                Assert.True(twoLines.MeasureTextSize(g).Width < oneLine.MeasureTextSize(g).Width);
                Assert.Equal(2 * oneLine.MeasureTextSize(g).Height, twoLines.MeasureTextSize(g).Height);
                Assert.Equal(101, exact.LastMeasuredSize.Width);
                // The image adds exactly 40 pixels, the width of its slot.
                Assert.Equal(withoutImage.LastMeasuredSize.Width + 40, withImage.LastMeasuredSize.Width);
                // The 64 by 48 image fits the 40 by 32 slot keeping its aspect: 40 by 30.
                Assert.Equal(new System.Drawing.Size(40, 30), withImage.ImageBounds.Size);
                // The label starts to the right of the image, not below it.
                Assert.True(withImage.TextBounds.Left > withImage.ImageBounds.Right);
            }
        }

        [Fact]
        public void HiddenItemTakesNoRoomAndEqualizingReachesTheLastItem()
        {
            PhionaRibbonButton first = new PhionaRibbonButton("A");
            PhionaRibbonButton last = new PhionaRibbonButton("B");
            using (Ribbon ribbon = OnRibbon(first, last))
            {
                // Hiding alone resets the measured size to empty and the width to zero, with no
                // further layout call.
                first.Visible = false;
                Assert.Equal(System.Drawing.Size.Empty, first.LastMeasuredSize);
                Assert.Equal(0, first.Bounds.Width);

                // The width mode is a static on RibbonPanel and affects every panel, so finally
                // restores Button mode before any other test runs.
                first.OwnerPanel.PhionaSmallButtonWidth = 90;
                RibbonPanel.PhionaButtonWidthMode = PhionaButtonWidthToTextMode.Panel;
                try { PhionaRibbonItem.equalizeForPanel(first.OwnerPanel); }
                finally { RibbonPanel.PhionaButtonWidthMode = PhionaButtonWidthToTextMode.Button; }
                // Equalizing gives the last item the panel width of 90 even though the first item
                // is hidden.
                Assert.Equal(90, last.LastMeasuredSize.Width);
            }
        }

        [Fact]
        public void TextAlignmentReadsBackWhatWasSet()
        {
            PhionaRibbonButton button = new PhionaRibbonButton("Save");
            // A new button starts with South alignment.
            Assert.Equal(TextAlignment.South, button.TextAlignment);
            button.TextAlignment = TextAlignment.West;
            Assert.Equal(TextAlignment.West, button.TextAlignment);
        }

        [Fact]
        public void CloseAreaRaisesCloseClickOnlyAfterAPressInIt()
        {
            CaldanorRibbonButtonCloseable entry = new CaldanorRibbonButtonCloseable("Filter 1");
            int closes = 0, clicks = 0;
            entry.CloseClick += delegate { closes++; };
            entry.Click += delegate { clicks++; };
            using (Ribbon ribbon = OnRibbon(entry))
                entry.SetBounds(new Rectangle(100, 0, 80, 32));

            // For bounds starting at x 100 with width 80, the close area is the 16 by 16 square in
            // the top-right corner: right edge 180, left edge 164, top 0, bottom 16.
            Assert.Equal(Rectangle.FromLTRB(164, 0, 180, 16), entry.CloseButtonBounds);
            // A press and a click both inside the close area raise CloseClick.
            entry.OnMouseDown(At(170, 5));
            entry.OnClick(At(170, 5));
            Assert.Equal(1, closes);

            // A click in the close area with no press before it raises Click instead of
            // CloseClick.
            entry.OnClick(At(170, 5));
            Assert.Equal(1, closes);
            Assert.Equal(1, clicks);

            // A press in the close area followed by a click outside it also counts only as Click.
            entry.OnMouseDown(At(170, 5));
            entry.OnClick(At(120, 20));
            Assert.Equal(1, closes);
            Assert.Equal(2, clicks);
        }

        [Fact]
        public void DateTimeKeepsItsValueInEveryForm()
        {
            CaldanorRibbonDateTime time = new CaldanorRibbonDateTime("From");
            int changes = 0;
            time.DateTimeBoxChanged += delegate { changes++; };

            // The value reads back unchanged, and Time holds it as local time: converted to
            // universal time it equals 1 January 1970 plus that many seconds.
            time.MFCTime = 1700000000;
            Assert.Equal(1700000000, time.MFCTime);
            Assert.Equal(new DateTime(1970, 1, 1).AddSeconds(1700000000), TimeZone.CurrentTimeZone.ToUniversalTime(time.Time));

            DateTime before = time.Time;
            // Writing TimeText back into itself keeps Time as it was, and the two assignments
            // together raise DateTimeBoxChanged twice.
            time.TimeText = time.TimeText;
            Assert.Equal(before, time.Time);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void SpinnerStaysInItsRangeAndReportsChanges()
        {
            PhionaRibbonSpinner spinner = new PhionaRibbonSpinner("Max Entries:", 100, 10, 500, 20);
            int changes = 0;
            spinner.TextBoxTextChanged += delegate { changes++; };

            // Values above the upper bound clamp to it: 1000 reads back as 500.
            spinner.Value = 1000;
            Assert.Equal(500, spinner.Value);
            // Setting 500 again when the value is already 500 raises no change, so the count stays
            // at 1.
            spinner.Value = 500;
            Assert.Equal(1, changes);

            // The range text gives bounds 0 to 50 and a step of 5, as the clamp to 50 and the step
            // down to 45 show.
            spinner.SetRange("0-50,5");
            Assert.Equal(50, spinner.Value);
            using (Ribbon ribbon = OnRibbon(spinner))
            {
                // This is the spin area: 14 pixels wide at the right edge inside the item margin,
                // and half the item's height tall. The click lands on its center column, 4 pixels
                // below the item's middle, which steps down from 50 to 45.
                Rectangle box = new Rectangle(spinner.Bounds.Right - ribbon.ItemMargin.Right - 14, spinner.Bounds.Top, 14, spinner.Bounds.Height / 2);
                spinner.OnClick(At(box.Left + 7, spinner.Bounds.Top + spinner.Bounds.Height / 2 + 4));
                Assert.Equal(45, spinner.Value);
            }
        }

        [Fact]
        public void ChosenDropDownEntryBecomesTheCaption()
        {
            PhionaRibbonButton policy = new PhionaRibbonButton { Style = RibbonButtonStyle.DropDown };
            Bitmap always = new Bitmap(32, 32);
            policy.DropDownItems.Add(new PhionaRibbonButton("Refresh if active") { Tag = 2u });
            policy.DropDownItems.Add(new PhionaRibbonButton("Refresh always", always) { Tag = 4u });

            // Index 7 is out of range and changes nothing, so the caption stays with entry 1.
            policy.SelectDropDownItem(1);
            policy.SelectDropDownItem(7);

            Assert.Equal("Refresh always", policy.Text);
            Assert.Same(always, policy.Image);
            Assert.True(policy.DropDownItems[1].Checked);
            // Tags are compared by their uint value: 2u finds the first entry.
            Assert.Same(policy.DropDownItems[0], policy.GetChildItemByTag(2u));
        }
    }
}
