/*
 * Extends a WPF tab item with a close image and a double-clickable header, both taken from its
 * control template. OnApplyTemplate wires these template parts and installs an empty context menu;
 * the menu's opening is forwarded through OnContextMenuOpening so the owner can fill it. Clicking
 * the close image removes the item from its parent TabControl and raises OnEmptyTabControl if that
 * leaves the control with no items. Double-clicking the header raises the bubbling TabHeaderClick
 * routed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TabsControlUC
{
    [Serializable]
    public class CloseEnabledTabItem : TabItem
    {
        /// <summary>
        /// Bubbling strategy, so a handler can also be attached on an ancestor of the item, such as
        /// its TabControl.
        /// </summary>
        public static readonly RoutedEvent TabHeaderClickEvent = EventManager.RegisterRoutedEvent(
    "TabHeaderClick", RoutingStrategy.Bubble,
    typeof(RoutedEventHandler), typeof(CloseEnabledTabItem));


        public event RoutedEventHandler TabHeaderClick
        {
            add { this.AddHandler(TabHeaderClickEvent, value); }
            remove { this.RemoveHandler(TabHeaderClickEvent, value); }
        }

        public event EventHandler OnEmptyTabControl;

        public event EventHandler OnContextMenuOpening;

        public override void OnApplyTemplate()

        {
            base.OnApplyTemplate();
            if (GetTemplateChild("tabItemCloseButton") is Image image)
            {
                // Each handler is removed before it is added so that applying the template again
                // does not attach it twice.
                image.MouseLeftButtonDown -= CloseButton_MouseLeftButtonDown;
                image.MouseLeftButtonDown += CloseButton_MouseLeftButtonDown;
            }

            if (GetTemplateChild("gridHeader") is Grid gridHeader)
            {
                gridHeader.MouseLeftButtonDown -= headerGrid_MouseLeftButtonDown;
                gridHeader.MouseLeftButtonDown += headerGrid_MouseLeftButtonDown;

                // Every template application gives the item a new, empty ContextMenu, whose
                // entries are filled in by whoever handles OnContextMenuOpening.
                ContextMenu menu = new ContextMenu();

                this.ContextMenu = menu;

                this.ContextMenuOpening -= HeaderGrid_ContextMenuOpening;
                this.ContextMenuOpening += HeaderGrid_ContextMenuOpening;
            }
        }

        private void HeaderGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            OnContextMenuOpening?.Invoke(this, e);
            
        }


        /// <summary>
        /// Uses neither sender nor e, so it can be called with null arguments to detach the item
        /// from code. OnEmptyTabControl receives the now-empty TabControl as its sender, not this
        /// item.
        /// </summary>
        public void CloseButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Parent is TabControl tabControl)
                {
                    tabControl.Items.Remove(this);

                    if (tabControl.Items.Count == 0)
                    {
                        OnEmptyTabControl?.Invoke(tabControl, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        void headerGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click (ClickCount 2) raises the event. A single click does nothing
            // here, and the mouse event is not marked handled.
            if (e.ClickCount == 2) this.RaiseEvent(new RoutedEventArgs(TabHeaderClickEvent, this));
        }
    }
}
