using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace melleVan.Controls
{
    /// <summary>
    /// Interaktionslogik für MasterApplianceList.xaml
    /// </summary>
    public partial class MasterApplianceList 
    {
        private List<ApplianceInfo> m_appliances = new List<ApplianceInfo>();
        private List<ApplianceInfo> m_externals = new List<ApplianceInfo>();

        public MasterApplianceList()
        {
            InitializeComponent();
            m_lbAppliances.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ApplianceList_DragAndDrop);
            m_externalServerList.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ApplianceList_DragAndDrop);

        }


        private void ApplianceList_DragAndDrop(object sender, MouseButtonEventArgs e)
        {
            ListBox parent = sender as ListBox;
            if (parent == null) return;
            Point pt = e.GetPosition(parent); // The position of the inner grid or stackpanel is getting registered rather than the listbox position, thats why we use that method InputHitTest and get the Position of the relative to the whole list box.
            UIElement element = parent.InputHitTest(pt) as UIElement;
            object data = DependencyProperty.UnsetValue;

            // ListViewItem is not the actual item that is being clicked on, so has to use VisualTreeHelper to sniff out the ListViewItem.
            if (element != null)
            {
                while (data == DependencyProperty.UnsetValue)
                {
                    data = parent.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                        element = VisualTreeHelper.GetParent(element) as UIElement;

                    if (element == parent)
                        break;

                }

            }

            if (data != null && data != DependencyProperty.UnsetValue)
            {
                DragDrop.DoDragDrop(m_lbAppliances,
                                                     new DataObject(typeof(ApplianceInfo), data), DragDropEffects.Move);

            }
        }

        public void SetMasterName(string name)
        {
            m_txtMasterName.Text = name;
        }
        /// <summary>
        /// setup the listbox with appliances
        /// </summary>
        /// <param name="applianceInfos">a list with appliances</param>
        public void SetBoxes(List<ApplianceInfo> applianceInfos)
        {
            m_appliances.Clear();
            m_externals.Clear();
            foreach (var app in applianceInfos)
            {
                if (app.IsExternal)
                    m_externals.Add(app);
                else
                    m_appliances.Add(app);
            }

            m_lbAppliances.ItemsSource = new ObservableCollection<ApplianceInfo>(m_appliances);
            m_externalServerList.ItemsSource = new ObservableCollection<ApplianceInfo>(m_externals);
            m_externalControl.Visibility = (m_externals.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ListSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(IsInitialized)
                m_externalServerList.MaxHeight = ActualHeight / 3.0;
        }
    }
}
