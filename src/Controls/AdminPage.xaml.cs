/*
 * Displays admin data in a single tree that can be re-rooted by one of four orderings, each
 * pairing a collection held by the page with a HierarchicalDataTemplate looked up by key in the
 * page resources. TreeOrderChanged swaps the template and source, while right-click and
 * double-click handlers on tree items pass the clicked item or its data to the module. Module must
 * be assigned before either handler fires, since both read its Connected flag first.
 */
using System.Windows;
using System.Windows.Controls;
using melleVan.Core;
using System.Windows.Input;

namespace melleVan.Controls
{
    /// <summary>
    /// Selects which collection and template TreeOrderChanged binds to the tree.
    /// </summary>
    public enum AdminTreeOrders
    {
        Admin,
        Hierachy,
        Role,
        Level
    }


    /// <summary>
    /// Interaction logic for AdminPage.xaml
    /// </summary>
    public partial class AdminPage : UserControl
    {
        private MCAdminModul m_module;

        #region PARTS
        internal TreeListView m_adminTree;
        #endregion

        public AdminList Admins { get { return m_admins; } }
        public AdminRangeList Ranges { get { return m_ranges; } }
        public AdminRoleList Roles { get { return m_roles; } }
        public AdminLevelList Levels { get { return m_levels; } }
        public MCAdminModul Module { get { return m_module; } set { m_module = value; } }

        protected AdminList m_admins = new AdminList();
        protected AdminRoleList m_roles = new AdminRoleList();
        protected AdminLevelList m_levels = new AdminLevelList();
        protected AdminRangeList m_ranges = new AdminRangeList();

        protected AdminTreeOrders m_lastTreeOrder = AdminTreeOrders.Admin;

        public AdminPage()
        {
            InitializeComponent();
        }

        public void TreeOrderChanged(AdminTreeOrders order)
        {
            // The order is kept even when m_adminTree is still null, but nothing is bound until a
            // later call finds the tree.
            m_lastTreeOrder = order;

            if (m_adminTree == null) return;

            // Clearing the source first means the new template is set while the tree has no items.
            m_adminTree.ItemsSource = null;

            switch (m_lastTreeOrder)
            {
                case AdminTreeOrders.Admin:
                    // If the key is missing or not a HierarchicalDataTemplate, the as-cast yields
                    // null and the tree gets no item template.
                    m_adminTree.ItemTemplate = (System.Windows.DataTemplate)(this.Resources["AdminTemplate"] as HierarchicalDataTemplate); 
                    m_adminTree.ItemsSource = Admins;
                    break;
                case AdminTreeOrders.Hierachy:
                    m_adminTree.ItemTemplate = (System.Windows.DataTemplate)(this.Resources["AdminRangeTemplate"] as HierarchicalDataTemplate);
                    m_adminTree.ItemsSource = Ranges;
                    break;
                case AdminTreeOrders.Role:
	                m_adminTree.ItemTemplate = (System.Windows.DataTemplate)(this.Resources["AdminRoleTemplate"] as HierarchicalDataTemplate);
                    m_adminTree.ItemsSource = Roles;
                    break;
                case AdminTreeOrders.Level:
	                m_adminTree.ItemTemplate = (System.Windows.DataTemplate)(this.Resources["AdminLevelTemplate"] as HierarchicalDataTemplate);
                    m_adminTree.ItemsSource = Levels;
                    break;
            }

            m_adminTree.InvalidateVisual();
        }

        private void m_treeRightDown(object sender, MouseButtonEventArgs e)
        {            
            if (!m_module.Connected) return;            
            // Only events raised by a TreeViewItem reach the module, so clicks routed from other
            // elements are ignored.
            if (!(sender is TreeViewItem)) return;

            m_module.CreateContextMenu((TreeViewItem)sender);
        }

        private void m_treeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!m_module.Connected) return;
            if (!(sender is TreeViewItem)) return;

            object data = ((TreeViewItem)sender).DataContext;

            if (data is Admin)
            {
                // An admin with a single instance is edited through that instance and the event is
                // marked handled; otherwise nothing happens and the event keeps routing.
                if (((Admin)data).IsSingleInstance)
                {
                    m_module.DoAdminAction(((Admin)data).GetFirstInstance, AdminAction.Edit);
                    e.Handled = true;
                }
                else
                {
                }
            }
            else if (data is AdminInstance)
            {
                m_module.DoAdminAction((AdminInstance)data, AdminAction.Edit);
                e.Handled = true;
            }
        }
    }
}
