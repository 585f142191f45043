/*
 * Shows a pop-up window that lists AppMenuItem entries in a ListBox and runs an entry's handler
 * when it is chosen. A mouse selection goes straight to m_menuItems_SelectionChanged. Key presses
 * go through Window_PreviewKeyDown, which sets m_NavigatingWithCursors around arrow-driven index
 * changes so that the same handler repaints highlights instead of running a command. HighLightItem
 * and DontHightLightItem find each generated ListBoxItem's template parts by name to animate its
 * border and restyle its text. When the window activates or deactivates it tells the main frame to
 * stop or resume its work, and deactivation also hides the menu.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Colors = System.Windows.Media.Colors;

namespace melleVan.Core
{

public partial class ApplicationMenu : Window
{
    private Storyboard m_sbOpen;
    private bool m_handledClose;
    private AppMenuItemCollection m_menuItemDef;
    private const int m_maxRecentSessions = 10;
    public bool Opened { get; set; }

    /// <summary>
    /// While true, a selection change only moves the highlight and does not run the entry's
    /// command. Key handling sets it before each index change it makes.
    /// </summary>
    private bool m_NavigatingWithCursors = false;
    /// <summary>
    /// Stays null until the first key press and is then set to m_menuItems. The highlight methods
    /// read it, so they only work after a key press.
    /// </summary>
    private ListBox m_CurrentListBox = null;
    public ApplicationMenu(Point startupLocation)
    {
        this.m_menuItemDef = new AppMenuItemCollection();
        this.m_menuItemDef = AppMenuItemCollection.createDefault();
        this.InitializeComponent();
        this.InitializeData();
        // Grows the window's Height from 0 to 300 over 250 ms. Beginning the storyboard on the
        // window itself makes the window the animation's target.
        DoubleAnimation animation1 = new DoubleAnimation();
        animation1.From = new double?(0.0);
        animation1.To = new double?(300.0);
        animation1.Duration = (Duration)TimeSpan.FromMilliseconds(250.0);
        Storyboard.SetTargetProperty((DependencyObject)animation1, new PropertyPath((object)FrameworkElement.HeightProperty));
        this.m_sbOpen = new Storyboard();
        this.m_sbOpen.Children.Add((Timeline)animation1);
        this.m_sbOpen.Begin((FrameworkElement)this);
        this.m_handledClose = false;
        this.Left = startupLocation.X;
        this.Top = startupLocation.Y;
        if (m_CurrentListBox != null && m_CurrentListBox.SelectedItem != null)
            DontHightLightItem(m_CurrentListBox.SelectedItem);
        Activated += new EventHandler(ApplicationMenu_Activated);
        Loaded += ApplicationMenu_Loaded;
    }

    void ApplicationMenu_Loaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Moves the window before showing it, so it never appears at its old position. Opened follows
    /// the requested state.
    /// </summary>
    public void toggle(Point startupLocation, bool show)
    {
        this.Left = startupLocation.X;
        this.Top = startupLocation.Y;
        Opened = show;
        if (show)
            Show();
        else
            Hide();
    }

    /// <summary>
    /// Appends to the same collection that InitializeData sets as the ListBox's ItemsSource. The
    /// image source is always empty.
    /// </summary>
    public void addMenuItem(string Title, AppMenuHandler handler, bool separator)
    {
            m_menuItemDef.Add(new AppMenuItem(Title, handler, separator, ""));
    }


    private void InitializeData()
    {
        this.m_menuItems.ItemsSource = (IEnumerable<AppMenuItem>)this.m_menuItemDef;
    }

    public static FrameworkElement GetItemContainer(ItemsControl itemsControl, Visual bottomMostVisual)
    {
        // Gives the ListBoxItem (or other container) that holds the visual. The as cast gives null
        // if the container is not a FrameworkElement.
        return itemsControl.ContainerFromElement((DependencyObject)bottomMostVisual) as FrameworkElement;
    }

    private void m_menuItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this.m_menuItems.SelectedItem != null && !m_NavigatingWithCursors)
        {
            AppMenuItem appMenuItem = this.m_menuItems.SelectedItem as AppMenuItem;

            // The menu hides before the command runs. Clearing the selection raises this handler
            // again, but SelectedItem is then null, so nothing runs twice.
            this.Hide();
            if (m_CurrentListBox != null) DontHightLightItem(appMenuItem);
            this.m_menuItems.SelectedItem = (object)null;
            appMenuItem.executeCommand();
            this.m_handledClose = true;
        }
        if (m_NavigatingWithCursors)
        {   
            // Change Highlite
            if (e.RemovedItems.Count > 0) DontHightLightItem(e.RemovedItems[0]); // de-highlight
            // The removed item loses its highlight before the new index gains it, so only one
            // entry is highlighted at a time.
            if (m_CurrentListBox.SelectedIndex >= 0) HighLightItem(m_CurrentListBox.Items[m_CurrentListBox.SelectedIndex]);// highlight
        }
    }

    private void HighLightItem(object item)
    {
        // Make selected color visible
        ListBoxItem myListBoxItem = (ListBoxItem)(m_CurrentListBox.ItemContainerGenerator.ContainerFromItem(item));
        // Getting the ContentPresenter of myListBoxItem
        if (myListBoxItem == null) return;
        // Item containers may not be generated yet, which is why a null container returns early.
        // "BorderControl" and "TextControl" must match the names in the item DataTemplate, or the
        // casts below fail.
        ContentPresenter myContentPresenter = FindVisualChild<ContentPresenter>(myListBoxItem);
        // Finding the DataTemplate that is set on that ContentPresenter
        DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;
        Border myBorder = (Border)myDataTemplate.FindName("BorderControl", myContentPresenter);

        // A new unfrozen brush is needed because shared brushes such as Brushes.White are frozen
        // and cannot be animated. The brush starts at white and animates to the fixed highlight
        // colour over 200 ms.
        var brsh = new SolidColorBrush();
        brsh.Color = Colors.White;
        var colorAnim = new ColorAnimation();
        colorAnim.To = System.Windows.Media.Color.FromRgb(0, 106, 179); 
        colorAnim.Duration = System.TimeSpan.FromMilliseconds(200);
        myBorder.Background = brsh;
        brsh.BeginAnimation(SolidColorBrush.ColorProperty, colorAnim);
        // change text
        TextBlock myTextBlock = (TextBlock)myDataTemplate.FindName("TextControl", myContentPresenter);

        myTextBlock.FontWeight = FontWeights.Bold;
        myTextBlock.Foreground = Brushes.White;
    }

    private void DontHightLightItem(object item)
    {
        ListBoxItem myListBoxItem = (ListBoxItem)(m_CurrentListBox.ItemContainerGenerator.ContainerFromItem(item));
        if (myListBoxItem == null) return;
        // Getting the ContentPresenter of myListBoxItem
        ContentPresenter myContentPresenter = FindVisualChild<ContentPresenter>(myListBoxItem);
        // Finding DataTemplate from the content presenter
        DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;
        // Finding border from the DataTemplate that is set on that ContentPresenter

        Border myBorder = (Border)myDataTemplate.FindName("BorderControl", myContentPresenter);
        myBorder.Background = Brushes.White;

        // Make selected color invisible

        var brsh = new SolidColorBrush();
        // This runs the highlight in reverse: the brush starts at the highlight colour and fades
        // to white over 200 ms.
        brsh.Color = System.Windows.Media.Color.FromRgb(0, 106, 179);
        var colorAnim = new ColorAnimation();
        colorAnim.To = System.Windows.Media.Colors.White;
        colorAnim.Duration = System.TimeSpan.FromMilliseconds(200);
        myBorder.Background = brsh;
        brsh.BeginAnimation(SolidColorBrush.ColorProperty, colorAnim);

        // change text
        TextBlock myTextBlock = (TextBlock)myDataTemplate.FindName("TextControl", myContentPresenter);
        myTextBlock.FontWeight = FontWeights.Normal; ;
        myTextBlock.Foreground = Brushes.Black;
    }

    /// <summary>
    /// Searches depth-first in visual-tree order and returns the first descendant of the requested
    /// type. It returns null if there is none.
    /// </summary>
    private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(obj, i);

            if (child != null && child is childItem)
                return (childItem)child;
            else
            {
                childItem childOfChild = FindVisualChild<childItem>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
        }

        return null;
    }

  
    private void ApplicationMenu_Activated(object sender, EventArgs e)
    {
     }

    /// <summary>
    /// Fires whenever focus leaves the menu, for example on a click elsewhere. It is paired with
    /// Window_Activated, so the main frame resumes its work each time the menu closes this way.
    /// </summary>
    private void Window_Deactivated(object sender, EventArgs e)
    {
        Hide();
        Opened = false;
        App.Instance.MainFrameWnd.post_ActiveModuleMsg(true); // tell MDI window for doing updates
    }

    private void Window_Activated(object sender, EventArgs e)
    {
        App.Instance.MainFrameWnd.post_ActiveModuleMsg(false); // tell MDI window not updating
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        m_NavigatingWithCursors = true;
        if (m_CurrentListBox == null)
            m_CurrentListBox = m_menuItems;
        // Setting index 0 raises SelectionChanged while the flag is true, so the first key press
        // only highlights the first entry.
        bool firstSelection = m_CurrentListBox.SelectedIndex < 0;
        if (firstSelection) m_CurrentListBox.SelectedIndex = 0;
        m_NavigatingWithCursors = false;
        if (e.Key == Key.Escape)
        {
            Hide();

            // Make sure not re-activated by event
            if (App.Instance.HotKeywindow != null && App.Instance.HotKeywindow.Visibility == Visibility.Visible)
            {
                App.Instance.HotKeywindow.CreateTabHotKeys();
            }
        }
        // Up and Down stop at the ends and do not wrap. With 5 entries at index 4, Down is
        // ignored. The flag is true during the step, so the selection change only moves the
        // highlight.
        if (e.Key == Key.Up && m_CurrentListBox.SelectedIndex > 0)
        {
            m_NavigatingWithCursors = true;
            m_CurrentListBox.SelectedIndex--;
            m_NavigatingWithCursors = false;
        }
        if (e.Key == Key.Down && !firstSelection && m_CurrentListBox.SelectedIndex < m_menuItems.Items.Count-1)
        {
            m_NavigatingWithCursors = true;
            m_CurrentListBox.SelectedIndex++;
            m_NavigatingWithCursors = false;
        }
        // Open
        if (e.Key == Key.Return)
        {
            // The flag was cleared above and Return sets no flag, so the call runs the selected
            // entry. The branch that reads the null event args is skipped.
            if (m_CurrentListBox == m_menuItems)
                m_menuItems_SelectionChanged(this,null);
            e.Handled = true;
        }
        Console.Write(m_CurrentListBox.SelectedIndex);
    }
}

public class AppMenuItem
{
    public int InteralWidth { get; set; }

    public string Title { get; set; }

    public string ToolTipText { get; set; }

    public string ImageSrc { get; set; }

    public SolidColorBrush SeparatorColor { get; set;}

    public event AppMenuHandler MenuCommand;

    public override string ToString()
    {
        return Title;
    }

    public void executeCommand()
    {
        // Does nothing if no handler is attached.
        if (MenuCommand != null) MenuCommand();
    }
    /// <summary>
    /// Pads the title with spaces to 15 characters. For example, "Open" (4 characters) gets 11
    /// spaces. A title of 15 or more characters gives a zero or negative count, so it is returned
    /// unchanged.
    /// </summary>
    private string makeLengthForSeperator(string title)
	{
		string s = title;
		int spaces = 15 - title.Length;
		
			for (int i = 0; i < spaces; i++){
				s = s + " ";
			}
		
			return s;
	}
	

    public AppMenuItem(string title, AppMenuHandler handler, bool seperator, string imgSource)
    {
        this.ImageSrc = imgSource;
        // A separator entry gets width 80 and a brush of RGB 0,0,0. Other entries get width 50 and
        // leave SeparatorColor null.
        if (seperator)
        {
            InteralWidth = 80;
            SeparatorColor = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        }
        else
        {
            InteralWidth = 50;
        }
        this.Title = title;
        this.MenuCommand = handler;
    }
}
/// <summary>
/// This is the signature for menu commands: no arguments and no result.
/// </summary>
public delegate void AppMenuHandler();

	/// <summary>
	/// An observable collection of SessionInformation. It adds no members of its own.
	/// </summary>
	public class OpenSessionsCollection : System.Collections.ObjectModel.ObservableCollection<SessionInformation>
	{
		public OpenSessionsCollection()
		{

		}
	}
}
