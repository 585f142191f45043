/*
 * Key tips over the main window's tabs: while Alt is held each of the first nine tabs shows the
 * digit that selects it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TabItem = melleVan.Controls.TabItem;

namespace melleVan
{
    public class HotKeyWindow : Window
    {
        private readonly Canvas m_canvas = new Canvas();

        public HotKeyWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            ShowActivated = false;
            IsHitTestVisible = false;
            Content = m_canvas;
        }

        /// <summary>
        /// Lays the tips over the tabs as they are now and shows them.
        /// </summary>
        public void CreateTabHotKeys()
        {
            MainFrame frame = App.Instance.MainFrameWnd;
            Owner = frame;
            Point origin = frame.PointToScreen(new Point(0, 0));
            Left = origin.X;
            Top = origin.Y;
            Width = frame.ActualWidth;
            Height = frame.ActualHeight;
            m_canvas.Children.Clear();
            for (int i = 0; i < Math.Min(9, frame.ChromeTabCtrl.Items.Count); i++)
            {
                TabItem tab = frame.ChromeTabCtrl.Items[i] as TabItem;
                if (tab == null || !tab.IsVisible) continue;
                Point p = tab.TranslatePoint(new Point(4, 2), frame);
                Border tip = new Border();
                tip.Background = Brushes.LightYellow;
                tip.BorderBrush = Brushes.Gray;
                tip.BorderThickness = new Thickness(1);
                tip.Child = new TextBlock { Text = (i + 1).ToString(), Margin = new Thickness(3, 0, 3, 0) };
                Canvas.SetLeft(tip, p.X);
                Canvas.SetTop(tip, p.Y);
                m_canvas.Children.Add(tip);
            }
            Show();
        }
    }
}
