/*
 * Arranges tab groups (TabsControlUC) in MainGrid as columns or rows, with a GridSplitter between
 * neighbours. Children and grid definitions alternate group, splitter, group, so each group sits
 * at an even index and its neighbouring group is two indexes away. Each group's context menu is
 * rebuilt whenever it opens. Its commands move tabs between groups, close a tab, or raise
 * evtRunTabData, evtSaveTabData or evtRefresh with the tab's content. When a group empties,
 * Ob_evtBlank removes it with one splitter and renumbers the remaining children; evtResetUI is
 * raised once the grid is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TabsControlUC
{
    public partial class TabsMainControl : UserControl
    {
        #region Fields

        /// <summary>
        /// This is to say whether layout is horizontal or vertical
        /// </summary>
        private bool IsHorizontal = false;

        /// <summary>
        /// To save last selected page
        /// </summary>
        public string strLastPage = "";

        #endregion Fields

        #region Events

        /// <summary>
        /// Reset UI
        /// </summary>
        public event EventHandler evtResetUI;

        /// <summary>
        /// To save current item as context menu
        /// </summary>
        public event EventHandler evtSaveTabData;

        /// <summary>
        /// To run current select tab item as context menu
        /// </summary>
        public event EventHandler evtRunTabData;

        /// <summary>
        /// To refresh current select tab item as context menu
        /// </summary>
        public event EventHandler evtRefresh;
        #endregion Events

        #region Ctor

        public TabsMainControl()
        {
            InitializeComponent();
        }

        #endregion Ctor

        #region Private Event

        /// <summary>
        /// The sender is the group that forwarded the opening, and its contextMenuTabItem is the
        /// tab whose own menu is being filled. The menu is cleared and rebuilt every time so that
        /// the commands match the current layout.
        /// </summary>
        private void Ob_OnContextMenuOpening(object sender, EventArgs e)
        {
            try
            {
                TabsControlUC tabsControlUC = sender as TabsControlUC;
                ContextMenu obMenu = tabsControlUC.contextMenuTabItem.ContextMenu;
                obMenu.Items.Clear();

                // Each item's Name is the command key that ObMenuItem_Click switches on, and its
                // Tag is the group, so the click handler knows where to act.
                AddMenuItem(obMenu, "Run", "run", tabsControlUC);
                AddMenuItem(obMenu, "Save", "save", tabsControlUC);
                AddMenuItem(obMenu, "Refresh", "refresh", tabsControlUC);
                AddMenuItem(obMenu, "Close", "close", tabsControlUC);


                // Split and move commands are offered only when the grid has more than one child
                // or the only group holds more than one tab. A single group with one tab gets just
                // the four basic commands.
                if ((this.MainGrid.Children.Count > 1) || ((this.MainGrid.Children.Count == 1) && (tabsControlUC.TabCtrl.Items.Count > 1)))
                {
                    // A new group can be split off only from a group with at least two tabs, so
                    // the source group never becomes empty. IsHorizontal decides whether the split
                    // adds a column or a row.
                    bool IsVertical = (tabsControlUC.TabCtrl.Items.Count > 1) && !IsHorizontal;

                    bool IsLeftVisible = false;
                    bool IsRightVisible = false;


                    // Move commands follow the group's position: the first group may move a tab to
                    // the next group, the last group to the previous one, and middle groups both
                    // ways. Example: for [G0, S, G1, S, G2], G0 gets "next", G2 gets "prev" and G1
                    // gets both.
                    if (this.MainGrid.Children.Count > 1)
                    {
                        int index = MainGrid.Children.IndexOf(tabsControlUC);

                        if (index != -1)
                        {
                            if (index == 0)
                            {
                                IsLeftVisible = true;
                            }

                            else if (index == this.MainGrid.Children.Count - 1)
                            {
                                IsRightVisible = true;
                            }

                            else
                            {
                                IsRightVisible = true;
                                IsLeftVisible = true;
                            }
                        }
                    }

                    if (tabsControlUC.contextMenuTabItem != null)
                    {
                        if (tabsControlUC.contextMenuTabItem.ContextMenu != null)
                        {
                            if (IsVertical)
                            {
                                AddMenuItem(obMenu, "New Vertical Tabs Group", "vertical", tabsControlUC);
                            }
                            else if (tabsControlUC.TabCtrl.Items.Count > 1)
                            {
                                // Reaching this branch means the group has more than one tab but
                                // IsHorizontal is true, so the split adds a row.
                                AddMenuItem(obMenu, "New Horizontal Tabs Group", "horizontal", tabsControlUC);
                            }

                            if (IsLeftVisible)
                            {
                                AddMenuItem(obMenu, "Move to next tabs group", "next", tabsControlUC);
                            }

                            if (IsRightVisible)
                            {
                                AddMenuItem(obMenu, "Move to previous tabs group", "prev", tabsControlUC);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// For each tab control we are creating menu item
        /// </summary>
        /// <param name="obMenu">context menu obj.</param>
        /// <param name="strHeader">header for menu item</param>
        /// <param name="strName">name</param>
        /// <param name="obTagValue">tag value</param>
        private void AddMenuItem(ContextMenu obMenu, string strHeader, string strName, object obTagValue)
        {
            try
            {
                MenuItem obMenuItem = new MenuItem();
                obMenuItem.Header = strHeader;
                obMenuItem.Name = strName;
                obMenuItem.Tag = obTagValue;
                obMenuItem.Click += ObMenuItem_Click;
                obMenu.Items.Add(obMenuItem);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To perform tasks as per context menu item
        /// </summary>
        /// <param name="sender">menu item</param>
        /// <param name="e">routed args</param>
        private void ObMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu item's Name carries the command key, and its Tag carries the group the
                // menu was opened on.
                MenuItem menuItem = sender as MenuItem;

                TabsControlUC uc = menuItem.Tag as TabsControlUC;

                string strHeader = menuItem.Name;

                switch (strHeader)
                {
                    // MoveTab takes the tab out of its group first, because a WPF element can have
                    // only one logical parent. A new column group holding that same tab is then
                    // appended.
                    case "vertical":
                        uc.MoveTab(uc.contextMenuTabItem);
                        AddTabInVertical("", "", "", null, uc.contextMenuTabItem);
                        break;
                    case "horizontal":
                        uc.MoveTab(uc.contextMenuTabItem);
                        AddHorizontal("", "", "", null, uc.contextMenuTabItem);
                        break;
                    // The next group is two children further on, past the splitter between them;
                    // if there is none, nothing happens.
                    case "next":
                        TabsControlUC tabsControlUC = null;
                        int index = MainGrid.Children.IndexOf(uc);

                        if (index != -1)
                        {
                            if (index + 2 < MainGrid.Children.Count)
                            {
                                tabsControlUC = MainGrid.Children[index + 2] as TabsControlUC;
                            }
                        }

                        // The target group is captured before MoveTab. If the move empties the
                        // source group, Ob_evtBlank removes it from MainGrid during MoveTab and
                        // indexes shift, but the held reference still points to the right group.
                        if (tabsControlUC != null)
                        {
                            uc.MoveTab(uc.contextMenuTabItem);
                            tabsControlUC.AddTabItem(uc.contextMenuTabItem);
                        }
                        break;
                    case "prev":
                        TabsControlUC tabsControlUC1 = null;
                        int index1 = MainGrid.Children.IndexOf(uc);

                        if (index1 != -1)
                        {
                            // The previous group is two children back; a group at index 0 has
                            // none.
                            if (index1 - 2 >= 0)
                            {
                                tabsControlUC1 = MainGrid.Children[index1 - 2] as TabsControlUC;
                            }
                        }

                        if (tabsControlUC1 != null)
                        {
                            uc.MoveTab(uc.contextMenuTabItem);
                            tabsControlUC1.AddTabItem(uc.contextMenuTabItem);
                        }
                        break;
                    case "close":
                        // Closes the tab through its own close handler, which may empty the group
                        // and so trigger Ob_evtBlank.
                        uc.contextMenuTabItem.CloseButton_MouseLeftButtonDown(null, null);
                        break;
                    case "save":
                        // Save, Run and Refresh only raise events with the tab's content as sender
                        // and null args; what happens next is up to the subscribers.
                        evtSaveTabData?.Invoke(uc.contextMenuTabItem.Content, null);
                        break;
                    case "run":
                        evtRunTabData?.Invoke(uc.contextMenuTabItem.Content, null);
                        break;
                    case "refresh":
                        evtRefresh?.Invoke(uc.contextMenuTabItem.Content, null);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes an emptied group together with one adjacent splitter and their two grid
        /// definitions, which keeps the group/splitter alternation. The sender is the group, as
        /// re-raised by TabsControlUC.
        /// </summary>
        private void Ob_evtBlank(object sender, EventArgs e)
        {
            try
            {
                TabsControlUC obUc = sender as TabsControlUC;

                int index = MainGrid.Children.IndexOf(obUc);

                if (index != -1)
                {
                    if (!IsHorizontal)
                    {
                        // When the only group goes, all definitions and children are cleared, so
                        // the next first-group call starts from an empty grid.
                        if (MainGrid.Children.Count == 1)
                        {
                            MainGrid.ColumnDefinitions.Clear();
                            MainGrid.Children.Clear();
                        }
                        else
                        {
                            // The last group is removed with the splitter before it, and any other
                            // group with the splitter after it. Example: in [G0, S, G1, S, G2],
                            // removing G2 (index 4) drops indexes 4 and 3.
                            if (index == MainGrid.ColumnDefinitions.Count - 1)
                            {
                                // Removing obUc first leaves the splitter at index - 1 in place,
                                // because only later elements shift.
                                MainGrid.Children.Remove(obUc);
                                MainGrid.Children.RemoveAt(index - 1);
                                MainGrid.ColumnDefinitions.RemoveAt(index);
                                MainGrid.ColumnDefinitions.RemoveAt(index - 1);
                            }
                            else
                            {
                                // Removing at the same index twice takes the group and then the
                                // splitter that slid into its place. Example: removing G1 at index
                                // 2 leaves [G0, S, G2].
                                MainGrid.Children.RemoveAt(index);
                                MainGrid.Children.RemoveAt(index);
                                MainGrid.ColumnDefinitions.RemoveAt(index);
                                MainGrid.ColumnDefinitions.RemoveAt(index);
                            }

                            // Children are renumbered 0, 1, 2 and so on in order, so each sits in
                            // the column of its own index again, matching the shortened
                            // definitions. Example: G0, S, G2 get columns 0, 1 and 2.
                            int intCounter = 0;
                            foreach (UIElement child in MainGrid.Children)
                            {
                                Grid.SetColumn(child, intCounter);
                                intCounter++;
                            }
                        }
                    }
                    else
                    {
                        // The same removal and renumbering as for columns, applied to rows.
                        if (MainGrid.Children.Count == 1)
                        {
                            MainGrid.RowDefinitions.Clear();
                            MainGrid.Children.Clear();
                        }
                        else
                        {
                            if (index == MainGrid.RowDefinitions.Count - 1)
                            {
                                MainGrid.Children.Remove(obUc);
                                MainGrid.Children.RemoveAt(index - 1);
                                MainGrid.RowDefinitions.RemoveAt(index);
                                MainGrid.RowDefinitions.RemoveAt(index - 1);
                            }
                            else
                            {
                                MainGrid.Children.RemoveAt(index);
                                MainGrid.Children.RemoveAt(index);
                                MainGrid.RowDefinitions.RemoveAt(index);
                                MainGrid.RowDefinitions.RemoveAt(index);
                            }

                            int intCounter = 0;
                            foreach (UIElement child in MainGrid.Children)
                            {
                                Grid.SetRow(child, intCounter);
                                intCounter++;
                            }
                        }
                    }
                }

                // This check also runs when the sender was not found (index -1). evtResetUI is
                // raised, with null sender and args, whenever the grid ends up empty.
                if (MainGrid.Children.Count == 0)
                {
                    evtResetUI?.Invoke(null, null);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion Private Event

        #region Private Method

        /// <summary>
        /// Builds a group holding one new tab and subscribes it to this control's handlers. A
        /// column or row of -1 leaves that attached property unset. The caller adds the result to
        /// MainGrid; the result is null if construction threw.
        /// </summary>
        public TabsControlUC CreateTabControlUC(string strName, string strToolTip, string strTagInfo, object obContent, int intColumn, int intRow, int index)
        {
            TabsControlUC obTabControlUC = null;
            try
            {
                obTabControlUC = new TabsControlUC(strName, strToolTip, strTagInfo, obContent);
                obTabControlUC.intIndex = index;
                obTabControlUC.evtBlank += Ob_evtBlank;
                obTabControlUC.OnContextMenuOpening += Ob_OnContextMenuOpening;
                //Event for double click
                obTabControlUC.evtRefresh += Ob_evtRefresh;

                if (intColumn != -1)
                {
                    Grid.SetColumn(obTabControlUC, intColumn);
                }
                if (intRow != -1)
                {
                    Grid.SetRow(obTabControlUC, intRow);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

            return obTabControlUC;
        }

        /// <summary>
        /// Same as the overload above, except that the group starts with an existing tab item, as
        /// happens when a tab is split off into a new group.
        /// </summary>
        public TabsControlUC CreateTabControlUC(CloseEnabledTabItem obTabItem, int intColumn, int intRow, int index)
        {
            TabsControlUC obTabControlUC = null;
            try
            {
                obTabControlUC = new TabsControlUC(obTabItem);
                obTabControlUC.intIndex = index;
                obTabControlUC.evtBlank += Ob_evtBlank;
                obTabControlUC.OnContextMenuOpening += Ob_OnContextMenuOpening;
                //Event for double click
                obTabControlUC.evtRefresh += Ob_evtRefresh;

                if (intColumn != -1)
                {
                    Grid.SetColumn(obTabControlUC, intColumn);
                }
                if (intRow != -1)
                {
                    Grid.SetRow(obTabControlUC, intRow);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

            return obTabControlUC;
        }

        /// <summary>
        /// Relays a header double-click; the sender is the tab's content, as set by TabsControlUC.
        /// </summary>
        private void Ob_evtRefresh(object sender, EventArgs e)
        {
            evtRefresh?.Invoke(sender, e);
        }

        /// <summary>
        /// Add tabs in vertical manner
        /// </summary>
        /// <param name="strName">tab name</param>
        /// <param name="strToolTip">tooltip</param>
        /// <param name="strTagInfo">additional informtaion of tab</param>
        /// <param name="obContent">tab content</param>
        private void AddTabInVertical(string strName, string strToolTip, string strTagInfo, object obContent, CloseEnabledTabItem obTabItem)
        {
            try
            {
                // An Auto-width column is added for the splitter and then a star column for the
                // new group, so the columns alternate content, splitter, content.
                ColumnDefinition contentColumn = new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                };

                ColumnDefinition splitterColumn = new ColumnDefinition
                {
                    Width = GridLength.Auto
                };

                MainGrid.ColumnDefinitions.Add(splitterColumn);

                // A width of 3 and a NaN (auto) height give a thin bar stretched over the row,
                // which drags the columns on either side.
                GridSplitter splitter = new GridSplitter
                {
                    Width = 3,
                    Height = double.NaN,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Background = Brushes.Gray
                };

                // The splitter takes the column just added, which is the last one.
                Grid.SetColumn(splitter, MainGrid.ColumnDefinitions.Count - 1);

                // Position of the new group. After the splitter column is added, the count is
                // even. Example: one existing column plus the splitter gives 2, so the second
                // group gets position 1, and the third group gets 4 / 2 = 2.
                int intTempCounter = MainGrid.ColumnDefinitions.Count / 2;

                MainGrid.ColumnDefinitions.Add(contentColumn);

                TabsControlUC ob = null;

                if (obTabItem == null)
                    ob = CreateTabControlUC(strName, strToolTip, strTagInfo, obContent, MainGrid.ColumnDefinitions.Count - 1, -1, intTempCounter);
                else
                    ob = CreateTabControlUC(obTabItem, MainGrid.ColumnDefinitions.Count - 1, -1, intTempCounter);

                // The splitter is added before the group so that the children keep the same order
                // as the columns, which Ob_evtBlank and the next/prev lookups rely on.
                MainGrid.Children.Add(splitter);
                MainGrid.Children.Add(ob);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Add tabs in horizontal manner
        /// </summary>
        /// <param name="strName">tab name</param>
        /// <param name="strToolTip">tooltip</param>
        /// <param name="strTagInfo">additional informtaion of tab</param>
        /// <param name="obContent">tab content</param>
        private void AddHorizontal(string strName, string strToolTip, string strTagInfo, object obContent, CloseEnabledTabItem obTabItem)
        {
            try
            {
                // Row version of AddTabInVertical: an Auto row for a splitter 3 units high, then a
                // star row for the new group.
                RowDefinition contentRow = new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Star)
                };

                RowDefinition splitterRow = new RowDefinition
                {
                    Height = GridLength.Auto
                };

                MainGrid.RowDefinitions.Add(splitterRow);

                GridSplitter splitter = new GridSplitter
                {
                    Width = double.NaN,
                    Height = 3,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Background = Brushes.Gray
                };

                Grid.SetRow(splitter, MainGrid.RowDefinitions.Count - 1);

                // Group position worked out from the row count, in the same way as in
                // AddTabInVertical.
                int intTempCounter = MainGrid.RowDefinitions.Count / 2;

                MainGrid.RowDefinitions.Add(contentRow);

                TabsControlUC ob = null;

                if (obTabItem == null)
                    ob = CreateTabControlUC(strName, strToolTip, strTagInfo, obContent, -1, MainGrid.RowDefinitions.Count - 1, intTempCounter);
                else
                    ob = CreateTabControlUC(obTabItem, -1, MainGrid.RowDefinitions.Count - 1, intTempCounter);

                MainGrid.Children.Add(splitter);
                MainGrid.Children.Add(ob);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion Private Method

        #region Public Method

        /// <summary>
        /// To add new tab in vertical arrangement
        /// </summary>
        /// <param name="obContent">tab content control</param>
        /// <param name="strTabName">tab name</param>
        /// <param name="strToolTip">tooltip</param>
        /// <param name="strTagInfo">tag value</param>
        public void AddNewTabVertical(object obContent, string strTabName, string strToolTip, string strTagInfo)
        {
            try
            {
                // Only an empty grid gets a first column group, with position 0. Otherwise the tab
                // is opened or reselected through AddNewTab, and no new group is made.
                if (MainGrid.ColumnDefinitions.Count == 0 && MainGrid.RowDefinitions.Count == 0)
                {
                    // Marks the layout as column-based; the context menu and Ob_evtBlank read this
                    // flag.
                    IsHorizontal = false;
                    ColumnDefinition contentColumn = new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    };
                    MainGrid.ColumnDefinitions.Add(contentColumn);

                    TabsControlUC ob = CreateTabControlUC(strTabName, strToolTip, strTagInfo, obContent, 0, -1, 0);
                    MainGrid.Children.Add(ob);
                }
                else
                {
                    AddNewTab(obContent, strTabName, strToolTip, strTagInfo);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To add tabs horizontally
        /// </summary>
        /// <param name="obContent">tab content control</param>
        /// <param name="strTabName">tab name</param>
        /// <param name="strToolTip">tooltip</param>
        /// <param name="strTagInfo">tag value</param>
        public void AddTabHorizontally(object obContent, string strTabName, string strToolTip, string strTagInfo)
        {
            try
            {
                // When a column layout exists, the tab simply joins it through AddNewTab.
                if (!IsHorizontal && MainGrid.ColumnDefinitions.Count > 0)
                {
                    AddNewTab(obContent, strTabName, strToolTip, strTagInfo);
                }
                else if (MainGrid.RowDefinitions.Count == 0)
                {
                    // With no rows yet, a row-based layout is started, with a first group in row
                    // 0.
                    IsHorizontal = true;
                    RowDefinition contentrow = new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    };
                    MainGrid.RowDefinitions.Add(contentrow);

                    TabsControlUC ob = CreateTabControlUC(strTabName, strToolTip, strTagInfo, obContent, -1, 0, 0);
                    MainGrid.Children.Add(ob);
                }
                else
                {
                    // A row layout already exists, so every call appends a new row group for the
                    // tab, without the tag check that AddNewTab makes.
                    AddHorizontal(strTabName, strToolTip, strTagInfo, obContent, null);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens a tab unless a tab with the same tag already exists in some group; in that case
        /// the existing tab is selected instead. On an empty grid nothing is added.
        /// </summary>
        public void AddNewTab(object obContent, string strTabName, string strToolTip, string strTagInfo)
        {
            try
            {
                if (MainGrid.Children.Count > 0)
                {
                    bool IsClear = true;
                    foreach (var ob in MainGrid.Children)
                    {
                        if (ob is TabsControlUC)
                        {
                            // Passing true selects the match within its group, and the search
                            // stops at the first group that has one.
                            TabItem obTabItem = (ob as TabsControlUC).GetTabAsPerTag(strTagInfo, true);

                            if (obTabItem != null)
                            {
                                IsClear = false;
                                break;
                            }
                        }
                    }

                    if (IsClear)
                    {
                        // The last child is the most recently added group, because each splitter
                        // is added before its group; the new tab goes there.
                        TabsControlUC tabs = MainGrid.Children[MainGrid.Children.Count - 1] as TabsControlUC;
                        tabs.AddTabItem(strTabName, strToolTip, strTagInfo, obContent);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        #endregion Public Method
    }
}
