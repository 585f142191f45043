/*
 * Shows one directory node as a list of its child nodes, each with an icon, plus a panel of action
 * buttons: buttons built from the node's action entries, followed by fixed New, Delete and Edit
 * buttons. The constructor stores the host's callbacks and loads the node, and load() fills both
 * the list and the panel. Create and delete work through the callbacks or through commands sent
 * via the config client, then refresh and navigate back to this node. getNavigation builds toggle
 * buttons from the node's parent level using the styles that init() stores, so init must run first
 * for those buttons to be styled.
 */
namespace melleVan.Controls {
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using melleVan.Core.ConfigWS;
    
    /// <summary>
    /// Pairs a display label and an image path with the config entry it stands for; ToString
    /// returns the label, so anything that renders the item as plain text shows that label.
    /// </summary>
    public class ConfigNGDirectoryEntry {

        public string Text { get; set; }
        public string Image { get; set; } 
        public ConfigWSEntry Entry { get; set; }

        /// <summary>
        /// Leaves the image path empty.
        /// </summary>
        public ConfigNGDirectoryEntry(String n, ConfigWSEntry e) : this(n, e, string.Empty) {
            
        }
        public ConfigNGDirectoryEntry(String n, ConfigWSEntry e, string i) {
            this.Text = n;
            this.Image = i;
            this.Entry = e;
        }

        public override string ToString() {
            return this.Text;
        }
    }

    /// <summary>
    /// An observable collection, so the bound list sees the Clear and Add calls that load makes on
    /// later reloads.
    /// </summary>
    public class ConfigNGDirectoryEntries : System.Collections.ObjectModel.ObservableCollection<ConfigNGDirectoryEntry> {

    }

    /// <summary>
    /// Interaction logic for ConfigNGDirNodeView.xaml
    /// </summary>
    public partial class ConfigNGDirNodeView : System.Windows.Controls.UserControl, IConfigNGPage {
        
        /// <summary>
        /// The node on display; Entry, Path and Title all read from it.
        /// </summary>
        private ConfigWSDirNode m_dirNode;
        private ConfigNGElementClicked m_callback;
        private ConfigWSRefreshAllCallback m_refreshCB;
        private ConfigWSNavigateCallback m_navCB;
        /// <summary>
        /// Created on the first load and reused after that; a clearing reload empties it rather
        /// than replacing it, so the list keeps the same ItemsSource.
        /// </summary>
        private ConfigNGDirectoryEntries m_entries;
        private OnRequestNewRepoNode m_createCB;
        private OnRequestLock m_lockCB;
        private OnSetModified m_modifiedCB;
        private VoidDelegate m_hideButtonsCB;
        private melleVan.Core.ConfigClient m_cfgClient;

        /// <summary>
        /// Set only by init; navigation buttons built before init get no style.
        /// </summary>
        private System.Windows.Style m_btnNavStyle;
        private System.Windows.Style m_btnSubNavStyle;

        /// <summary>
        /// New stays clickable as constructed, while setClickable switches Delete and Edit with the
        /// list selection.
        /// </summary>
        private ConfigNGClickable m_new;
        private ConfigNGClickable m_delete;
        private ConfigNGClickable m_edit;
        /// <summary>
        /// Buttons that load created from ACTION entries, kept so that a clearing reload can remove
        /// exactly these from the panel and leave New, Delete and Edit in place.
        /// </summary>
        private List<ConfigNGClickable> m_entryActions = new List<ConfigNGClickable>();

        #region IConfigNGPage implementation
        public ConfigWSEntry Entry {
            get {
                return m_dirNode;
            }
        }

        public string Path {
            get {
                return this.m_dirNode.Path;
            }
        }
        public string Title {
            get {
                return this.m_dirNode.Label;
            }
        }
        public List<string> getSiblingPaths() {
            throw new NotImplementedException("Should not be required!");
        }
        #endregion

        /// <summary>
        /// load runs before New, Delete and Edit are added, so entry action buttons come first in
        /// the panel; after a clearing reload the new entry actions are appended after the three
        /// fixed buttons.
        /// </summary>
        public ConfigNGDirNodeView(ConfigWSDirNode dir, ConfigNGElementClicked cb, ConfigWSRefreshAllCallback refreshCB, ConfigWSNavigateCallback navigateCB, OnRequestNewRepoNode createCB, OnRequestLock lockCB, OnSetModified modifiedCB, VoidDelegate hideButtonsCB, melleVan.Core.ConfigClient comObj) {
            this.InitializeComponent();
            this.m_dirNode = dir;
            this.m_callback = cb;
            this.m_refreshCB = refreshCB;
            this.m_navCB = navigateCB;
            this.m_cfgClient = comObj;
            this.m_createCB = createCB;
            this.m_lockCB = lockCB;
            this.m_modifiedCB = modifiedCB;
            this.m_hideButtonsCB = hideButtonsCB;
            this.load(dir);
            this.m_directoryEntries.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            this.m_directoryEntries.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.m_directoryEntries_MouseDoubleClick);
            this.m_directoryEntries.SelectionChanged += m_directoryEntries_SelectionChanged;
            // add items to the bottom panel
            this.m_new = new ConfigNGClickable("New...", new ConfigNGElementClicked(this.createClick));
            this.m_delete = new ConfigNGClickable("Delete...", new ConfigNGElementClicked(this.deleteClick));
            this.m_edit = new ConfigNGClickable("Edit...", new ConfigNGElementClicked(this.editClick));
            // Nothing is selected yet, so Delete and Edit start disabled.
            this.setClickable(false);
            this.addAction(m_new);
            this.addAction(m_delete);
            this.addAction(m_edit);
        }

        private void setClickable(bool clickable) {
            m_delete.CanClick = clickable;
            m_edit.CanClick = clickable;
        }

        /// <summary>
        /// The hide-buttons callback is not among these, so it keeps the value given to the
        /// constructor.
        /// </summary>
        public void setCallbacks(ConfigNGElementClicked cb, ConfigWSRefreshAllCallback refreshCB, ConfigWSNavigateCallback navigateCB, OnRequestNewRepoNode createCB, OnSetModified modifiedCB, OnRequestLock lockCB) {
            m_callback = cb;
            m_refreshCB = refreshCB;
            m_navCB = navigateCB;
            m_createCB = createCB;
            m_lockCB = lockCB;
            m_modifiedCB = modifiedCB;
        }

        /// <summary>
        /// An entry counts as committed unless its "state" bits include 4 (pending delete) or 8
        /// (pending add); for example state 8 or 12 gives false, and state 0 or 2 gives true, as
        /// does a missing attribute.
        /// </summary>
        private bool isEntryCommited(ConfigWSEntry entry) {
            if (entry.hasAttribute("state") == false) return true;

            int uncommitedMask = System.Convert.ToInt32(entry.getAttribute("state"));
            if ((uncommitedMask & 4) != 0) {
                // has delete
                return false;
            }
            else if ((uncommitedMask & 8) != 0) {
                // has add
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only SelectedItem, the first selected item, is checked, so with several items selected
        /// the buttons follow that one alone, while Delete still acts on the whole selection.
        /// </summary>
        private void m_directoryEntries_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            bool clickable = false;
            if (m_directoryEntries.SelectedItem != null) {
                ConfigNGDirectoryEntry entry = (m_directoryEntries.SelectedItem as ConfigNGDirectoryEntry);
                if (isEntryCommited(entry.Entry)) clickable = true;
            } else {
                clickable = false;
            }
            this.setClickable(clickable);
        }

        /// <summary>
        /// A double-click does the same as the Edit button.
        /// </summary>
        private void m_directoryEntries_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.editEntry();
        }

        /// <summary>
        /// The create callback receives this directory's path and reports whether anything changed;
        /// only on a change does the view refresh, mark itself modified and hide the buttons. The
        /// entry argument is not used.
        /// </summary>
        private void createClick(ConfigWSEntry entry) {
            if (m_createCB != null) {
                bool changes = m_createCB(m_dirNode.Path);
                if (changes) {
                    refreshView();
                    m_modifiedCB(true);
                    m_hideButtonsCB();
                }
            }
        }

        private void editClick(ConfigWSEntry enull) {
            this.editEntry();
        }
        
        /// <summary>
        /// Asks once with the selection count, sends one remove command per selected entry, and
        /// then marks modified, refreshes and hides the buttons a single time, whatever each
        /// command returned.
        /// </summary>
        private void deleteClick(ConfigWSEntry enull) {

            if (m_directoryEntries.SelectedItems.Count == 0) return;

            System.Windows.MessageBoxResult result = App.MessageBox(string.Format("Do you really want to delete {0} object(s)", m_directoryEntries.SelectedItems.Count), System.Windows.MessageBoxButton.YesNo);
            
            if (result == System.Windows.MessageBoxResult.No) return;

            // delete all entried selected
            ConfigNGDirectoryEntry cngEntry = null;
            ConfigWSEntry entry = null;

            List<ConfigWSEntry> deleteEntries = new List<ConfigWSEntry>();
            foreach (var item in m_directoryEntries.SelectedItems) {
                cngEntry = item as ConfigNGDirectoryEntry;
                entry = cngEntry.Entry;
                deleteEntry(entry);
            }
            m_modifiedCB(true);
            refreshView();
            m_hideButtonsCB();
        }

        /// <summary>
        /// Only NODE entries are removed; other types return without a command. The path is split
        /// after its last slash, so "/a/b/c" gives path "/a/b/" and name "c", and a path with no
        /// slash gives an empty path and the whole string as name. A lock is requested on this
        /// directory before each command.
        /// </summary>
        private void deleteEntry(ConfigWSEntry entry) {
            if (entry == null || entry.Type != ConfigWSEntry.ConfigWSEntryType.NODE) return;

            string action = string.Empty;
            string path = ((ConfigWSNode)entry).Path;
            string name = string.Empty; // new path to be set in the webservice call
            int lastIndex = path.LastIndexOf("/")+1;
            name = path.Substring(lastIndex);
            path = path.Substring(0, lastIndex);
            if (m_lockCB != null) m_lockCB(m_dirNode.Path);

            if (executeAction( string.Format("removenode {0} {1}", path, name)))
            {
            }

        }

        /// <summary>
        /// Passes the first selected item's entry to the element-clicked callback.
        /// </summary>
        private void editEntry() {

            if (m_directoryEntries.SelectedItem != null) {
                ConfigNGDirectoryEntry entry = (m_directoryEntries.SelectedItem as ConfigNGDirectoryEntry);
                if (entry != null) {
                    m_callback(entry.Entry);
                } else {
                }
            }
        }

        /// <summary>
        /// The refresh callback runs first, then navigation goes to this node's full key so the
        /// same directory is shown again after the refresh.
        /// </summary>
        private void refreshView() {
            if (m_refreshCB != null) m_refreshCB();
            if (m_navCB != null) m_navCB(m_dirNode.FullKey);
        }

        /// <summary>
        /// Sends the command to the Control service. It returns false only when the call itself
        /// fails; a nonzero error code shows the message but still returns true.
        /// </summary>
        public bool executeAction(string action) {
            int error = 0;
            string message = string.Empty;
            string reload = string.Empty;
            if (!m_cfgClient.Command(action, ref error, ref message, melleVan.Core.ServiceType.Control)) {
                App.MessageBox(string.Format("Error executing command! \n {0}", message));
                return false;
            } else {
                if (error != 0) {
                    App.MessageBox(message);
                }
                return true;
            }
        }

        /// <summary>
        /// Clears previous content before loading.
        /// </summary>
        public void load(ConfigWSContainer dir) {
            load(dir, true);
        }

        /// <summary>
        /// A null container is ignored. With clear false, entries and action buttons are appended
        /// to what is already shown.
        /// </summary>
        public void load(ConfigWSContainer dir, bool clear) {
            if (dir == null) return;
            if (m_entries == null) m_entries = new ConfigNGDirectoryEntries();
            else if (clear) {
                m_entries.Clear();
                foreach (ConfigNGClickable a in m_entryActions) this.m_actionPanel.Children.Remove(a);
                m_entryActions.Clear();
            }

            // At level 1 the view recurses into the first child, so the header and list come from
            // that child. If the child is not a dir node, the cast gives null and the recursive
            // load returns, leaving the view as already cleared.
            if (dir.hasAttribute("level")) {
                int level = System.Convert.ToInt32(dir.getAttribute("level"));
                if (level == 1) {
                    // skip the first dirnode which would only display the header
                    // take the child dirnode as the title holder of the window
                    load(dir.GetEntry(0) as ConfigWSDirNode);
                    return;
                }
            }
            this.m_headerText.Text = dir.Label;
            ConfigWSEntry entry = null;

            for (int i = 0; i < dir.EntriesCount; i++) {
                entry = dir.GetEntry(i);
                string image = string.Empty;
                string modifyMarker = string.Empty;
                // An icon is worked out only for entries that carry a "module" attribute. Only the
                // last path segment is matched, so "x/y/motds" becomes "motds" and maps to
                // "message". A slash at index 0 is not stripped, because the test is index > 0.
                if (entry.hasAttribute("module")) {
                    string module = entry.getAttribute("module");
                    int index = module.LastIndexOf("/");
                    if (index > 0) {
                        module = module.Substring(index + 1);
                    }
                    switch (module) {
                        case "motds":
                            image = "message";
                            break;
                        case "regchecks":
                            image = "configuration";
                            break;
                        case "polbitmaps":
                            image = "camera";
                            break;
                        case "pfwrules":
                            image = "fw";
                            break;
                        default:
                            break;
                    }
                    // Bit 4 is tested after bit 8, so it wins: state 12 gives "_delete". For
                    // example, module "motds" with state 8 produces "../Images/message_add.png".
                    // Any marked entry also reports the view as modified.
                    if (entry.hasAttribute("state")) {
                        bool modified = false;
                        int uncommitedMask = System.Convert.ToInt32(entry.getAttribute("state"));
                        if ((uncommitedMask & 8) != 0) {
                            modified = true;
                            modifyMarker = "_add";
                        }
                        if ((uncommitedMask & 4) != 0) {
                            modified = true;
                            modifyMarker = "_delete";
                        }
                        if (modified) {
                            this.m_modifiedCB(true);
                        }
                    }
                    image = String.Format("../Images/{0}{1}.png", image, modifyMarker);
                }

                // Child dir nodes are left out of the list, nodes become list items, actions
                // become panel buttons, and any other type is ignored.
                switch (entry.Type) {
                    case ConfigWSEntry.ConfigWSEntryType.DIRNODE: // directory nodes are skipped
                        break;
                    case ConfigWSEntry.ConfigWSEntryType.NODE:
                        m_entries.Add(new ConfigNGDirectoryEntry(entry.Label, entry, image));
                        break;
                    case ConfigWSEntry.ConfigWSEntryType.ACTION:
                        // The helper builds the button and wires it to the element-clicked
                        // callback; the 5-unit side margins set these apart from the fixed
                        // buttons' 15-unit right margin.
                        ConfigNGClickable clk = ConfigNGHelper.create(entry, entry.Label, m_callback);
                        clk.Margin = new System.Windows.Thickness(5.0,0.0,5.0,0.0);
                        this.m_actionPanel.Children.Add(clk);
                        m_entryActions.Add(clk);
                        break;
                }
            }
            // Reassigns the same collection on each load.
            m_directoryEntries.ItemsSource = m_entries;
        }

        public void addAction(ConfigNGClickable action){
            action.Margin = new System.Windows.Thickness(0.0,0.0,15.0,0.0);
            this.m_actionPanel.Children.Add(action);
        }

        #region IConfigNGPage Implementation
        /// <summary>
        /// Siblings come from the parent when it is a SUPERNODE, or from the grandparent when the
        /// parent is a DIRNODE. Any other parent type breaks into the debugger with parent still
        /// null. Every button's Click goes to the given handler.
        /// </summary>
        public List<ToggleButton> getNavigation(NavigationButtonHandler handler) {
            List<ToggleButton> buttons = new List<ToggleButton>();
            ConfigWSContainer parent = null;
            if (this.Entry.ParentEntry.Type == ConfigWSEntry.ConfigWSEntryType.SUPERNODE) {
                parent = this.Entry.ParentEntry;
            } else if (this.Entry.ParentEntry.Type == ConfigWSEntry.ConfigWSEntryType.DIRNODE) {
                parent = this.Entry.ParentEntry.ParentEntry;
            } else {
                System.Diagnostics.Debugger.Break();
            }
            buildNavigation(buttons, parent);

            foreach (ToggleButton tbtn in buttons) {
                tbtn.Click += new System.Windows.RoutedEventHandler(handler.Invoke);
            }
            return buttons;
        }

        /// <summary>
        /// Preserves entry order and skips disabled entries. A NODE gives one main button; a
        /// DIRNODE gives a main button for itself followed by one sub-navigation button for each
        /// child that is a dir node. Other types add nothing.
        /// </summary>
        private void buildNavigation(List<ToggleButton> list, ConfigWSContainer parent) {            
            for (int i = 0; i < parent.EntriesCount; i++) {
                ConfigWSEntry entry = parent.GetEntry(i);
                if ( entry.Disabled ) { // disabled function not to be shown
                } else if (entry.Type == ConfigWSEntry.ConfigWSEntryType.NODE) {
                    NavigationBarMenuPropertyToggleButton btn = new NavigationBarMenuPropertyToggleButton();
                    string tmp = ((ConfigWSNode)entry).Label;
                    // Labels longer than 16 characters that contain a space get a line break after
                    // every space; for example "Registry Check Settings" (23 characters) is shown
                    // on three lines.
                    if (tmp.Length > 16 && tmp.Contains(" ")) {
                        tmp = tmp.Replace(" ", " \n");
                    }
                    if (entry.hasAttribute("linked")) {
                        string linked = entry.getAttribute("linked");
                        btn.SettingsContent = linked;
                    }
                    // A hidden button is still added to the list, just collapsed.
                    if (entry.hasAttribute("hidden")) {
                        if(entry.getAttribute("hidden") == "1") {
                            btn.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    btn.Content = tmp;
                    btn.Tag = entry;
                    btn.Style = m_btnNavStyle;
                    list.Add(btn);
                } else if (entry.Type == ConfigWSEntry.ConfigWSEntryType.DIRNODE) {
                    ConfigWSDirNode dn = entry as ConfigWSDirNode;

                    NavigationBarMenuPropertyToggleButton dir = new NavigationBarMenuPropertyToggleButton();
                    dir.Content = dn.Label;
                    dir.Tag = entry;
                    dir.Style = m_btnNavStyle;
                    list.Add(dir);

                    for (int j = 0; j < dn.EntriesCount; j++) {
                        ConfigWSDirNode child = dn.GetEntry(j) as ConfigWSDirNode;
                        if ( child == null) continue;
                        ToggleButton btn = new ToggleButton();
                        string tmp = child.Label;
                        // Removes this fixed prefix from child labels so the sub-buttons stay
                        // short.
                        tmp = tmp.Replace("Access Control Service ","");
                        btn.Content = tmp;
                        btn.Tag = child;
                        btn.Style = m_btnSubNavStyle;
                        list.Add(btn);
                    }
                } else {
                }
            }
        }

        /// <summary>
        /// Stores the styles that buildNavigation uses, then reloads. update reloads without
        /// touching the styles. A non-dir entry casts to null and load ignores it.
        /// </summary>
        public void init(ConfigWSEntry entry, System.Windows.Style NavBtn, System.Windows.Style SubNavBtn) {
            m_btnNavStyle = NavBtn;
            m_btnSubNavStyle = SubNavBtn;
            m_dirNode = entry as ConfigWSDirNode;
            this.load(m_dirNode);
        }
        public void update(ConfigWSEntry entry) {
            m_dirNode = entry as ConfigWSDirNode;
            this.load(m_dirNode);
        }
        /// <summary>
        /// Nothing to undo or release here.
        /// </summary>
        public void cancel() {
        }
        public void close() {
        }
        #endregion
    }
}
