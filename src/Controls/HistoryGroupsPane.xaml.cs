/*
 * Shows the client's sessions as a list of named groups, each an expander around its own inner
 * list. The first group holds the main window's active sessions, the second the recent history
 * when it is not empty, and after those comes one group per mini-map group name. A left click
 * inside an inner list is hit-tested to find its session, and a login opens unless a session for
 * that server and user is already open. A shared timer collapses the pane and its splitter after
 * the mouse leaves, unless pinned, and mouse entry stops it. Clearing or adding groups calls
 * update, which rebuilds the groups and reopens the expanders that were open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Microsoft.Win32;
using melleVan.Core;
using melleVan.MiniMap;

using System.Timers;

namespace melleVan.Controls
{
  public partial class HistoryGroupsPane : UserControl
  {
    /// <summary>
    /// Rebuilt by every update and bound as the ItemsSource of m_sessions, so replacing it also
    /// regenerates the item containers whose expander states update saves and restores.
    /// </summary>
    HistoryGroups m_historyGroups;
    ContextMenu m_clearMenu;

    /// <summary>
    /// A System.Timers.Timer raises Elapsed on a worker thread, so its handler must marshal to the
    /// dispatcher before touching any control.
    /// </summary>
    Timer m_collapseTimer;
    /// <summary>
    /// Cleared by expandGroup once the list has items, or by update's deferred pass, so the
    /// first-time handling in update runs at most once.
    /// </summary>
    bool m_firstTime = true;

    public int HistoryWidth {
      get;
      set;
    }

    public FrameworkElement Parent {
      get;
      set;
    }

    public FrameworkElement Splitter {
      get;
      set;
    }

    /// <summary>
    /// Parent is the element whose visibility the pane toggles; splitter is hidden with it; mouse
    /// events over scroller drive the collapse timer the same way as the pane's own. In design mode
    /// construction stops after InitializeComponent, so no groups load and the timer stays null.
    /// </summary>
    public HistoryGroupsPane(FrameworkElement parent, FrameworkElement scroller, FrameworkElement splitter) {
      Parent = parent;
      Splitter = splitter;
      Loaded += new RoutedEventHandler(HistoryGroupsPane_Loaded);

      // Subscribed before the design-mode check, so every instance reacts when Parent shows or
      // hides.
      Parent.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Parent_IsVisibleChanged);
      
      InitializeComponent();

      if (DesignerProperties.GetIsInDesignMode(this))
        return;
      
      m_historyGroups = HistoryGroups.get();
      m_sessions.ItemsSource = m_historyGroups;

      m_sessions.SourceUpdated += new EventHandler<DataTransferEventArgs>(m_sessions_SourceUpdated);
      m_sessions.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(m_sessions_PreviewMouseLeftButtonDown);

      ContextMenu clearMenu = new ContextMenu();
      clearMenu.Items.Add(buildMenuItem("Clear History", 0));
      clearMenu.Items.Add(buildMenuItem("Clear All Groups", 1));
      clearMenu.PlacementTarget = this;
      m_clearMenu = clearMenu;

      // A stored pinhistory of 1 starts the pane visible and pinned; any other value, including
      // the default 0, starts it collapsed and unpinned.
      if (AppSettings.read<int>("Settings", "pinhistory", 0) == 1)
      {
        Parent.Visibility = Visibility.Visible;
        m_btnPin.IsChecked = true;
      }
      else
      {
        Parent.Visibility = Visibility.Collapsed;
        m_btnPin.IsChecked = false;
      }

      // AutoReset keeps its default of true, so once started the timer fires every 3000 ms until
      // something stops it.
      m_collapseTimer = new Timer();
      m_collapseTimer.Interval = 3000;
      m_collapseTimer.Elapsed += new ElapsedEventHandler(m_collapseTimer_Elapsed);

      scroller.MouseEnter += new MouseEventHandler(HistoryGroupsPane_MouseEnter);
      scroller.MouseLeave += new MouseEventHandler(HistoryGroupsPane_MouseLeave);
      // Movement is routed to the enter handler, so every move over the scroller stops the
      // countdown again.
      scroller.MouseMove += new MouseEventHandler(HistoryGroupsPane_MouseEnter);

      this.MouseLeave += new MouseEventHandler(HistoryGroupsPane_MouseLeave);
      this.MouseEnter += new MouseEventHandler(HistoryGroupsPane_MouseEnter);
      this.LostFocus += new RoutedEventHandler(HistoryGroupsPane_LostFocus);

      m_sessions.Loaded += new RoutedEventHandler(m_sessions_Loaded);
      m_sessions.IsVisibleChanged += new DependencyPropertyChangedEventHandler(m_sessions_IsVisibleChanged);

      // A change to the stored recent sessions triggers a full rebuild.
      RecentSessionCollection.OnRegistryChanged += new NotifyUpdate(RecentSessionCollection_OnRegistryChanged);
    }

    void m_sessions_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
      expandHistory();
    }

    /// <summary>
    /// Opens the templated Expander of the group with that name when its container exists.
    /// m_firstTime is cleared whenever the list has any items, matched or not.
    /// </summary>
    void expandGroup(string name) {
      if (m_sessions.Items.Count > 0) {
        int index = m_historyGroups.ToList().FindIndex(g => g.Name == name);
        if (index >= 0) {
          ListBoxItem item = m_sessions.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
          if (item == null)
            return;

          // FindName on a DataTemplate needs the element the template was applied to, so the
          // item's ContentPresenter is located first.
          ContentPresenter cp = FindVisualChild<ContentPresenter>(item);
          DataTemplate template = cp.ContentTemplate;
          Expander expander = template.FindName("Expander", cp) as Expander;

          expander.IsExpanded = true;
        }

        m_firstTime = false;
      }

    }

    void expandHistory() {
      expandGroup("History");
    }

    void m_sessions_SourceUpdated(object sender, DataTransferEventArgs e) {
      expandHistory();
    }
    
    /// <summary>
    /// Checks obj itself first, then walks up the visual parents; returns null after passing the
    /// root.
    /// </summary>
    T findAncestor<T>(DependencyObject obj) where T : DependencyObject {
      while (obj != null) {
        T o = obj as T;
        if (o != null)
          return o;
        obj = VisualTreeHelper.GetParent(obj);
      }
      return null;
    }

    /// <summary>
    /// Hit-tests p in list coordinates and climbs to the enclosing ListBoxItem. Only items whose
    /// DataContext is a SessionInformation count. A null UserName falls back to the Startup/login
    /// setting before the open-session lookup. True means the click was consumed, and the collapse
    /// timer starts whether or not a login was shown.
    /// </summary>
    bool findItem(ListBox list, Point p) {
      UIElement element = list.InputHitTest(p) as UIElement;
      if (element != null) {
        ListBoxItem item = findAncestor<ListBoxItem>(element);
        if (item == null)
          return false;
        SessionInformation info = item.DataContext as SessionInformation;
        if (info == null)
          return false;
        string user = info.UserName;
        if (user == null) { user = AppSettings.read<string>("Startup", "login", ""); }
        if (App.Instance.MainFrameWnd.findSession(info.Server, user, true) == null)
        {
          App.Instance.ShowLogin(info.Type, info.Server);
        }
        startTimer();
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Runs in the preview phase, before the outer ListBox reacts. Each group's inner list gets the
    /// click in its own coordinates. The first list that claims it marks the event handled, and
    /// groups without a generated container are skipped.
    /// </summary>
    void m_sessions_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      for (int i = 0; i < m_sessions.Items.Count; ++i) {
        ListBoxItem item = m_sessions.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
        if (item == null) continue;
        ContentPresenter cp = FindVisualChild<ContentPresenter>(item) as ContentPresenter;
        DataTemplate template = cp.ContentTemplate;

        ListBox list = template.FindName("List", cp) as ListBox;

          if (findItem(list, e.GetPosition(list))) {
            e.Handled = true;
            return;
          }
        }
    }

    void m_sessions_Loaded(object sender, RoutedEventArgs e) {
      expandHistory();
    }
    
    void RecentSessionCollection_OnRegistryChanged()
    {
      update();
    }

    void HistoryGroupsPane_MouseEnter(object sender, MouseEventArgs e) {
      m_collapseTimer.Stop();
    }

    /// <summary>
    /// BeginInvoke moves the check to the UI thread, and the pin state is read there at tick time.
    /// Pinning before a tick therefore keeps the pane open.
    /// </summary>
    void m_collapseTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
        new VoidDelegate(delegate()
        {
          if (m_btnPin.IsChecked == false)
          {
            Parent.Visibility = Visibility.Collapsed;
            Splitter.Visibility = Visibility.Collapsed;
          }
        }));
    }

    public void interuptCollapse() {
      m_collapseTimer.Stop();
    }

    /// <summary>
    /// Only an unpinned pane starts the countdown.
    /// </summary>
    void HistoryGroupsPane_MouseLeave(object sender, MouseEventArgs e) {
      if (m_btnPin.IsChecked == false)
          startTimer();
    }

    /// <summary>
    /// The offset is 16 and grows by 150 while Parent.Visibility is Visible, giving a left margin
    /// of 166 when shown and 16 when hidden. The groups are rebuilt only on the shown side.
    /// </summary>
    void Parent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
      double delta = 16;
      if (Parent.Visibility == System.Windows.Visibility.Visible) {
          delta += 150;

        update();
      }
        App.Instance.MainFrameWnd.m_bmpNorlalioLogo.Margin = new Thickness(delta, 0, 0, 32);
    }

    /// <summary>
    /// Depth-first: a child is tested, then its whole subtree is searched before its next sibling.
    /// The first match in that order is returned, or null.
    /// </summary>
    childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++) {
        DependencyObject child = VisualTreeHelper.GetChild(obj, i);
        if (child != null && child is childItem)
          return (childItem)child;
        else {
          childItem childOfChild = FindVisualChild<childItem>(child);
          if (childOfChild != null)
            return childOfChild;
        }
      }
      return null;
    }

    void startTimer() {
        m_collapseTimer.Start();
    }
    private void HistoryGroupsPane_LostFocus(object sender, RoutedEventArgs e) {
      if ((m_btnPin.IsChecked == false))
        m_btnPin_Unchecked(null, null);
    }

    /// <summary>
    /// Unpinning saves 0 and starts the countdown at once. Pinning only saves 1 and leaves a
    /// running timer alone, because the elapsed handler checks the pin before collapsing.
    /// </summary>
    private void m_btnPin_Unchecked(object sender, RoutedEventArgs e) {
      startTimer();
      AppSettings.write<int>("Settings", "pinhistory", 0);
    }

    private void m_btnPin_Checked(object sender, RoutedEventArgs e) {
      AppSettings.write<int>("Settings", "pinhistory", 1);
    }

    /// <summary>
    /// Uses the same user fallback and open-session check as findItem, driven by selection instead
    /// of a hit test.
    /// </summary>
    private void m_sessions_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
      if (m_sessions.SelectedValue is SessionInformation) {
        SessionInformation info = m_sessions.SelectedValue as SessionInformation;
        string user = info.UserName;
        if (user == null) { user = AppSettings.read<string>("Startup", "login", ""); }
        if (App.Instance.MainFrameWnd.findSession(info.Server, user, true) == null)
        {
          App.Instance.ShowLogin(info.Type, info.Server);
        }
      }
    }

    private void m_btnClear_Click(object sender, RoutedEventArgs e) {
      m_clearMenu.PlacementTarget = this;
      m_clearMenu.IsOpen = true;
      this.Focus();
    }

    MenuItem buildMenuItem(string text, int id) {
      MenuItem m = new MenuItem();
      m.Header = text;
      m.Tag = id;
      m.Click += new RoutedEventHandler(item_Click);
      return m;
    }

    void item_Click(object sender, RoutedEventArgs e) {
      if (sender is MenuItem) {
        object tag = ((MenuItem)sender).Tag;
        if (tag == null)
          return;
        switch ((int)tag) {
          case 0:
            break;
          case 1:
            break;
          default:
            break;
        }
      }
    }

    //used.
    private void clearHistory_Click(object sender, RoutedEventArgs e) {
      // The clear runs only on a Yes answer; focus returns to the pane either way.
      if (App.MessageBox("Are you sure to delete all History entries?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
        clearHistory();
      }
      this.Focus();
    }

    //used.
    private void clearGroups_Click(object sender, RoutedEventArgs e) {
      if (App.MessageBox("Are you sure to delete all groups in the Favorites?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
        clearGroups();
      }
      this.Focus();
    }

    //used.
    private void clearAll_Click(object sender, RoutedEventArgs e) {
      if (App.MessageBox("Are you sure to delete all entries in the Favorites?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
        clearAll();
      }
      this.Focus();
    }

    /// <summary>
    /// Blanks Box1 to Box19 and MC1 to MC19 under the Startup key rather than deleting them. A
    /// failed Box write is reported and the loop goes on, while MC failures are ignored. If the key
    /// cannot be opened for writing, nothing happens and update is not called.
    /// </summary>
    void clearHistory() {
      RegistryKey reg;
      reg = Registry.CurrentUser;
      reg = reg.OpenSubKey(String.Format("{0}\\Startup", AppSettings.RegistryRoot), true);
      if (reg != null) {
        for (int i = 1; i < 20; i++)
          try {
            reg.SetValue(String.Format("Box{0}", i), "");
          }
          catch (Exception e) {
            App.MessageBox(e.Message);
          }
        for (int i = 1; i < 20; i++)
          try {
            reg.SetValue(String.Format("MC{0}", i), "");
          }
          catch (Exception) {
          }
        reg.Close();
        update();
      }

    }

    /// <summary>
    /// Deletes every value under boxmap one by one, ignoring individual failures, then rebuilds the
    /// groups.
    /// </summary>
    void clearGroups() {
      RegistryKey reg;
      reg = Registry.CurrentUser;
      reg = reg.OpenSubKey(String.Format("{0}\\boxmap", AppSettings.RegistryRoot), true);
      if (reg != null) {
        string[] names = reg.GetValueNames();
        foreach (string name in names)
          try {
            reg.DeleteValue(name);
          }
          catch (Exception) {
          }
        reg.Close();
        update();
      }
    }

    /// <summary>
    /// History is cleared before groups, and each step calls update on its own.
    /// </summary>
    void clearAll() {
      clearHistory();
      clearGroups();
    }

    /// <summary>
    /// ShowDialog blocks until the dialog closes; the groups are rebuilt whatever the result.
    /// </summary>
    void addGroup_Click(object sender, RoutedEventArgs e) {
      AddGroupDialog d = new AddGroupDialog();
      d.Owner = App.Instance.MainFrameWnd;
      d.ShowDialog();

      update();
    }

    void HistoryGroupsPane_Loaded(object sender, RoutedEventArgs e) {
    }

    /// <summary>
    /// A missing container counts as closed; otherwise the templated Expander's state is read.
    /// </summary>
    bool IsExpanderOpen(ListBoxItem item) {
      if (item == null)
        return false;
      ContentPresenter cp = FindVisualChild<ContentPresenter>(item);
      DataTemplate template = cp.ContentTemplate;
      Expander expander = template.FindName("Expander", cp) as Expander;
      return expander.IsExpanded;
    }

    void ExpandGroup(ListBoxItem item) {
      if (item == null)
        return;
      ContentPresenter cp = FindVisualChild<ContentPresenter>(item);
      DataTemplate template = cp.ContentTemplate;
      Expander expander = template.FindName("Expander", cp) as Expander;
      expander.IsExpanded = true;
    }

    /// <summary>
    /// Saves the names of groups with open expanders, then rebuilds and rebinds the collection. A
    /// later dispatcher pass reopens groups by name, so a group whose name changed or vanished
    /// comes back closed.
    /// </summary>
    internal void update() {

      List<string> open = new List<string>();
      for (int i = 0; i < m_sessions.Items.Count; ++i) {
        ListBoxItem lbitem = m_sessions.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
        if (lbitem != null) {
          if (IsExpanderOpen(lbitem))
            open.Add(((HistoryGroup)m_sessions.Items[i]).Name);
        }
      }
      m_historyGroups = HistoryGroups.get();
      m_sessions.ItemsSource = m_historyGroups;
      // Deferred so that containers are looked up in a later dispatcher pass instead of straight
      // after the rebind.
      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() => {
        for (int i = 0; i < m_sessions.Items.Count; ++i) {
          if (open.Contains(((HistoryGroup)m_sessions.Items[i]).Name)) {
            ListBoxItem item = m_sessions.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
            ExpandGroup(item);
          }
        }
        if (m_sessions.Items.Count > 0) {
          if (m_firstTime) {
            expandGroup("History");
            m_firstTime = false;
          }
        }
      }));

      // Runs straight away, before the deferred pass, and acts only on whatever container exists
      // at index 0 at that moment.
      expandGroup("Active");
    }

    private void MenuItem_Click(object sender, RoutedEventArgs e) {

    }
  }


  public class HistoryGroup {
    public string Name {
      get;
      set;
    }

    public RecentSessionCollection Items {
      get;
      set;
    }
  }
  /// <summary>
  /// Active always comes first, even when empty. History follows only if it holds at least one of
  /// up to 50 recent sessions. The mini-map groups come last in the SortedList's key order, each
  /// keeping the order of MiniMapItems.get.
  /// </summary>
  public class HistoryGroups : ObservableCollection<HistoryGroup> {
    //return an array of historygroups
    public static HistoryGroups get() {
      HistoryGroups hgs = new HistoryGroups();

      HistoryGroup hg = new HistoryGroup();
      hg.Name = "Active";
      hg.Items = new RecentSessionCollection();
      foreach (SessionInformation si in App.Instance.MainFrameWnd.ActiveSessions) {
        hg.Items.Add(si);
      }
      hgs.Add(hg);

      hg = new HistoryGroup();
      hg.Name = "History";
      hg.Items = RecentSessionCollection.getRecentSessions(50);
      if (hg.Items.Count > 0)
        hgs.Add(hg);

      SortedList<string, HistoryGroup> groups = new SortedList<string, HistoryGroup>();
      foreach (MiniMapItem item in MiniMapItems.get()) {
        if (groups.ContainsKey(item.Group)) {
          hg = groups[item.Group];
        }
        else {
          hg = new HistoryGroup();
          hg.Name = item.Group;
          hg.Items = new RecentSessionCollection();
          groups.Add(hg.Name, hg);
        }
        hg.Items.Add(makeSessionInfo(item));
      }

      foreach (HistoryGroup history in groups.Values) hgs.Add(history);
      return hgs;
    }

    /// <summary>
    /// Each mini-map entry becomes a Box-mode session for its address, with its name as the
    /// description.
    /// </summary>
    static SessionInformation makeSessionInfo(MiniMapItem i) {
      SessionInformation si = new SessionInformation(0u, i.Address, SessionMode.Box);

      si.Desc = i.Name;

      return si;
    }
  }
}
