/*
 * Holds admin-account tree rows as bindable objects with overridable column texts, icons and child
 * lists, and runs a reload sweep over a row list. SetVerifyForReload flags every row as pending,
 * the reload calls SetVerifiedByReload on each row it confirms, and RemoveUnverifiedAfterReload
 * then drops rows still pending and calls their RemoveThis hook.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;


namespace melleVan.Core
{
  public class AdminDataList : ObservableCollection<AdminDataBase>
  {
    /// <summary>
    /// Marks every row as pending, so each must be confirmed again before
    /// RemoveUnverifiedAfterReload runs.
    /// </summary>
    public void SetVerifyForReload()
    {
      foreach(AdminDataBase item in this)
      {
        item.VerifyReload();
      }
    }


    public void RemoveUnverifiedAfterReload()
    {
      // Rows are gathered first and removed in a second loop, because removing from the collection
      // while enumerating it throws.
      AdminDataList removeList = new AdminDataList();

      foreach (AdminDataBase item in this)
      {
        if (item.DidVerifyByReload == false)
          removeList.Add(item);
      }

      foreach (AdminDataBase item in removeList)
      {
        Remove(item);
        // The row leaves the list before its own cleanup hook runs.
        item.RemoveThis();
      }
    }
  }


  public class AdminDataBase : INotifyPropertyChanged
  {
    /// <summary>
    /// Every row without children returns this one shared instance, so it has to stay empty.
    /// </summary>
    public static AdminDataList m_emptyDummyList = new AdminDataList();

    public static Thickness m_bigMargin = new Thickness(0.0, 5, 0.0, 0.0);

    public static Thickness m_noMargin = new Thickness(0.0);


    protected MCAdminModul m_parentModule;
    protected bool         m_verifyAfterReload = false;
    protected bool         m_isExpanded = false;
    protected bool         m_isSelected = false;


    public AdminDataBase(MCAdminModul parentModule)
    {
      m_parentModule = parentModule;
    }


    /// <summary>
    /// Clears the pending flag set by VerifyReload, which makes DidVerifyByReload true and keeps
    /// the row on the next sweep.
    /// </summary>
    public void SetVerifiedByReload()
    {
      m_verifyAfterReload = false;
    }


    public void VerifyReload()
    {
      m_verifyAfterReload = true;
    }


    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// True when no confirmation is pending, so a new row counts as verified until VerifyReload is
    /// called.
    /// </summary>
    public virtual bool  DidVerifyByReload 
    { 
      get{ return (m_verifyAfterReload == false); }
    }

    public virtual string ColImgSrcType { get{ return "/ngadminX;component/Images/AdminPage/stateNone.png"; } }
    public virtual string ColImgSrcState { get { return "/ngadminX;component/Images/AdminPage/stateNone.png"; } }

    public virtual bool HasImgType { get { return false; } }
    public virtual bool HasImgState { get { return false; } }

    public virtual string ColName { get { return ""; } }
    public virtual string ColLogin { get { return ""; } }
    public virtual string ColAuth { get { return ""; } }
    public virtual string ColACL { get { return ""; } }
    public virtual string ColScope { get { return ""; } }
    public virtual string ColLevel { get { return ""; } }
    public virtual string ColRole { get { return ""; } }
    public virtual string ColShell { get { return ""; } }

    public virtual bool HasChildren { get { return false; } }
    public virtual AdminDataList Children { get { return m_emptyDummyList; } }

    public virtual Thickness FirstColMargin { get { return m_bigMargin; } }

    public virtual bool IsExpanded { get { return m_isExpanded; } set { m_isExpanded = value; } }
    public virtual bool IsSelected { get { return m_isSelected; } set { m_isSelected = value; } }


    /// <summary>
    /// Tells a bound view to re-read every column and the child list after the row's data changes.
    /// </summary>
    public virtual void NotifyAllPropertyChanged()
    {
      NotifyPropertyChanged("ColImgSrcType");
      NotifyPropertyChanged("ColImgSrcState");
      NotifyPropertyChanged("ColName");
      NotifyPropertyChanged("ColLogin");
      NotifyPropertyChanged("ColAuth");
      NotifyPropertyChanged("ColACL");
      NotifyPropertyChanged("ColScope");
      NotifyPropertyChanged("ColLevel");
      NotifyPropertyChanged("ColRole");
      NotifyPropertyChanged("ColShell");

      NotifyPropertyChanged("HasChildren");
      NotifyPropertyChanged("Children");
    }


    public void NotifyPropertyChanged(string propertyName)
    {
      // With no subscriber attached the event is null, so nothing is raised.
      if(PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }


    public virtual void RemoveThis()
    {
    }
  }
}
