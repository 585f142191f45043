/*
 * Tests the ribbon as a whole. It covers routing clicks to items and tab headers, tab selection
 * events, shrinking and folding items when narrow, panels aligned to the right, and hidden panels
 * or an unused ribbon. TestRibbon calls the ribbon's mouse handlers directly, so no window or real
 * input is needed. Panel fills a panel and adds it to a tab. Item bounds are read right after
 * Tabs.Add, with no painting in between.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace ngadminX.Tests
{
    public class RibbonTests
    {
        private class TestRibbon : Ribbon
        {
            public TestRibbon(int width) : base(null)
            {
                Size = new System.Drawing.Size(width, 100);
            }

            /// <summary>
            /// Down, up and click are sent in the order of a real click, so items that act on a
            /// press before a click see both.
            /// </summary>
            public void ClickAt(Point p, MouseButtons button = MouseButtons.Left)
            {
                MouseEventArgs e = new MouseEventArgs(button, 1, p.X, p.Y, 0);
                OnMouseDown(e);
                OnMouseUp(e);
                OnMouseClick(e);
            }
        }

        private static Point Center(Rectangle r)
        {
            // Integer division rounds the center down for odd sizes.
            return new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
        }

        private static RibbonPanel Panel(RibbonTab tab, string text, params RibbonItem[] items)
        {
            RibbonPanel panel = new RibbonPanel(text);
            foreach (RibbonItem item in items)
                panel.Items.Add(item);
            tab.Panels.Add(panel);
            return panel;
        }

        [Fact]
        public void ClickOnAnItemOfTheActiveTabRaisesItsClick()
        {
            using (TestRibbon ribbon = new TestRibbon(800))
            {
                RibbonTab tab = new RibbonTab();
                PhionaRibbonButton button = new PhionaRibbonButton("Refresh now");
                Panel(tab, "Refresh", button);
                ribbon.Tabs.Add(tab);
                int clicks = 0;
                button.Click += delegate { clicks++; };

                ribbon.ClickAt(Center(button.Bounds));

                // The only tab added becomes the active one without being clicked.
                Assert.Same(tab, ribbon.ActiveTab);
                // Items are laid out below the tab strip, so the click cannot land on a tab header
                // instead.
                Assert.True(button.Bounds.Top > Ribbon.TabStripHeight);
                Assert.Equal(1, clicks);
            }
        }

        [Fact]
        public void ClickOnATabHeaderSwitchesTabsAndReportsBoth()
        {
            using (TestRibbon ribbon = new TestRibbon(800))
            {
                RibbonTab first = new RibbonTab { Text = "Status" };
                RibbonTab second = new RibbonTab { Text = "Firewall" };
                ribbon.Tabs.Add(first);
                ribbon.Tabs.Add(second);
                List<string> events = new List<string>();
                // The handler gets the tab and a flag; the old tab reports False before the new
                // one reports True.
                first.TabSelected += (t, active) => events.Add("first " + active);
                second.TabSelected += (t, active) => events.Add("second " + active);
                PhionaRibbonButton hidden = new PhionaRibbonButton("Hidden");
                Panel(second, "Second", hidden);
                int clicks = 0;
                hidden.Click += delegate { clicks++; };

                ribbon.ClickAt(Center(second.Bounds));

                Assert.Same(second, ribbon.ActiveTab);
                Assert.Equal(new[] { "first False", "second True" }, events);
                // Clicking the header of the tab that is already active raises no further events.
                ribbon.ClickAt(Center(second.Bounds));
                Assert.Equal(2, events.Count);

                ribbon.ActiveTab = first;
                // Once the second tab is inactive, clicking where its button sits reaches nothing.
                ribbon.ClickAt(Center(hidden.Bounds));
                Assert.Equal(0, clicks);
            }
        }

        [Fact]
        public void NarrowRibbonShrinksLabelsThenFoldsItemsButKeepsTheMinimum()
        {
            // At 60 pixels the four labeled buttons cannot all fit.
            using (TestRibbon ribbon = new TestRibbon(60))
            {
                RibbonTab tab = new RibbonTab();
                RibbonPanel panel = Panel(tab, "Pages",
                    new PhionaRibbonButton("First page") { HideTextWhenSmall = true, CalcIndividualWidth = true },
                    new PhionaRibbonButton("Second page") { HideTextWhenSmall = true, CalcIndividualWidth = true },
                    new PhionaRibbonButton("Third page"), new PhionaRibbonButton("Fourth page"));
                // MinElementsVisible is the floor for folding: too little room still leaves two
                // items shown.
                panel.MinElementsVisible = 2;
                ribbon.Tabs.Add(tab);

                Assert.True(tab.MakePanelsSmaller);
                Assert.Equal(2, panel.MaxElementsVisible);
                // An item with HideTextWhenSmall drops its label while the panels are made
                // smaller.
                Assert.False(((PhionaRibbonItem)panel.Items[0]).DisplayText);

                // Widening the ribbon lays it out again: panels stop shrinking and all four items
                // show.
                ribbon.Width = 2000;
                Assert.False(tab.MakePanelsSmaller);
                Assert.Equal(4, panel.MaxElementsVisible);
            }
        }

        [Fact]
        public void PanelsCountedFromTheEndSitAtTheRightEdge()
        {
            using (TestRibbon ribbon = new TestRibbon(900))
            {
                RibbonTab tab = new RibbonTab();
                // With 1, only the last panel is placed at the right edge, and the rest stay at
                // the left.
                tab.AlignPanelsRight = 1;
                RibbonPanel left = Panel(tab, "Pages", new PhionaRibbonButton("Page"));
                RibbonPanel right = Panel(tab, "Connect", new PhionaRibbonButton("Disconnect"));
                ribbon.Tabs.Add(tab);

                Assert.Equal(2, left.Bounds.Left);
                // With width 900 the right panel ends at 896, four pixels in from the edge, while
                // the left panel starts two pixels in.
                Assert.Equal(ribbon.Width - 2, right.Bounds.Right + 2);
            }
        }

        [Fact]
        public void HiddenPanelAndUnusedRibbonShowNoItems()
        {
            using (TestRibbon ribbon = new TestRibbon(800))
            {
                RibbonTab tab = new RibbonTab();
                PhionaRibbonButton button = new PhionaRibbonButton("Refresh");
                RibbonPanel panel = Panel(tab, "Refresh", button);
                ribbon.Tabs.Add(tab);
                int clicks = 0;
                button.Click += delegate { clicks++; };
                // The point is taken while the panel is visible and reused after it is hidden.
                Point where = Center(button.Bounds);

                panel.Visible = false;
                ribbon.ClickAt(where);
                panel.Visible = true;
                tab.UseRibbon = false;
                // OnRegionsChanged is called after UseRibbon is switched off, and the next click
                // at the same point still reaches no item.
                ribbon.OnRegionsChanged();
                ribbon.ClickAt(where);

                Assert.Equal(0, clicks);
            }
        }
    }
}
