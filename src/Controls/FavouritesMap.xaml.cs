/*
 * Lays out several map canvases in a 3×3 grid, keeping each one in m_maps under its placement, and
 * saves and restores their arrangement, zoom and appliance positions. Startup goes from StartLoad
 * or LoadCompleted into setupMap, which merges the map resources into the application and then
 * calls mapReady. mapReady sets m_ready so LoadFromRegistry can restore the layout stored under
 * the name given to SetMaster; if nothing was restored, it shows a default map chosen from the
 * current culture. SetMaster may be called before or after the map is ready, because whichever
 * call comes second starts the load. Update and UpdateTunnels parse newline-separated text into
 * records and push them to every canvas. AddMap, RemoveMap, RepositionMap and SwapMaps move
 * canvases between placements and reflow their neighbours, while Export/Import and
 * Save/LoadFromRegistry write the same layout to XML or to the registry.
 */
namespace melleVan.Controls {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Reflection;
  using System.Text;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Markup;
  using System.Windows.Media;
  using System.Xml;
  using System.Diagnostics;
  using System.IO;
  using melleVan.Native;
  using melleVan.Core;

  using Microsoft.Win32;

  using melleVan.Controls.SVG;

  /// <summary>
  /// Interaction logic for FavouritesMap.xaml
  /// </summary>
  public partial class FavouritesMap : UserControl, IMapHost {
    /// <summary>
    /// Backing field of ParentWindow, the window handle that SwitchMode and StartDownloadLayout
    /// send their messages to.
    /// </summary>
    private IntPtr hq;
    public IntPtr ParentWindow {
      get { return hq; }
      set { hq = value; }
    }
    /// <summary>
    /// Set only at the end of a LoadFromRegistry pass that found the stored key; once it is true,
    /// later loads are skipped, including those triggered by SetMaster with a different name.
    /// </summary>
    private bool m_loaded = false;
    /// <summary>
    /// Set by mapReady once the map resources are merged; LoadFromRegistry returns early until
    /// then, so a SetMaster call made during loading is deferred to mapReady.
    /// </summary>
    private bool m_ready = false;
    private bool m_lastPosPending = true;
    /// <summary>
    /// Selects the registry subkey under fav-maps for Save and LoadFromRegistry; Save does nothing
    /// while it is null.
    /// </summary>
    private string m_masterName;
    /// <summary>
    /// Appliance records collected by Update and never removed here; IsApplianceVisible checks
    /// names against this list, so saved positions are restored only for appliances already
    /// reported.
    /// </summary>
    private List<ApplianceInfo> m_applianceInfos;

    /// <summary>
    /// Holds one canvas per placement; SortedList.Add throws on a duplicate key, so a placement
    /// must be freed before a canvas is placed there. Enumeration follows the keys' enum order,
    /// which decides which map Import focuses and the order FocusNext cycles through.
    /// </summary>
    private SortedList<MapPlacement, WorldCanvas> m_maps;
    /// <summary>
    /// Maps lowercase culture names to default maps; createDefaultMaps builds it on first use.
    /// </summary>
    private SortedList<String, SvgMaps> m_defaultMaps;

    private Boolean m_editing = false;
    private bool m_showTunnelGraphics = false;

    public Boolean IsEditing {
      get { return m_editing; }
      set { m_editing = value; }
    }

    /// <summary>
    /// While editing, this reads false whatever was stored, so ShowTunnels hides tunnels during
    /// editing; the stored flag survives and takes effect again when editing ends.
    /// </summary>
    public bool ShowTunnelGraphics {
      get { return (m_showTunnelGraphics) && (!IsEditing); }
      set { m_showTunnelGraphics = value; }
    }

    public int TakenPlacesCount {
      get { return m_maps.Count; }
    }

    /// <summary>
    /// Treats MapPlacement as a bit set: OR-ing every key gives one mask of occupied placements
    /// (Left and Right together yield Left|Right), which RepositionMap passes to
    /// MapPlacementDialog.
    /// </summary>
    public MapPlacement TakenPlaces {
      get {
        MapPlacement result = MapPlacement.None;
        foreach (MapPlacement place in m_maps.Keys)
          result |= place;

        return result;
      }
    }

    /// <summary>
    /// After InitializeComponent the control's content is replaced by a loading screen, which stays
    /// until clearLoadingScreen runs at the end of LoadCompleted.
    /// </summary>
    public FavouritesMap() : base() {
      InitializeComponent();
      this.m_applianceInfos = new List<ApplianceInfo>();
      this.m_maps = new SortedList<MapPlacement, WorldCanvas>();
      this.ShowTunnelGraphics = false;


      // The only context-menu entry asks the host window to change mode through SwitchMode.
      ContextMenu mnu = new ContextMenu();
      System.Windows.Controls.MenuItem mni = new MenuItem();
      mni.Header = "Switch to Bitmap mode";
      mni.Click += new RoutedEventHandler(switchToImageMode);
      mnu.Items.Add(mni);
      this.ContextMenu = mnu;

      buildLoadingScreen();
    }

    /// <summary>
    /// Builds a light-blue backdrop with a centred white 300×100 card holding a caption and a
    /// progress circle, and makes it the whole content of the control.
    /// </summary>
    private void buildLoadingScreen() {
      Border b = new Border();
      b.Background = new SolidColorBrush(Colors.LightBlue);

      Border bx = new Border();
      bx.Background = new SolidColorBrush(Colors.White);
      bx.CornerRadius = new CornerRadius(5);
      bx.VerticalAlignment = System.Windows.VerticalAlignment.Center;
      bx.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      bx.Width = 300;
      bx.Height = 100;

      StackPanel sp = new StackPanel();
      sp.Margin = new Thickness(15);

      TextBlock text = new TextBlock();
      text.Text = "Loading map data, please wait ...";
      text.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      text.FontWeight = FontWeights.Bold;

      ProgressCircle pc = new ProgressCircle();
      pc.Margin = new Thickness(20, 30, 0, 0);

      sp.Children.Add(text);
      sp.Children.Add(pc);

      b.Child = bx;
      bx.Child = sp;
      this.Content = b;
    }

    /// <summary>
    /// Runs only after setupMap, so the loading screen stays up while map resources are parsed and
    /// the stored layout is restored.
    /// </summary>
    private void clearLoadingScreen() {
      this.Content = m_panelMain;
    }

    private IntPtr WndProc(IntPtr wnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
      return IntPtr.Zero;
    }

    /// <summary>
    /// Always extracts the embedded map template first; LoadCompleted(false) skips extraction for a
    /// caller that already has the file on disk.
    /// </summary>
    public void StartLoad() {
      LoadCompleted(true);
    }

    /// <summary>
    /// Runs synchronously on the calling thread: optional extraction, resource merge, layout
    /// restore, then removal of the loading screen. An exception from any step propagates and
    /// leaves the loading screen showing.
    /// </summary>
    public void LoadCompleted(bool extract) {
      if (extract) {
        // extract map template out of the assembly
        Assembly a = Assembly.GetExecutingAssembly();
        String resName = "melleVan.Themes.SvgMaps.xaml";

        byte[] assy;
        // Copies the embedded SvgMaps.xaml resource into the application temp folder as
        // SvgMaps.xaml, overwriting any earlier copy.
        using (Stream s = a.GetManifestResourceStream(resName)) {
          assy = new byte[s.Length];

          s.Read(assy, 0, assy.Length);
        }

        String tempPath = System.IO.Path.Combine(App.AppTempPath, "SvgMaps.xaml");
        File.WriteAllBytes(tempPath, assy);
      }
      this.setupMap();
      this.clearLoadingScreen();
    }

    /// <summary>
    /// Completion handler for a BackgroundWorker; it reruns setupMap but, unlike LoadCompleted,
    /// leaves the loading screen in place.
    /// </summary>
    private void bkw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
      this.setupMap();
    }

    /// <summary>
    /// Parses the XAML resource dictionary at App.Instance.MapPath, merges it into the application
    /// resources, then marks the map ready. Keys the application already holds are kept, so the
    /// first definition of a key wins and a second call does not throw on duplicates.
    /// </summary>
    public void setupMap() {
      String path = App.Instance.MapPath;

      ResourceDictionary resources;
      using (XmlTextReader reader = new XmlTextReader(path))
        resources = (ResourceDictionary)XamlReader.Load(reader);

      // The foreach casts every key to String, so a dictionary with a non-string key throws
      // InvalidCastException here.
      foreach (String key in resources.Keys) {
        Object entry = resources[key];
        if (!Application.Current.Resources.Contains(key))
          Application.Current.Resources.Add(key, entry);
      }

      resources = null;
      mapReady();
    }

    /// <summary>
    /// If nothing was restored (no master name yet, or no saved key for it), one default map for
    /// the current culture fills the grid with zoom 1 and no offset.
    /// </summary>
    private void mapReady() {
      this.m_ready = true;
      LoadFromRegistry();
      if (m_maps.Count == 0) {
        SvgMaps currentMap = getDefaultMap();
        WorldCanvas wc = AddMap(currentMap, MapPlacement.Fill);
        wc.Setup(0, 0, 0, 0, 1.0, true);
        // Forces a layout pass so the new canvas is measured and arranged before it is given
        // keyboard focus.
        wc.UpdateLayout();
        bool result = wc.Focus();
      }
    }

    private void switchToImageMode(object sender, RoutedEventArgs e) {
      this.SwitchMode();
    }

    /// <summary>
    /// Toggles edit mode. Entering it hides tunnels and shows the master list; leaving it reapplies
    /// the stored tunnel flag and collapses the list. Every canvas then receives the current
    /// appliance data and a full redraw.
    /// </summary>
    public void showArrangeBoxes() {
      m_editing = !m_editing;
      if (IsEditing) {
        this.HideTunnels();
        m_masterlist.Visibility = System.Windows.Visibility.Visible;
      } else {
        // m_editing is already false here, so ShowTunnelGraphics returns the stored flag and the
        // call reapplies it unchanged.
        this.ShowTunnels(this.ShowTunnelGraphics);
        m_masterlist.Visibility = System.Windows.Visibility.Collapsed;
      }

      foreach (WorldCanvas map in m_maps.Values) {
        map.UpdateData(m_applianceInfos);
        map.Update(true);
      }
    }

    /// <summary>
    /// Expects one tunnel per line; blank lines are dropped, and lines that TunnelInfo marks
    /// invalid are skipped.
    /// </summary>
    public void UpdateTunnels(String data) {
      List<TunnelInfo> tnlInfoS = new List<TunnelInfo>();
      String[] tunnels = data.Split(new Char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

      foreach (String tunnel in tunnels) {
        TunnelInfo info = new TunnelInfo(tunnel);
        if (info.isValid) {
          tnlInfoS.Add(info);
        }
      }

      // If no line parsed, the maps are not touched, so an empty or wholly invalid update leaves
      // the previous tunnels drawn.
      if (tnlInfoS.Count == 0) return;

      foreach (WorldCanvas map in m_maps.Values)
        map.UpdateTunnels(tnlInfoS);
    }

    /// <summary>
    /// Each non-empty line describes one appliance in at least 13 '|'-separated fields: name, IP,
    /// short name, eight integer states, mods text and an external flag. A shorter line throws
    /// IndexOutOfRangeException and a non-numeric state throws FormatException; lines before the
    /// failing one stay applied, but the master list and maps are not refreshed.
    /// </summary>
    public void Update(String data) {
      String[] appliances = data.Split(new Char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
      foreach (String appliance in appliances) {
        String[] temp = appliance.Split(new Char[] { '|' });
        ApplianceInfo info = null;

        string applName = temp[0];
        string applIP = temp[1];

        // A stored record matches on name plus either the same IP or its external flag, so an
        // external appliance is found by name alone and keeps its stored IP, which is never
        // overwritten below.
        foreach (ApplianceInfo ainfo in m_applianceInfos)
          if ((ainfo.Name == applName) && ((ainfo.Ip == applIP) || ainfo.IsExternal)) {
            info = ainfo;
            break;
          }

        if (info == null) {
          // New records start as non-external; field 12 below sets the real value straight away.
          info = new ApplianceInfo(applName, applIP, false);
          m_applianceInfos.Add(info);
        }

        info.ShortName = temp[2];
        info.ServerState = Convert.ToInt32(temp[3]);
        info.ProcState = Convert.ToInt32(temp[4]);
        info.NetState = Convert.ToInt32(temp[5]);
        info.EvtOperativeState = Convert.ToInt32(temp[6]);
        info.LicState = Convert.ToInt32(temp[7]);
        info.EvtSecurityState = Convert.ToInt32(temp[8]);
        info.BoxState = Convert.ToInt32(temp[9]);
        info.DiskState = Convert.ToInt32(temp[10]);
        info.Mods = temp[11];
        // Convert.ToBoolean accepts "True" or "False" in any letter case and throws
        // FormatException on other text.
        info.IsExternal = Convert.ToBoolean(temp[12]);
      }

      // The master list and every canvas receive the whole accumulated list, not only the
      // appliances named in this update.
      m_masterlist.SetBoxes(m_applianceInfos);
      foreach (WorldCanvas map in m_maps.Values) {
        map.UpdateData(m_applianceInfos);
      }
    }

    /// <summary>
    /// Serialises the layout as XML into data. Column and row sizes are written in pixels and
    /// Import reads them back as star weights, so only their ratios matter: columns 600 and 300
    /// wide return as 600* and 300*, a 2:1 split. Numbers are formatted in the current culture,
    /// which Import also uses to parse them.
    /// </summary>
    public void Export(ref String data) {
      StringBuilder sbx = new StringBuilder();
      StringWriter wrtr = new StringWriter(sbx);
      XmlTextWriter xml = new XmlTextWriter(wrtr);

      // Each map becomes an element named after its placement and each appliance an element named
      // after its Id, so Import reads placements and Ids back from element names.
      xml.WriteStartElement("geomaps-data");
      // The timestamp is written as DateTime ticks; Import does not read it back.
      xml.WriteElementString("timestamp", DateTime.Now.Ticks.ToString());
      xml.WriteElementString("column0", column0.ActualWidth.ToString());
      xml.WriteElementString("column1", column1.ActualWidth.ToString());
      xml.WriteElementString("row0", row0.ActualHeight.ToString());
      xml.WriteElementString("row1", row1.ActualHeight.ToString());

      xml.WriteStartElement("maps");
      foreach (KeyValuePair<MapPlacement, WorldCanvas> kvp in m_maps) {
        xml.WriteStartElement(kvp.Key.ToString());
        xml.WriteElementString("zoomXY", kvp.Value.Scale.ScaleX.ToString());
        xml.WriteElementString("zoomCenterX", kvp.Value.Scale.CenterX.ToString());
        xml.WriteElementString("zoomCenterY", kvp.Value.Scale.CenterY.ToString());
        xml.WriteElementString("translationX", kvp.Value.Translation.X.ToString());
        xml.WriteElementString("translationY", kvp.Value.Translation.Y.ToString());
        // mapId is the SvgMaps member name, which Import turns back into the enum with Enum.Parse.
        xml.WriteElementString("mapId", kvp.Value.Map.ToString());

        xml.WriteStartElement("elements");
        foreach (FavouriteAppliance e in kvp.Value.Elements) {
          xml.WriteStartElement(e.Id);
          xml.WriteElementString("x", e.Position.X.ToString());
          xml.WriteElementString("y", e.Position.Y.ToString());
          xml.WriteEndElement();
        }
        xml.WriteEndElement();

        xml.WriteEndElement();
      }
      xml.WriteEndElement();
      xml.WriteEndElement();
      data = sbx.ToString();
    }

    /// <summary>
    /// Builds the XML before asking for a file, and cancelling the dialog writes nothing. The text
    /// is parsed into an XmlDocument only so that it can be saved to the chosen path.
    /// </summary>
    public void Export() {
      String data = String.Empty;
      this.Export(ref data);

      SaveFileDialog sfd = new SaveFileDialog();
      sfd.DefaultExt = "*.xml";
      if (sfd.ShowDialog() == true) {
        System.Xml.XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(data);
        xmlDocument.Save(sfd.FileName);
      }
    }

    /// <summary>
    /// Replaces every map with the layout described by XML in Export's format; null or empty input
    /// changes nothing.
    /// </summary>
    public void Import(ref String data) {
      if (data == null || data.Length == 0)
        return;

      XmlDocument xmlDocument = new XmlDocument();
      try {
        xmlDocument.LoadXml(data);
        XmlNode geoMapsNode = xmlDocument.SelectSingleNode("geomaps-data");

        // The canvases are copied out first because RemoveMap modifies m_maps, and changing a
        // SortedList while enumerating it throws. Each removal reflows the maps that remain, but
        // every canvas in the copy is removed in turn, so the loop leaves m_maps empty.
        List<WorldCanvas> toRemove = new List<WorldCanvas>();
        foreach (WorldCanvas canvas in m_maps.Values)
          toRemove.Add(canvas);

        foreach (WorldCanvas canvas in toRemove)
          this.RemoveMap(canvas);

        // If the geomaps-data root is missing, geoMapsNode is null and this line throws after
        // every map has already been removed, so the catch below falls back to the default map.
        double col0 = Convert.ToDouble(geoMapsNode.SelectSingleNode("column0").InnerText);
        column0.Width = new GridLength(col0, GridUnitType.Star);

        double col1 = Convert.ToDouble(geoMapsNode.SelectSingleNode("column1").InnerText);
        column1.Width = new GridLength(col1, GridUnitType.Star);

        double rowHeight0 = Convert.ToDouble(geoMapsNode.SelectSingleNode("row0").InnerText);
        row0.Height = new GridLength(rowHeight0, GridUnitType.Star);

        double rowHeight1 = Convert.ToDouble(geoMapsNode.SelectSingleNode("row1").InnerText);
        row1.Height = new GridLength(rowHeight1, GridUnitType.Star);


        String tmp;
        String strPlacement;
        MapPlacement mp;
        String strMapId;
        SvgMaps map;
        double zoomCenterX, zoomCenterY, zoomXY, translationX, translationY;
        WorldCanvas wc;
        double x, y;
        // Each child of maps must be named after a MapPlacement member; Enum.Parse throws on any
        // other name, which aborts the rest of the import.
        foreach (XmlNode node in geoMapsNode.SelectNodes("maps/*")) {
          strPlacement = node.Name;
          mp = (MapPlacement)Enum.Parse(typeof(MapPlacement), strPlacement);

          strMapId = node.SelectSingleNode("mapId").InnerText;
          map = (SvgMaps)Enum.Parse(typeof(SvgMaps), strMapId);

          tmp = node.SelectSingleNode("zoomCenterX").InnerText;
          zoomCenterX = Convert.ToDouble(tmp);

          tmp = node.SelectSingleNode("zoomCenterY").InnerText;
          zoomCenterY = Convert.ToDouble(tmp);

          tmp = node.SelectSingleNode("zoomXY").InnerText;
          zoomXY = Convert.ToDouble(tmp);

          tmp = node.SelectSingleNode("translationX").InnerText;
          translationX = Convert.ToDouble(tmp);

          tmp = node.SelectSingleNode("translationY").InnerText;
          translationY = Convert.ToDouble(tmp);

          // AddMap may move a map imported earlier when the new placement splits its space,
          // following the rules at AddMap.
          wc = AddMap(map, mp);
          wc.Setup(translationX, translationY, zoomCenterX, zoomCenterY, zoomXY);

          foreach (XmlNode el in node.SelectNodes("elements/*")) {
            tmp = el.Name;
            // Each child of elements is named after an appliance Id; the appliance is added to the
            // canvas before its saved position is applied and redrawn.
            FavouriteAppliance fa = new FavouriteAppliance(wc, tmp);

            tmp = el.SelectSingleNode("x").InnerText;
            x = Convert.ToDouble(tmp);

            tmp = el.SelectSingleNode("y").InnerText;
            y = Convert.ToDouble(tmp);

            wc.addElement(fa);
            fa.Position = new Point(x, y);
            fa.update();
          }

          // Applies current appliance states if Update has already run; otherwise the canvas gets
          // them on the next Update, which pushes data to every map.
          if (m_applianceInfos != null && m_applianceInfos.Count > 0)
            wc.UpdateData(m_applianceInfos);
        }
        // Focuses the map with the lowest placement key.
        if (m_maps.Count > 0) {
          m_maps.Values[0].Focus();
        }
      } catch (Exception ex) {
        App.MessageBox("Could not import the map layout: " + ex.Message,
          MessageBoxButton.OK, MessageBoxImage.Warning);
        if (m_maps.Count == 0) {
          WorldCanvas fallback = AddMap(getDefaultMap(), MapPlacement.Fill);
          fallback.Setup(0, 0, 0, 0, 1.0, true);
        }
      }
    }

    /// <summary>
    /// Reads the whole chosen file and hands it to Import; cancelling leaves the layout untouched.
    /// </summary>
    public void Import() {
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.DefaultExt = "*.xml";
      if (ofd.ShowDialog() == true) {
        String data = String.Empty;
        using (StreamReader sr = new StreamReader(ofd.FileName)) {
          data = sr.ReadToEnd();
        }
        this.Import(ref data);
      }
    }

    /// <summary>
    /// Moves keyboard focus to the map after the focused one in key order, wrapping to the first.
    /// idx counts from 1, so the focused canvas's 1-based index equals the next canvas's 0-based
    /// index: with three maps and the second focused, focused becomes 2 and Values[2], the third,
    /// receives focus. If no map is focused, focused stays 0 and the first map receives focus.
    /// </summary>
    public void FocusNext() {
      if (m_maps.Count < 2)
        return;

      int idx = 0;
      int focused = 0;

      foreach (WorldCanvas wc in m_maps.Values) {
        idx++;
        if (wc.IsFocused) {
          focused = idx;
        }
      }

      // When the last map is focused, focused equals Count, which is past the end, so it wraps to
      // 0.
      if (focused == m_maps.Count) focused = 0;
      bool result = m_maps.Values[focused].Focus();
    }

    /// <summary>
    /// Writes the layout under HKCU\&lt;RegistryRoot&gt;\fav-maps\&lt;master name&gt;: pixel sizes,
    /// then per placement the zoom, translation, map id, appliance positions and collision groups,
    /// in the structure LoadFromRegistry reads. Without a master name nothing is written.
    /// </summary>
    public void Save() {
      if (m_masterName == null)
        return;

      #region new way
      try {
        AppSettings.CreateSection("fav-maps");
        RegistryKey HKCU = Registry.CurrentUser;
        RegistryKey HKCU_favmaps = null;
        String str_HKCU_favmaps = String.Format("{0}\\fav-maps", AppSettings.RegistryRoot);
        HKCU = HKCU.OpenSubKey(str_HKCU_favmaps, true);
        if (HKCU == null) {
          HKCU = Registry.CurrentUser.CreateSubKey(str_HKCU_favmaps);
        }

        // If the master key already exists, all its subkeys are deleted so that placements and
        // appliances from an earlier save do not survive; its values are simply overwritten.
        HKCU_favmaps = HKCU.OpenSubKey(m_masterName, true);
        if (HKCU_favmaps != null) {
          foreach (String kname in HKCU_favmaps.GetSubKeyNames())
            HKCU_favmaps.DeleteSubKeyTree(kname);
        } else {
          HKCU_favmaps = HKCU.CreateSubKey(m_masterName);
        }

        HKCU_favmaps.SetValue("col0", column0.ActualWidth);
        HKCU_favmaps.SetValue("col1", column1.ActualWidth);
        HKCU_favmaps.SetValue("row0", row0.ActualHeight);
        HKCU_favmaps.SetValue("row1", row1.ActualHeight);

        String strPlacement;
        RegistryKey HKCU_MapPlacement;
        foreach (KeyValuePair<MapPlacement, WorldCanvas> kvp in m_maps) {
          strPlacement = kvp.Key.ToString();
          // After the purge above this lookup finds no key, so a fresh writable key is created.
          HKCU_MapPlacement = HKCU_favmaps.OpenSubKey(strPlacement);
          if (HKCU_MapPlacement == null)
            HKCU_MapPlacement = HKCU_favmaps.CreateSubKey(strPlacement);

          HKCU_MapPlacement.SetValue("zoomXY", kvp.Value.Scale.ScaleX);
          HKCU_MapPlacement.SetValue("zoomCenterX", kvp.Value.Scale.CenterX);
          HKCU_MapPlacement.SetValue("zoomCenterY", kvp.Value.Scale.CenterY);
          HKCU_MapPlacement.SetValue("translationX", kvp.Value.Translation.X);
          HKCU_MapPlacement.SetValue("translationY", kvp.Value.Translation.Y);
          HKCU_MapPlacement.SetValue("mapId", kvp.Value.Map.ToString());

          // Appliance subkeys share the placement key with the CollisionGroups subkey, which is
          // why LoadFromRegistry skips that name when it reads appliances.
          foreach (FavouriteAppliance e in kvp.Value.Elements) {
            RegistryKey HKCU_Element = HKCU_MapPlacement.CreateSubKey(e.Id);
            HKCU_Element.SetValue("x", e.Position.X);
            HKCU_Element.SetValue("y", e.Position.Y);
            HKCU_Element.Close();
          }

          // Groups are saved as Group0, Group1 and so on in list order. Each holds a radius, a
          // center and an elements subkey whose values "0", "1" and so on are the member appliance
          // Ids.
          if (kvp.Value.ElementGroups.Count > 0) {
            RegistryKey HKCU_CollisionGroups = HKCU_MapPlacement.OpenSubKey("CollisionGroups", true);
            if (HKCU_CollisionGroups == null)
              HKCU_CollisionGroups = HKCU_MapPlacement.CreateSubKey("CollisionGroups");

            int i = 0;
            foreach (var grp in kvp.Value.ElementGroups) {
              RegistryKey HKCU_Group = HKCU_CollisionGroups.CreateSubKey(String.Format("Group{0}", i));
              i++;
              HKCU_Group.SetValue("radius", grp.Radius);
              // The center is stored as its ToString text, which LoadFromRegistry splits on ';' or
              // ','.
              HKCU_Group.SetValue("center", grp.Center);

              int j = 0;
              // The group key handle is replaced by its elements child, and the parent is closed
              // at once because only the child is written to after that.
              RegistryKey HKCU_GroupParent = HKCU_Group;
              HKCU_Group = HKCU_Group.CreateSubKey("elements");
              HKCU_GroupParent.Close();
              foreach (FavouriteAppliance e in grp.Elements) {
                HKCU_Group.SetValue(j.ToString(), e.Id);
                j++;
              }
              HKCU_Group.Close();
            }
            HKCU_CollisionGroups.Close();
          }
          HKCU_MapPlacement.Close();
        }
        HKCU_favmaps.Close();
        HKCU.Close();
      }
      catch (Exception) {
        Debugger.Break();
      }
      #endregion
    }

    /// <summary>
    /// Forces a full redraw of every canvas with Update(true); no state changes here.
    /// </summary>
    public void toggleOverlap() {
      foreach (WorldCanvas map in m_maps.Values) {
        map.Update(true);
      }
    }

    /// <summary>
    /// Restores the layout that Save wrote for m_masterName. It needs m_ready and a master name,
    /// and it sets m_loaded only after reading an existing key, so while the key is missing later
    /// calls are free to try again.
    /// </summary>
    public void LoadFromRegistry() {
      if (m_ready == false)
        return;

      if (m_loaded == true)
        return;

      if (m_masterName == null || m_masterName == String.Empty)
        return;

      RegistryKey HKCU = Registry.CurrentUser;
      RegistryKey HKCU_favmaps = null;
      String fmpath = String.Format(@"{0}\fav-maps\{1}", AppSettings.RegistryRoot, m_masterName);
      HKCU_favmaps = HKCU.OpenSubKey(fmpath);
      if (HKCU_favmaps == null)
        return; // not found, return

      #region layout
      // NaN marks a missing value. The sizes are applied only when all four were read; a
      // conversion failure is swallowed and leaves that value and the ones after it NaN, so
      // nothing is applied.
      double col0_ = Double.NaN;
      double col1_ = Double.NaN;
      double row0_ = Double.NaN;
      double row1_ = Double.NaN;
      try {
        col0_ = Convert.ToDouble(HKCU_favmaps.GetValue("col0", Double.NaN));
        col1_ = Convert.ToDouble(HKCU_favmaps.GetValue("col1", Double.NaN));
        row0_ = Convert.ToDouble(HKCU_favmaps.GetValue("row0", Double.NaN));
        row1_ = Convert.ToDouble(HKCU_favmaps.GetValue("row1", Double.NaN));
      } catch (Exception ex) {
      }

      if (!Double.IsNaN(col0_) && !Double.IsNaN(col1_) && !Double.IsNaN(row0_) && !Double.IsNaN(row1_)) {
        column0.Width = new GridLength(col0_, GridUnitType.Star);
        column1.Width = new GridLength(col1_, GridUnitType.Star);
        row0.Height = new GridLength(row0_, GridUnitType.Star);
        row1.Height = new GridLength(row1_, GridUnitType.Star);
      }
      #endregion

      // Current maps, such as a default map shown before SetMaster, are removed only when the key
      // holds placements, so a key with sizes alone keeps the maps on screen.
      if (HKCU_favmaps.GetSubKeyNames().Length > 0) {
        if (m_maps.Count != 0) {
          List<WorldCanvas> toRemove = new List<WorldCanvas>();
          foreach (WorldCanvas wc in m_maps.Values)
            toRemove.Add(wc);

          foreach (WorldCanvas wc in toRemove)
            this.RemoveMap(wc);
        }
      }

      // Each placement is restored on its own: an unknown name, missing mapId or bad number aborts
      // only that placement, though a canvas added before the failure stays.
      foreach (String strPlacement in HKCU_favmaps.GetSubKeyNames()) {
        try {
          MapPlacement placement = (MapPlacement)Enum.Parse(typeof(MapPlacement), strPlacement);
          RegistryKey HKCU_MapPlacement = HKCU_favmaps.OpenSubKey(strPlacement);

          SvgMaps map = (SvgMaps)Enum.Parse(typeof(SvgMaps), (String)HKCU_MapPlacement.GetValue("mapId"));
          WorldCanvas wc = AddMap(map, placement);

          double zoomCenterX = Convert.ToDouble(HKCU_MapPlacement.GetValue("zoomCenterX"));
          double zoomCenterY = Convert.ToDouble(HKCU_MapPlacement.GetValue("zoomCenterY"));
          double zoomXY = Convert.ToDouble(HKCU_MapPlacement.GetValue("zoomXY"));
          double translationX = Convert.ToDouble(HKCU_MapPlacement.GetValue("translationX"));
          double translationY = Convert.ToDouble(HKCU_MapPlacement.GetValue("translationY"));
          wc.Setup(translationX, translationY, zoomCenterX, zoomCenterY, zoomXY);

          foreach (String strElementName in HKCU_MapPlacement.GetSubKeyNames()) {
            // Appliances missing from m_applianceInfos are skipped, so positions come back only
            // for appliances Update has already reported; if the load runs before any Update,
            // canvases are restored with no appliances.
            if (!IsApplianceVisible(strElementName)) {
              continue;
            }

            // CollisionGroups is a sibling key holding groups, not an appliance.
            if (strElementName == "CollisionGroups") {
              continue;
            }

            RegistryKey HKCU_Element = HKCU_MapPlacement.OpenSubKey(strElementName);
            FavouriteAppliance e = new FavouriteAppliance(wc, strElementName);

            double x = Convert.ToDouble(HKCU_Element.GetValue("x"));
            double y = Convert.ToDouble(HKCU_Element.GetValue("y"));
            HKCU_Element.Close();

            wc.addElement(e);
            e.Position = new Point(x, y);
            e.update();
          }

          // Groups are rebuilt after all appliances so that findElement can resolve member Ids;
          // Ids with no element on the canvas, such as appliances skipped above, are left out of
          // the group.
          RegistryKey HKCU_CollisionGroups = HKCU_MapPlacement.OpenSubKey("CollisionGroups");
          if (HKCU_CollisionGroups != null) {
            foreach (String groupName in HKCU_CollisionGroups.GetSubKeyNames()) {
              RegistryKey HKCU_Group = HKCU_CollisionGroups.OpenSubKey(groupName);
              double radius = Convert.ToDouble(HKCU_Group.GetValue("radius"));
              string strCenter = HKCU_Group.GetValue("center") as string;
              Point center = new Point();

              try {
                // Splits on ';' first and falls back to ',' when that gives fewer than two parts,
                // so both "120;45" and "120,45" yield (120, 45). If parsing fails, the center
                // stays (0,0).
                String[] s = strCenter.Split(new char[] { ';' });
                if (s.Length < 2)
                  s = strCenter.Split(new char[] { ',' });
                center = new Point(Convert.ToDouble(s[0]), Convert.ToDouble(s[1]));
              } catch (Exception ex) {
              }

              // A group without an elements subkey gives null here, and the next line throws,
              // which abandons that placement's remaining groups through the outer catch.
              RegistryKey HKCU_Elements = HKCU_Group.OpenSubKey("elements");

              List<FavouriteAppliance> el = new List<FavouriteAppliance>();
              foreach (String valName in HKCU_Elements.GetValueNames()) {
                string strFA = HKCU_Elements.GetValue(valName) as string;
                FavouriteAppliance fa = wc.findElement(strFA);
                if (fa != null) {
                  el.Add(fa);
                }
              }
              HKCU_Elements.Close();
              HKCU_Group.Close();

              CollidingGroup grp = new CollidingGroup(wc, el);
              grp.align(radius);
              grp.Center = center;
              wc.ElementGroups.Add(grp);
              wc.translate2(1.0, 0);
            }
            HKCU_CollisionGroups.Close();
          }
          HKCU_MapPlacement.Close();
        } catch (Exception ex) {
        }
      }

      HKCU_favmaps.Close();
      // Set even when some placements failed, so a partly restored layout is not loaded again.
      m_loaded = true;
    }

    /// <summary>
    /// Matches on name alone, ignoring IP and the external flag.
    /// </summary>
    private Boolean IsApplianceVisible(String applianceName) {
      foreach (var item in m_applianceInfos) {
        if (item.Name == applianceName)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Once a layout has loaded, a new name changes only the label and the key Save writes to; the
    /// layout is not reloaded.
    /// </summary>
    public void SetMaster(String masterName) {
      this.m_masterName = masterName;
      if (m_loaded == false) {
        LoadFromRegistry();
      }
      m_masterlist.m_txtMasterName.Text = masterName;
    }

    /// <summary>
    /// Adds a canvas for map at place, first moving any canvas whose space the new one splits. A
    /// full-grid Fill map moves to the side opposite place: adding at Right moves it to Left. With
    /// Left and Right both taken, a corner splits its side: adding TopRight moves Right to
    /// BottomRight. Otherwise a corner splits Top or Bottom first, then a side: adding BottomLeft
    /// beside Bottom moves Bottom to BottomRight. The new canvas is returned without zoom or offset
    /// set, and every caller follows with Setup.
    /// </summary>
    public WorldCanvas AddMap(SvgMaps map, MapPlacement place) {
      MapPlacement place2 = MapPlacement.Fill;
      WorldCanvas wcToRepos = null;

      if (m_maps.ContainsKey(MapPlacement.Fill)) {
        // Vollbild deaktivieren
        wcToRepos = m_maps[MapPlacement.Fill];
        switch (place) {
          case MapPlacement.Right:
            place2 = MapPlacement.Left;
            break;
          case MapPlacement.Left:
            place2 = MapPlacement.Right;
            break;
          case MapPlacement.Top:
            place2 = MapPlacement.Bottom;
            break;
          case MapPlacement.Bottom:
            place2 = MapPlacement.Top;
            break;
          case MapPlacement.Fill:
          default:
            break;
        }
        // The Fill entry is dropped here so that PlaceMap can register the moved canvas under its
        // new key.
        m_maps.Remove(MapPlacement.Fill);
      } else {
        if (m_maps.ContainsKey(MapPlacement.Left) && m_maps.ContainsKey(MapPlacement.Right)) {

          #region bottomleft / topright
          if (place == MapPlacement.BottomLeft) {
            if (m_maps.ContainsKey(MapPlacement.Left)) {
              wcToRepos = m_maps[MapPlacement.Left];
              m_maps.Remove(MapPlacement.Left);
              place2 = MapPlacement.TopLeft;
            } else if (m_maps.ContainsKey(MapPlacement.Bottom)) {
              wcToRepos = m_maps[MapPlacement.Bottom];
              m_maps.Remove(MapPlacement.Bottom);
              place2 = MapPlacement.TopLeft;
            }
          } else if (place == MapPlacement.TopLeft) {
            if (m_maps.ContainsKey(MapPlacement.Left)) {
              wcToRepos = m_maps[MapPlacement.Left];
              m_maps.Remove(MapPlacement.Left);
              place2 = MapPlacement.BottomLeft;
            } else if (m_maps.ContainsKey(MapPlacement.Top)) {
              wcToRepos = m_maps[MapPlacement.Top];
              m_maps.Remove(MapPlacement.Top);
              place2 = MapPlacement.TopRight;
            }
          } else if (place == MapPlacement.BottomRight) {
            if (m_maps.ContainsKey(MapPlacement.Right)) {
              wcToRepos = m_maps[MapPlacement.Right];
              m_maps.Remove(MapPlacement.Right);
              place2 = MapPlacement.TopRight;
            } else if (m_maps.ContainsKey(MapPlacement.Bottom)) {
              wcToRepos = m_maps[MapPlacement.Bottom];
              m_maps.Remove(MapPlacement.Bottom);
              place2 = MapPlacement.TopRight;
            }
          } else if (place == MapPlacement.TopRight) {
            if (m_maps.ContainsKey(MapPlacement.Right)) {
              wcToRepos = m_maps[MapPlacement.Right];
              m_maps.Remove(MapPlacement.Right);
              place2 = MapPlacement.BottomRight;
            } else if (m_maps.ContainsKey(MapPlacement.Bottom)) {
              wcToRepos = m_maps[MapPlacement.Bottom];
              m_maps.Remove(MapPlacement.Bottom);
              place2 = MapPlacement.BottomLeft;
            }
          }
          #endregion
        } else {

          #region bottomright / topleft
          if (place == MapPlacement.BottomLeft) {
            if (m_maps.ContainsKey(MapPlacement.Bottom)) {
              wcToRepos = m_maps[MapPlacement.Bottom];
              m_maps.Remove(MapPlacement.Bottom);
              place2 = MapPlacement.BottomRight;
            } else if (m_maps.ContainsKey(MapPlacement.Left)) {
              wcToRepos = m_maps[MapPlacement.Left];
              m_maps.Remove(MapPlacement.Left);
              place2 = MapPlacement.TopLeft;
            }
          } else if (place == MapPlacement.TopLeft) {
            if (m_maps.ContainsKey(MapPlacement.Top)) {
              wcToRepos = m_maps[MapPlacement.Top];
              m_maps.Remove(MapPlacement.Top);
              place2 = MapPlacement.TopRight;
            } else if (m_maps.ContainsKey(MapPlacement.Left)) {
              wcToRepos = m_maps[MapPlacement.Left];
              m_maps.Remove(MapPlacement.Left);
              place2 = MapPlacement.BottomLeft;
            }
          } else if (place == MapPlacement.BottomRight) {
            if (m_maps.ContainsKey(MapPlacement.Bottom)) {
              wcToRepos = m_maps[MapPlacement.Bottom];
              m_maps.Remove(MapPlacement.Bottom);
              place2 = MapPlacement.BottomLeft;
            } else if (m_maps.ContainsKey(MapPlacement.Right)) {
              wcToRepos = m_maps[MapPlacement.Right];
              m_maps.Remove(MapPlacement.Right);
              place2 = MapPlacement.TopRight;
            }
          } else if (place == MapPlacement.TopRight) {
            if (m_maps.ContainsKey(MapPlacement.Top)) {
              wcToRepos = m_maps[MapPlacement.Top];
              m_maps.Remove(MapPlacement.Top);
              place2 = MapPlacement.TopLeft;
            } else if (m_maps.ContainsKey(MapPlacement.Right)) {
              wcToRepos = m_maps[MapPlacement.Right];
              m_maps.Remove(MapPlacement.Right);
              place2 = MapPlacement.BottomRight;
            }
          }
          #endregion
        }
      }

      // Both splitters are shown here; PlaceMap then shows or collapses each one for the final
      // arrangement.
      horzSplitter.Visibility = System.Windows.Visibility.Visible;
      vertSplitter.Visibility = System.Windows.Visibility.Visible;

      WorldCanvas wc = new WorldCanvas(map, this);
      wc.Focusable = true;
      // PlaceMap adds a canvas to the grid only when it is missing, so this earlier Add does not
      // duplicate it.
      m_mapGrid.Children.Add(wc);
      // Both placements must be free at this point, because PlaceMap registers them with
      // SortedList.Add, which throws ArgumentException on a key already present.
      PlaceMap(wc, place);
      if (wcToRepos != null) {
        PlaceMap(wcToRepos, place2);
      }

      // Every canvas, not only the new one, refreshes its context menu after the arrangement
      // changes.
      foreach (WorldCanvas w in m_maps.Values)
        w.UpdateContextMenu();

      return wc;
    }

    /// <summary>
    /// Maps a placement to a cell and span in the 3×3 grid and registers the canvas under it. Maps
    /// sit in indexes 0 and 2, and a span of 3 also covers the middle track: Left is column 0 over
    /// rows 0–2, while BottomRight is the single cell at column 2, row 2. A canvas moved from
    /// another placement must have its old key removed by the caller, since this method only adds.
    /// </summary>
    private void PlaceMap(WorldCanvas canvas, MapPlacement place) {
      /// row 0   |   1     
      /// 0,0       1,0
      /// -------K-------
      /// 0,1       1,1
      /// row 1   |   1
  
      int col = 0;
      int row = 0;

      int rowSpan = 1;
      int colSpan = 1;

      bool displayH = false;
      bool displayV = false;

      switch (place) {
        case MapPlacement.Fill:
          rowSpan = 3; 
          colSpan = 3;
          break;
        case MapPlacement.Left:
          rowSpan = 3;
          displayV = true;
          break;
        case MapPlacement.Right:
          col = 2;
          rowSpan = 3;
          displayV = true; 
          break;
        case MapPlacement.Bottom:
          row = 2;
          colSpan = 3;
          displayH = true; 
          break;
        case MapPlacement.Top:
          colSpan = 3;
          displayH = true; 
          break;
        case MapPlacement.TopLeft:
          displayV = true;
          displayH = true; 
          break;
        case MapPlacement.TopRight:
          col = 2;
          displayV = true;
          displayH = true; 
          break;
        case MapPlacement.BottomLeft:
          row = 2;
          displayV = true;
          displayH = true;
          break;
        case MapPlacement.BottomRight:
          col = 2;
          row = 2;
          displayV = true;
          displayH = true; 
          break;
      }

      if (!m_mapGrid.Children.Contains(canvas))
        m_mapGrid.Children.Add(canvas);

      Grid.SetColumn(canvas, col);
      Grid.SetColumnSpan(canvas, colSpan);
      Grid.SetRow(canvas, row);
      Grid.SetRowSpan(canvas, rowSpan);

      int hostedColumn = Grid.GetColumn(canvas);
      int hostedRow = Grid.GetRow(canvas);

      String msg = String.Format("::PlaceMap: \t {0} row: {1} / ({2}) col: {3} / ({4})",
        place, row, hostedRow,
        col, hostedColumn
      );

      m_maps.Add(place, canvas);

      #region vertical / horizontal splitters

      // Counts include the map just added. The vertical splitter shows when this placement divides
      // the columns or more than two maps exist, and the horizontal one likewise for rows: with
      // Top then Bottom the count is 2 and no column is divided, so only the horizontal splitter
      // shows.
      if (displayV || TakenPlacesCount > 2)
        vertSplitter.Visibility = System.Windows.Visibility.Visible;
      else
        vertSplitter.Visibility = System.Windows.Visibility.Collapsed;

      if (displayH || TakenPlacesCount > 2)
        horzSplitter.Visibility = System.Windows.Visibility.Visible;
      else
        horzSplitter.Visibility = System.Windows.Visibility.Collapsed;

      #endregion
    }

    /// <summary>
    /// Unless four maps already exist, opens the placement dialog. The chosen map is added, reset
    /// to zoom 1 and laid out so that ActualWidth and ActualHeight hold real sizes, then fitted to
    /// that size.
    /// </summary>
    public void showAddMap() {
      if (m_maps.Keys.Count == 4) {
        App.MessageBox("Can not add another map! Please remove a map first!",
          MessageBoxButton.OK, MessageBoxImage.Information);
        return;
      }

      // Builds the same occupied-placement mask as TakenPlaces.
      MapPlacement takenPlaces = MapPlacement.None;
      foreach (MapPlacement mp in m_maps.Keys) {
        takenPlaces |= mp;
      }

      MapPlacementDialog dialog = new MapPlacementDialog(takenPlaces, m_maps.Count);
      dialog.Owner = App.Instance.MainFrameWnd;
      if (dialog.ShowDialog() == true) {
        WorldCanvas wc = AddMap(dialog.Map, dialog.Placement);
        wc.Setup(0, 0, 0, 0, 1.0, true);
        wc.UpdateLayout();
        Size size = new Size(wc.ActualWidth, wc.ActualHeight);
        wc.findBestFit(size, false);
      }
    }

    /// <summary>
    /// Sends message 0x0B00 to ParentWindow; SendMessage returns only after that window's procedure
    /// has handled it.
    /// </summary>
    public void SwitchMode() {
      int msg = (int)0x0B00; // WM_SWITCH_MODE
      IntPtr wnd = new IntPtr(0);
      User32.SendMessage(this.ParentWindow, msg, wnd, IntPtr.Zero);
    }

    /// <summary>
    /// Sends message 0x0B10 to ParentWindow with both parameters zero, in the same way as
    /// SwitchMode.
    /// </summary>
    public void StartDownloadLayout() {
      int msg = (int)0x0B10; // WD_DOWNLOADLAYOUT
      User32.SendMessage(this.ParentWindow, msg, IntPtr.Zero, IntPtr.Zero);
    }

    /// <summary>
    /// Always reflows the maps that remain.
    /// </summary>
    public void RemoveMap(WorldCanvas canvas) {
      this.RemoveMap(canvas, true);
    }

    /// <summary>
    /// Removes canvas from m_maps and the grid and returns whether it was there. With replaceOther
    /// the rest are reflowed: a single remaining map becomes Fill. With two left after a corner is
    /// removed, its partner takes the whole half (Right, TopLeft, BottomLeft minus BottomLeft moves
    /// TopLeft to Left). With three left after a corner is removed, its vertical neighbour
    /// stretches over the side (TopLeft removed from four corners moves BottomLeft to Left).
    /// Removing a side map leaves the others where they are.
    /// </summary>
    public bool RemoveMap(WorldCanvas canvas, bool replaceOther) {
      bool result = false;
      if (m_maps.ContainsValue(canvas)) {
        result = true;
        MapPlacement place = getCanvasPlacement(canvas);
        m_maps.Remove(place);
        m_mapGrid.Children.Remove(canvas);

        // Without reflow the method returns here, before context menus are refreshed;
        // RepositionMap then places the canvases itself.
        if (!replaceOther)
          return result;

        MapPlacement avail = getAvailablePlacements();

        WorldCanvas wcRep = null;
        MapPlacement newPlace = MapPlacement.Fill;

        switch (TakenPlacesCount) {
          case 1:
            // The last map's old key is removed before PlaceMap adds it again as Fill.
            place = m_maps.Keys[0];
            WorldCanvas newFill = m_maps[place];
            MapPlacement mp = MapPlacement.Fill;

            m_maps.Remove(place);
            PlaceMap(newFill, mp);

            break;
          case 2:
            MapPlacement mp2 = MapPlacement.Fill;
            switch (place) {
              case MapPlacement.BottomLeft:
                if (m_maps.ContainsKey(MapPlacement.Right)) {
                  newPlace = MapPlacement.Left;
                  wcRep = m_maps[MapPlacement.TopLeft];
                  mp2 = MapPlacement.TopLeft;
                } else if (m_maps.ContainsKey(MapPlacement.Top)) {
                  newPlace = MapPlacement.Bottom;
                  wcRep = m_maps[MapPlacement.BottomRight];
                  mp2 = MapPlacement.BottomRight;
                }
                break;
              case MapPlacement.BottomRight:
                if (m_maps.ContainsKey(MapPlacement.Left)) {
                  newPlace = MapPlacement.Right;
                  wcRep = m_maps[MapPlacement.TopRight];
                  mp2 = MapPlacement.TopRight;
                } else if (m_maps.ContainsKey(MapPlacement.Top)) {
                  newPlace = MapPlacement.Bottom;
                  wcRep = m_maps[MapPlacement.BottomLeft];
                  mp2 = MapPlacement.BottomLeft;
                }
                break;
              case MapPlacement.TopLeft:
                if (m_maps.ContainsKey(MapPlacement.Right)) {
                  newPlace = MapPlacement.Left;
                  wcRep = m_maps[MapPlacement.BottomLeft];
                  mp2 = MapPlacement.BottomLeft;
                } else if (m_maps.ContainsKey(MapPlacement.Bottom)) {
                  newPlace = MapPlacement.Top;
                  wcRep = m_maps[MapPlacement.TopRight];
                  mp2 = MapPlacement.TopRight;
                }
                break;
              case MapPlacement.TopRight:
                if (m_maps.ContainsKey(MapPlacement.Left)) {
                  newPlace = MapPlacement.Right;
                  wcRep = m_maps[MapPlacement.BottomRight];
                  mp2 = MapPlacement.BottomRight;
                } else if (m_maps.ContainsKey(MapPlacement.Bottom)) {
                  newPlace = MapPlacement.Top;
                  wcRep = m_maps[MapPlacement.TopLeft];
                  mp2 = MapPlacement.TopLeft;
                }
                break;
            }
            if (wcRep != null) {
              // The neighbour's old key is removed first because PlaceMap only adds, and a canvas
              // must sit under one placement.
              m_maps.Remove(mp2);
              this.PlaceMap(wcRep, newPlace);
            }
            break;
          case 3:
            MapPlacement mp3 = MapPlacement.Fill;
            switch (place) {
              case MapPlacement.TopLeft:
                mp3 = MapPlacement.BottomLeft;
                wcRep = m_maps[MapPlacement.BottomLeft];
                newPlace = MapPlacement.Left;
                break;
              case MapPlacement.BottomLeft:
                mp3 = MapPlacement.TopLeft;
                wcRep = m_maps[MapPlacement.TopLeft];
                newPlace = MapPlacement.Left;
                break;
              case MapPlacement.BottomRight:
                mp3 = MapPlacement.TopRight;
                wcRep = m_maps[MapPlacement.TopRight];
                newPlace = MapPlacement.Right;
                break;
              case MapPlacement.TopRight:
                mp3 = MapPlacement.BottomRight;
                wcRep = m_maps[MapPlacement.BottomRight];
                newPlace = MapPlacement.Right;
                break;
              default:
                wcRep = null;
                newPlace = MapPlacement.Fill;
                break;
            }
            if (wcRep != null) {
              m_maps.Remove(mp3);
              this.PlaceMap(wcRep, newPlace);
            }
            break;
          // With no maps left, both splitters are hidden.
          case 0:
            horzSplitter.Visibility = System.Windows.Visibility.Collapsed;
            vertSplitter.Visibility = System.Windows.Visibility.Collapsed;
            break;
          default:
            break;
        }
      }

      // Also runs when canvas was not found, so the menus refresh even when nothing was removed.
      foreach (WorldCanvas wc in m_maps.Values) {
        wc.UpdateContextMenu();
      }

      return result;
    }

    /// <summary>
    /// OR-s together every placement that currently holds a map; the mask starts from Fill, so Fill
    /// is always included.
    /// </summary>
    private MapPlacement getAvailablePlacements() {
      MapPlacement retVal = MapPlacement.Fill;

      foreach (String strPlacement in Enum.GetNames(typeof(MapPlacement))) {
        MapPlacement mp = (MapPlacement)Enum.Parse(typeof(MapPlacement), strPlacement);
        if (checkPlacement(mp))
          retVal |= mp;
      }

      return retVal;
    }

    /// <summary>
    /// Enum.Parse throws ArgumentException for a name that is not a MapPlacement member.
    /// </summary>
    private Boolean checkPlacement(String mapPlacement) {
      MapPlacement mp = (MapPlacement)Enum.Parse(typeof(MapPlacement), mapPlacement);
      return checkPlacement(mp);
    }

    private Boolean checkPlacement(MapPlacement placement) {
      return m_maps.ContainsKey(placement);
    }

    /// <summary>
    /// Redraws every canvas with Update(false).
    /// </summary>
    private void m_chkSimple_Checked(object sender, RoutedEventArgs e) {
      foreach (WorldCanvas svg in m_maps.Values) {
        svg.Update(false);
      }
    }

    /// <summary>
    /// Hides tunnels on each canvas without touching the stored flag, so leaving edit mode can
    /// bring them back.
    /// </summary>
    public void HideTunnels() {
      foreach (WorldCanvas wc in m_maps.Values) {
        wc.showTunnels(false);
      }
    }

    /// <summary>
    /// Stores the flag and applies its effective value, which is false while editing.
    /// </summary>
    public void ShowTunnels(Boolean show) {
      this.ShowTunnelGraphics = show;
      foreach (WorldCanvas wc in m_maps.Values) wc.showTunnels(this.ShowTunnelGraphics);
    }

    /// <summary>
    /// Exchanges two canvases' grid cells, spans and m_maps entries; both must already be in
    /// m_maps. The placements are read from m_maps, which the grid changes above do not affect, so
    /// they are the original ones and the two entries trade places.
    /// </summary>
    public void SwapMaps(WorldCanvas a, WorldCanvas b) {
      int oldColA = Grid.GetColumn(a);
      int oldRowA = Grid.GetRow(a);
      int oldColSpanA = Grid.GetColumnSpan(a);
      int oldRowSpanA = Grid.GetRowSpan(a);

      int oldColB = Grid.GetColumn(b);
      int oldColSpanB = Grid.GetColumnSpan(b);

      int oldRowB = Grid.GetRow(b);
      int oldRowSpanB = Grid.GetRowSpan(b);

      Grid.SetColumn(a, oldColB);
      Grid.SetColumnSpan(a, oldColSpanB);
      Grid.SetRow(a, oldRowB);
      Grid.SetRowSpan(a, oldRowSpanB);

      Grid.SetColumn(b, oldColA);
      Grid.SetColumnSpan(b, oldColSpanA);
      Grid.SetRow(b, oldRowA);
      Grid.SetRowSpan(b, oldRowSpanA);

      MapPlacement placeA = getCanvasPlacement(a);
      MapPlacement placeB = getCanvasPlacement(b);

      m_maps[placeA] = b;
      m_maps[placeB] = a;
    }

    /// <summary>
    /// Asks for a target placement and moves canvas there, rearranging the others according to how
    /// many maps exist. The dialog's placement is read whatever the dialog returned, and nothing
    /// changes when that placement is the current one or None.
    /// </summary>
    public void RepositionMap(WorldCanvas canvas) {
      MapPlacement takenPlaces = TakenPlaces;
      Int32 num = TakenPlacesCount;

      MapPlacementDialog dlg = new MapPlacementDialog(takenPlaces, num, true);
      dlg.Owner = App.Instance.MainFrameWnd;
      dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      dlg.ShowDialog();

      MapPlacement start = getCanvasPlacement(canvas);
      MapPlacement target = dlg.Placement;
      if (start == target || target == MapPlacement.None)
        return;

      MapPlacement a, b;
      WorldCanvas first;
      WorldCanvas second;
      WorldCanvas third;

      switch (num) {
        case 2:
          a = MapPlacement.None;
          b = MapPlacement.None;
          first = null;
          // Two maps: moving between a left/right split and a top/bottom split rebuilds both
          // placements, so moving Left to Top sends the partner at Right to Bottom. A target
          // within the same split is a plain swap.
          if (start == MapPlacement.Left && target == MapPlacement.Top ||
              start == MapPlacement.Right && target == MapPlacement.Top ||
              start == MapPlacement.Left && target == MapPlacement.Bottom ||
              start == MapPlacement.Right && target == MapPlacement.Bottom ||
              target == MapPlacement.Left && start == MapPlacement.Top ||
              target == MapPlacement.Right && start == MapPlacement.Top ||
              target == MapPlacement.Left && start == MapPlacement.Bottom ||
              target == MapPlacement.Right && start == MapPlacement.Bottom
          ) {
            #region 1*1
            // a is where the partner sits now, opposite the start; b is where it goes, opposite
            // the target.
            switch (start) {
              case MapPlacement.Left:
                a = MapPlacement.Right;
                break;
              case MapPlacement.Right:
                a = MapPlacement.Left;
                break;
              case MapPlacement.Top:
                a = MapPlacement.Bottom;
                break;
              case MapPlacement.Bottom:
                a = MapPlacement.Top;
                break;
              default:
                Debugger.Break();
                break;
            }

            switch (target) {
              case MapPlacement.Left:
                b = MapPlacement.Right;
                break;
              case MapPlacement.Right:
                b = MapPlacement.Left;
                break;
              case MapPlacement.Top:
                b = MapPlacement.Bottom;
                break;
              case MapPlacement.Bottom:
                b = MapPlacement.Top;
                break;
              default:
                Debugger.Break();
                break;
            }

            first = getCanvas(a);

            // The first removal reflows the partner to Fill; the second removes it from Fill and
            // hides both splitters, leaving the grid empty for the two PlaceMap calls.
            RemoveMap(canvas);
            RemoveMap(first);

            PlaceMap(canvas, target);
            PlaceMap(first, b);
            #endregion
          } else {
            #region 1*2
            // Within the same split the partner sits opposite the start, so swapping cells turns
            // Left/Right into Right/Left.
            switch (start) {
              case MapPlacement.Top:
                a = MapPlacement.Bottom;
                break;
              case MapPlacement.Bottom:
                a = MapPlacement.Top;
                break;
              case MapPlacement.Left:
                a = MapPlacement.Right;
                break;
              case MapPlacement.Right:
                a = MapPlacement.Left;
                break;
              case MapPlacement.Fill:
              default:
                break;
            }

            b = start;
            first = getCanvas(a);
            SwapMaps(canvas, first);
            #endregion
          }
          break;
        // Three maps: a target held by another map is a swap; otherwise the moved map takes the
        // target and the other two are laid out around it by the switch below.
        case 3:
          #region 2*1
          second = null;
          third = null;

          bool bContainsTarget = false;
          if ((TakenPlaces & target) != MapPlacement.None)
            bContainsTarget = true;

          if (bContainsTarget) {
            second = getCanvas(target);
            this.SwapMaps(canvas, second);
          } else {
            MapPlacement _fill = MapPlacement.None;
            MapPlacement _toAlign = MapPlacement.None;

            MapPlacement place2 = MapPlacement.None;
            MapPlacement place3 = MapPlacement.None;
            List<MapPlacement> other = new List<MapPlacement>();
            // The other two placements are gathered in key order, so which one goes to _fill and
            // which to _toAlign depends on that order, not on where they sat. For example, target
            // Left sends them to TopRight and BottomRight.
            foreach (MapPlacement placement in m_maps.Keys) {
              if (placement != start) other.Add(placement);
            }

            second = getCanvas(other[0]); place2 = other[0];
            third = getCanvas(other[1]); place3 = other[1];


            #region 2*1 - place 1
            switch (target) {
              case MapPlacement.Left:
                _fill = MapPlacement.TopRight;
                _toAlign = MapPlacement.BottomRight;
                break;
              case MapPlacement.Right:
                _fill = MapPlacement.TopLeft;
                _toAlign = MapPlacement.BottomLeft;
                break;
              case MapPlacement.Top:
                _fill = MapPlacement.BottomLeft;
                _toAlign = MapPlacement.BottomRight;
                break;
              case MapPlacement.Bottom:
                _fill = MapPlacement.TopLeft;
                _toAlign = MapPlacement.TopRight;
                break;
              case MapPlacement.TopRight:
                _fill = MapPlacement.Left;
                _toAlign = MapPlacement.BottomRight;
                break;
              case MapPlacement.TopLeft:
                _fill = MapPlacement.Right;
                _toAlign = MapPlacement.BottomLeft;
                break;
              case MapPlacement.BottomRight:
                _fill = MapPlacement.Top;
                _toAlign = MapPlacement.BottomLeft;
                break;
              case MapPlacement.BottomLeft:
                _fill = MapPlacement.Right;
                _toAlign = MapPlacement.TopLeft;
                break;
            }
            #endregion

            // If a canvas or a computed placement is missing, the code breaks into the debugger
            // and leaves the arrangement unchanged; this break exits the outer switch.
            if (canvas == null || second == null || third == null
              || target == MapPlacement.None || _fill == MapPlacement.None || _toAlign == MapPlacement.None
            ) {
              Debugger.Break();
              break;
            }

            // Removed without reflow so that the three PlaceMap calls below start from an empty
            // grid.
            RemoveMap(canvas, false);
            RemoveMap(second, false);
            RemoveMap(third, false);

            #region 2*1 - place 2
            PlaceMap(canvas, target);
            PlaceMap(second, _fill);
            PlaceMap(third, _toAlign);
            #endregion
          }
          #endregion
          break;
        // Four maps: the move is a swap with whatever canvas getCanvas finds at the target.
        case 4:
          #region 2*2
          second = getCanvas(target);
          SwapMaps(canvas, second);
          #endregion
          break;
        default:
          Debugger.Break();
          break;
      }
    }

    /// <summary>
    /// Returns null for a placement that holds no map.
    /// </summary>
    private WorldCanvas getCanvas(MapPlacement place) {
      if (!m_maps.ContainsKey(place))
        return null;

      return m_maps[place];
    }

    /// <summary>
    /// Reverse lookup by value; returns None when canvas is not in m_maps.
    /// </summary>
    private MapPlacement getCanvasPlacement(WorldCanvas canvas) {
      MapPlacement result = MapPlacement.None;
      int idx = m_maps.IndexOfValue(canvas);
      if (idx != -1) {
        result = m_maps.Keys[idx];
      }
      return result;
    }

    /// <summary>
    /// Fills the culture table once, and later calls return at once. Keys are lowercase culture
    /// names, and each may appear only once because SortedList.Add throws on duplicates.
    /// </summary>
    private void createDefaultMaps() {
      if (m_defaultMaps != null && m_defaultMaps.Count > 0)
        return;

      m_defaultMaps = new SortedList<string, SvgMaps>();
      m_defaultMaps.Add("ar", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-sa", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-ae", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-bh", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-eg", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-iq", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-jo", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-fw", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-lb", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-ly", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-om", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-qa", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-sy", SvgMaps.MiddleEast);
      m_defaultMaps.Add("ar-ye", SvgMaps.MiddleEast);
      m_defaultMaps.Add("fa", SvgMaps.MiddleEast);
      m_defaultMaps.Add("fa-ir", SvgMaps.MiddleEast);
      m_defaultMaps.Add("he", SvgMaps.MiddleEast);
      m_defaultMaps.Add("he-il", SvgMaps.MiddleEast);
      m_defaultMaps.Add("syr", SvgMaps.MiddleEast);
      m_defaultMaps.Add("syr-sy", SvgMaps.MiddleEast);

      // Morocco
      m_defaultMaps.Add("ar-ma", SvgMaps.Morocco);

      // Europe
      m_defaultMaps.Add("be", SvgMaps.Europe);
      m_defaultMaps.Add("be-by", SvgMaps.Europe);
      m_defaultMaps.Add("bg", SvgMaps.Europe);
      m_defaultMaps.Add("bg-bg", SvgMaps.Europe);
      m_defaultMaps.Add("bs-latn-ba", SvgMaps.Europe);
      m_defaultMaps.Add("ca", SvgMaps.Europe);
      m_defaultMaps.Add("ca-es", SvgMaps.Europe);
      m_defaultMaps.Add("cs", SvgMaps.Europe);
      m_defaultMaps.Add("cs-cz", SvgMaps.Europe);
      m_defaultMaps.Add("cy-gb", SvgMaps.Europe);
      m_defaultMaps.Add("da", SvgMaps.Europe);
      m_defaultMaps.Add("da-dk", SvgMaps.Europe);
      m_defaultMaps.Add("en-gb", SvgMaps.Europe);
      m_defaultMaps.Add("en-ie", SvgMaps.Europe);
      m_defaultMaps.Add("el", SvgMaps.Europe);
      m_defaultMaps.Add("el-gr", SvgMaps.Europe);
      m_defaultMaps.Add("es", SvgMaps.Europe);
      m_defaultMaps.Add("es-es", SvgMaps.Europe);
      m_defaultMaps.Add("et", SvgMaps.Europe);
      m_defaultMaps.Add("et-ee", SvgMaps.Europe);
      m_defaultMaps.Add("eu", SvgMaps.Europe);
      m_defaultMaps.Add("eu-es", SvgMaps.Europe);
      m_defaultMaps.Add("fi", SvgMaps.Europe);
      m_defaultMaps.Add("fi-fi", SvgMaps.Europe);
      m_defaultMaps.Add("fo", SvgMaps.Europe);
      m_defaultMaps.Add("fo-fo", SvgMaps.Europe);
      m_defaultMaps.Add("fr", SvgMaps.Europe);
      m_defaultMaps.Add("fr-fr", SvgMaps.Europe);
      m_defaultMaps.Add("fr-be", SvgMaps.Europe);
      m_defaultMaps.Add("gl", SvgMaps.Europe);
      m_defaultMaps.Add("gl-es", SvgMaps.Europe);
      m_defaultMaps.Add("hr", SvgMaps.Europe);
      m_defaultMaps.Add("hr-hr", SvgMaps.Europe);
      m_defaultMaps.Add("hr-ba", SvgMaps.Europe);
      m_defaultMaps.Add("hu", SvgMaps.Europe);
      m_defaultMaps.Add("hu-hu", SvgMaps.Europe);
      m_defaultMaps.Add("hy", SvgMaps.Europe);
      m_defaultMaps.Add("it", SvgMaps.Europe);
      m_defaultMaps.Add("it-ch", SvgMaps.Europe);
      m_defaultMaps.Add("it-it", SvgMaps.Europe);
      m_defaultMaps.Add("lt", SvgMaps.Europe);
      m_defaultMaps.Add("lt-lt", SvgMaps.Europe);
      m_defaultMaps.Add("lv", SvgMaps.Europe);
      m_defaultMaps.Add("lv-lv", SvgMaps.Europe);
      m_defaultMaps.Add("nb-no", SvgMaps.Europe);
      m_defaultMaps.Add("nl", SvgMaps.Europe);
      m_defaultMaps.Add("nl-nl", SvgMaps.Europe);
      m_defaultMaps.Add("nl-be", SvgMaps.Europe);
      m_defaultMaps.Add("nn-no", SvgMaps.Europe);
      m_defaultMaps.Add("no", SvgMaps.Europe);
      m_defaultMaps.Add("pt", SvgMaps.Europe);
      m_defaultMaps.Add("pt-pt", SvgMaps.Europe);
      m_defaultMaps.Add("pt-br", SvgMaps.Europe);
      m_defaultMaps.Add("ro", SvgMaps.Europe);
      m_defaultMaps.Add("ro-ro", SvgMaps.Europe);
      m_defaultMaps.Add("se-fi", SvgMaps.Europe);
      m_defaultMaps.Add("se-no", SvgMaps.Europe);
      m_defaultMaps.Add("se-se", SvgMaps.Europe);
      m_defaultMaps.Add("sk", SvgMaps.Europe);
      m_defaultMaps.Add("sk-sk", SvgMaps.Europe);
      m_defaultMaps.Add("sl", SvgMaps.Europe);
      m_defaultMaps.Add("sl-si", SvgMaps.Europe);
      m_defaultMaps.Add("sma-no", SvgMaps.Europe);
      m_defaultMaps.Add("sma-se", SvgMaps.Europe);
      m_defaultMaps.Add("smj-no", SvgMaps.Europe);
      m_defaultMaps.Add("smj-se", SvgMaps.Europe);
      m_defaultMaps.Add("smn-fi", SvgMaps.Europe);
      m_defaultMaps.Add("sms-fi", SvgMaps.Europe);
      m_defaultMaps.Add("sr", SvgMaps.Europe);
      m_defaultMaps.Add("sr-latn-cs", SvgMaps.Europe);
      m_defaultMaps.Add("sr-latn-ba", SvgMaps.Europe);
      m_defaultMaps.Add("sr-cyrl-cs", SvgMaps.Europe);
      m_defaultMaps.Add("sr-cyrl-ba", SvgMaps.Europe);
      m_defaultMaps.Add("sv", SvgMaps.Europe);
      m_defaultMaps.Add("sv-se", SvgMaps.Europe);
      m_defaultMaps.Add("sv-fi", SvgMaps.Europe);

      // US
      m_defaultMaps.Add("en", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("en-us", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("en-bz", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("en-ca", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("en-029", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("en-jm", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-cr", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-do", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-mx", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-gt", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-hn", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-ni", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-pa", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-pr", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("es-sv", SvgMaps.NorthAmerica);
      m_defaultMaps.Add("fr-ca", SvgMaps.NorthAmerica);

      // Turkey
      m_defaultMaps.Add("tr", SvgMaps.Turkey);
      m_defaultMaps.Add("tr-tr", SvgMaps.Turkey);

      // Poland
      m_defaultMaps.Add("pl", SvgMaps.Poland);
      m_defaultMaps.Add("pl-pl", SvgMaps.Poland);

      // DACH
      m_defaultMaps.Add("de", SvgMaps.DACH);
      m_defaultMaps.Add("de-de", SvgMaps.DACH);
      m_defaultMaps.Add("de-at", SvgMaps.DACH);
      m_defaultMaps.Add("de-ch", SvgMaps.DACH);
      m_defaultMaps.Add("de-li", SvgMaps.DACH);
      m_defaultMaps.Add("de-lu", SvgMaps.DACH);
      m_defaultMaps.Add("fr-ch", SvgMaps.DACH);
      m_defaultMaps.Add("fr-lu", SvgMaps.DACH);

      // Asia
      m_defaultMaps.Add("id", SvgMaps.Asia);
      m_defaultMaps.Add("id-id", SvgMaps.Asia);
      m_defaultMaps.Add("ja", SvgMaps.Asia);
      m_defaultMaps.Add("ja-jp", SvgMaps.Asia);
      m_defaultMaps.Add("kn", SvgMaps.Asia);
      m_defaultMaps.Add("kn-in", SvgMaps.Asia);
      m_defaultMaps.Add("ko", SvgMaps.Asia);
      m_defaultMaps.Add("ko-kr", SvgMaps.Asia);
      m_defaultMaps.Add("kok", SvgMaps.Asia);
      m_defaultMaps.Add("kok-in", SvgMaps.Asia);
      m_defaultMaps.Add("mn", SvgMaps.Asia);
      m_defaultMaps.Add("mn-mn", SvgMaps.Asia);
      m_defaultMaps.Add("mr", SvgMaps.Asia);
      m_defaultMaps.Add("mr-in", SvgMaps.Asia);
      m_defaultMaps.Add("ms", SvgMaps.Asia);
      m_defaultMaps.Add("ms-my", SvgMaps.Asia);
      m_defaultMaps.Add("ms-bn", SvgMaps.Asia);
      m_defaultMaps.Add("pa", SvgMaps.Asia);
      m_defaultMaps.Add("pa-in", SvgMaps.Asia);
      m_defaultMaps.Add("ru", SvgMaps.Asia);
      m_defaultMaps.Add("ru-ru", SvgMaps.Asia);
      m_defaultMaps.Add("sa", SvgMaps.Asia);
      m_defaultMaps.Add("sa-in", SvgMaps.Asia);
      m_defaultMaps.Add("ta", SvgMaps.Asia);
      m_defaultMaps.Add("ta-in", SvgMaps.Asia);
      m_defaultMaps.Add("te", SvgMaps.Asia);
      m_defaultMaps.Add("te-in", SvgMaps.Asia);
      m_defaultMaps.Add("th", SvgMaps.Asia);
      m_defaultMaps.Add("th-th", SvgMaps.Asia);
      m_defaultMaps.Add("tt-ru", SvgMaps.Asia);
      m_defaultMaps.Add("tt", SvgMaps.Asia);
      m_defaultMaps.Add("uk", SvgMaps.Asia);
      m_defaultMaps.Add("uk-ua", SvgMaps.Asia);
      m_defaultMaps.Add("vi", SvgMaps.Asia);
      m_defaultMaps.Add("vi-vn", SvgMaps.Asia);
      m_defaultMaps.Add("zh-cn", SvgMaps.Asia);
      m_defaultMaps.Add("zh-hk", SvgMaps.Asia);
      m_defaultMaps.Add("zh-chs", SvgMaps.Asia);
      m_defaultMaps.Add("zh-cht", SvgMaps.Asia);
      m_defaultMaps.Add("zh-mo", SvgMaps.Asia);
      m_defaultMaps.Add("zh-sg", SvgMaps.Asia);
      m_defaultMaps.Add("zh-tw", SvgMaps.Asia);
      // just guessing
      m_defaultMaps.Add("hi", SvgMaps.Asia);
      m_defaultMaps.Add("hi-in", SvgMaps.Asia);
      m_defaultMaps.Add("gu", SvgMaps.Asia);
      m_defaultMaps.Add("gu-in", SvgMaps.Asia);
    }

    /// <summary>
    /// Picks the default map from the current culture name, lowercased: "de-DE" becomes "de-de",
    /// which gives DACH. Only exact keys match, so "en-AU" is not in the table, is not reduced to
    /// "en", and falls back to World_All.
    /// </summary>
    private SvgMaps getDefaultMap() {
      System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
      // CultureInfo.ToString returns the culture name, such as "pt-BR", which is lowercased to
      // match the table keys.
      String tempStr = ci.ToString().ToLower();

      this.createDefaultMaps();
      if (m_defaultMaps.ContainsKey(tempStr))
        return m_defaultMaps[tempStr];
      else
        return SvgMaps.World_All;
    }
  }
}
