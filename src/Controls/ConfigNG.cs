/*
 * Declares the delegate signatures that pages and title bars use to report changes, request locks
 * or new repository nodes, navigate and react to clicks, plus the contract every configuration
 * page implements. A page is set up by init from an entry and two button styles, refreshed by
 * update, and ended by cancel or close. getNavigation builds toggle buttons that are wired to the
 * handler passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using melleVan.Core.ConfigWS;

namespace melleVan.Controls
{
    public delegate bool OnSetModified(bool modified);
    public delegate bool OnRequestLock(String path);
    public delegate bool OnRequestNewRepoNode(String path);
    public delegate void ConfigNGNavigated(String location);
    public delegate void ConfigNGElementClicked(ConfigWSEntry entry);
    public delegate void ConfigNGTitleBarButtonClick(ConfigTitleBar.CNGButtonID id);

    // ###########################################################################
    // Interface fuer alle ConfigNGPages
    public interface IConfigNGPage
    {
        ConfigWSEntry Entry { get; }
        String Title { get; }
        String Path { get; }

        void init(ConfigWSEntry entry, Style NavBtn, Style SubNavBtn);
        void update(ConfigWSEntry entry);
        void cancel();
        void close();
        List<ToggleButton> getNavigation(NavigationButtonHandler handler);
        List<String> getSiblingPaths();
    }

    public delegate void NavigationButtonHandler(Object sender, RoutedEventArgs e);

    // ###########################################################################
}
