/*
 * Hosts one group of CloseEnabledTabItem tabs in TabCtrl and relays their events to the owning
 * layout. Every added item gets its double-click, empty-control and context-menu-opening events
 * wired to private handlers. These handlers re-raise the events as evtRefresh (with the tab's
 * content as sender), evtBlank and OnContextMenuOpening (both with this control as sender). The
 * item whose menu opened is kept in contextMenuTabItem so that listeners can act on it. MoveTab
 * detaches an item so another group can take it, and GetTabAsPerTag finds a tab by the string form
 * of its Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TabsControlUC
{
    public partial class TabsControlUC : UserControl
    {
        public event EventHandler evtBlank;

        public event EventHandler OnContextMenuOpening;

        public event EventHandler evtRefresh;

        /// <summary>
        /// Position of this group among the owning layout's groups, assigned when the group is
        /// created. It stays -1 until then.
        /// </summary>
        public int intIndex = -1;

        /// <summary>
        /// Last tab whose context menu began opening, or null until one does; the menu command
        /// handlers read it to know which tab to act on.
        /// </summary>
        public CloseEnabledTabItem contextMenuTabItem = null;

        public TabsControlUC(CloseEnabledTabItem obTabItem)
        {
            InitializeComponent();

            // A null item leaves the group with no tabs.
            if (obTabItem != null)
            {
                AddTabItem(obTabItem);
            }
        }

        public TabsControlUC(string strName, string strToolTip, string strTagInfo, object obContent)
        {
            InitializeComponent();

            AddTabItem(strName, strToolTip, strTagInfo, obContent);
        }

        public void AddTabItem(CloseEnabledTabItem obTabItem)
        {
            try
            {
                // The item's events are hooked before it is added. MoveTab unhooks the same three
                // handlers, so an item moved between groups reports to only one group at a time.
                obTabItem.TabHeaderClick += ObTabItem_TabHeaderDoubleClick;
                obTabItem.OnEmptyTabControl += ObTabItem_OnEmptyTabControl;
                obTabItem.OnContextMenuOpening += ObTabItem_OnContextMenuOpening;
                TabCtrl.Items.Add(obTabItem);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        public void AddTabItem(string strName, string strTooltip, string strTagInfo, object obContent)
        {
            try
            {
                CloseEnabledTabItem obTabItem = new CloseEnabledTabItem();
                obTabItem.TabHeaderClick += ObTabItem_TabHeaderDoubleClick;
                obTabItem.OnEmptyTabControl += ObTabItem_OnEmptyTabControl;
                obTabItem.OnContextMenuOpening += ObTabItem_OnContextMenuOpening;
                obTabItem.Header = strName;
                obTabItem.ToolTip = strTooltip;
                obTabItem.Tag = strTagInfo;

                // A null content is replaced by an empty TextBox, so the tab always has a body.
                if (obContent != null)
                {
                    obTabItem.Content = obContent;
                }
                else
                {
                    obTabItem.Content = new TextBox();
                }

                // Set before the item is added, so the new tab becomes the selected one.
                obTabItem.IsSelected = true;

                TabCtrl.Items.Add(obTabItem);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        public void MoveTab(CloseEnabledTabItem obTabItem)
        {
            try
            {
                // The close handler runs first, while this group's handlers are still attached; if
                // removing the item empties TabCtrl, evtBlank fires and the layout can drop this
                // group. Only afterwards are the handlers removed, so the item can join another
                // group without raising events here.
                obTabItem.CloseButton_MouseLeftButtonDown(null, null);
                obTabItem.TabHeaderClick -= ObTabItem_TabHeaderDoubleClick;
                obTabItem.OnEmptyTabControl -= ObTabItem_OnEmptyTabControl;
                obTabItem.OnContextMenuOpening -= ObTabItem_OnContextMenuOpening;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Remembers the tab item whose context menu is opening and forwards the event
        /// </summary>
        /// <param name="sender">tab item</param>
        /// <param name="e">routed args</param>
        private void ObTabItem_OnContextMenuOpening(object sender, EventArgs e)
        {
            // A sender that is not a CloseEnabledTabItem stores null.
            contextMenuTabItem = sender as CloseEnabledTabItem;

            OnContextMenuOpening?.Invoke(this, e);
        }

        private void ObTabItem_OnEmptyTabControl(object sender, EventArgs e)
        {
            try
            {
                if (evtBlank != null)
                {
                    // Re-raised with this control as sender, in place of the TabControl the item
                    // passed, so the layout can find the group in its grid.
                    evtBlank(this, e); 
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        private void ObTabItem_TabHeaderDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The tab's content, not the tab itself, becomes the sender of evtRefresh, and the
                // args are null.
                object obContent = (sender as CloseEnabledTabItem).Content;
                evtRefresh?.Invoke(obContent, null);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To get selected tab item
        /// </summary>
        /// <returns>selected tab item</returns>
        public TabItem GetSelectedTab()
        {
            // Returns null when nothing is selected or when the selected item is not a
            // CloseEnabledTabItem.
            return TabCtrl.SelectedItem as CloseEnabledTabItem;
        }

        /// <summary>
        /// To get tab item as per matching TAG
        /// </summary>
        /// <returns>tabitem</returns>
        public TabItem GetTabAsPerTag(string strTagInfo, bool IsSelect)
        {
            TabItem obTabItem = null;
            try
            {
                foreach (var item in TabCtrl.Items)
                {
                    // Compares the Tag's string form with strTagInfo by ordinary string equality,
                    // and the first match wins. Example: with tags "a", "b", "a" and strTagInfo
                    // "a", the first tab is returned and selected.
                    if ((item as CloseEnabledTabItem)?.Tag?.ToString() == strTagInfo)
                    {
                        obTabItem = item as CloseEnabledTabItem;

                        if (IsSelect)
                        {
                            obTabItem.IsSelected = true;
                        }

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

            // Null when no tab matches or when an exception was caught and printed.
            return obTabItem;
        }
    }
}
