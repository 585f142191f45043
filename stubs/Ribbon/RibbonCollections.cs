/*
 * Stand-in for the ribbon library's collections of tabs, panels and items. Adding an element hands
 * it its parent, and every change asks the ribbon to lay itself out again.
 */
using System.Collections.ObjectModel;

namespace System.Windows.Forms
{
    public abstract class RibbonCollection<T> : Collection<T> where T : class
    {
        protected abstract void Attach(T element, bool attach);
        protected abstract Ribbon OwnerRibbon { get; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Attach(item, true);
            Changed();
        }

        protected override void SetItem(int index, T item)
        {
            Attach(this[index], false);
            base.SetItem(index, item);
            Attach(item, true);
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            Attach(this[index], false);
            base.RemoveItem(index);
            Changed();
        }

        protected override void ClearItems()
        {
            foreach (T element in this)
                Attach(element, false);
            base.ClearItems();
            Changed();
        }

        private void Changed()
        {
            if (OwnerRibbon != null)
                OwnerRibbon.OnRegionsChanged();
        }
    }

    public class RibbonTabCollection : RibbonCollection<RibbonTab>
    {
        private readonly Ribbon _owner;

        public RibbonTabCollection(Ribbon owner)
        {
            _owner = owner;
        }

        protected override Ribbon OwnerRibbon { get { return _owner; } }

        protected override void Attach(RibbonTab tab, bool attach)
        {
            tab.Owner = attach ? _owner : null;
            if (attach && _owner.ActiveTab == null)
                _owner.ActiveTab = tab;
            else if (!attach && _owner.ActiveTab == tab)
                _owner.ActiveTab = null;
        }
    }

    public class RibbonPanelCollection : RibbonCollection<RibbonPanel>
    {
        private readonly RibbonTab _owner;

        public RibbonPanelCollection(RibbonTab owner)
        {
            _owner = owner;
        }

        protected override Ribbon OwnerRibbon { get { return _owner.Owner; } }

        protected override void Attach(RibbonPanel panel, bool attach)
        {
            panel.OwnerTab = attach ? _owner : null;
        }
    }

    /// <summary>
    /// Items of a panel, or drop-down items of an item; a collection made with no parent only
    /// holds items and leaves their parent as it is.
    /// </summary>
    public class RibbonItemCollection : RibbonCollection<RibbonItem>
    {
        private readonly RibbonPanel _ownerPanel;
        private readonly RibbonItem _ownerItem;

        public RibbonItemCollection()
        {
        }

        public RibbonItemCollection(RibbonPanel ownerPanel)
        {
            _ownerPanel = ownerPanel;
        }

        public RibbonItemCollection(RibbonItem ownerItem)
        {
            _ownerItem = ownerItem;
        }

        protected override Ribbon OwnerRibbon
        {
            get
            {
                if (_ownerPanel != null) return _ownerPanel.Owner;
                return null;
            }
        }

        protected override void Attach(RibbonItem item, bool attach)
        {
            if (_ownerPanel == null && _ownerItem == null)
                return;
            item.SetParent(attach ? _ownerPanel : null, attach ? _ownerItem : null);
        }
    }
}
