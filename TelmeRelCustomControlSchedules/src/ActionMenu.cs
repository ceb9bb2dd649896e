using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using VisualPanel;

namespace TelmeRel.CustomControl.Schedules
{
    /// <summary>
    /// The actions on the selected schedules: one button per item
    /// </summary>
    public class ActionMenu : UserControl
    {
        public WrapPanel ActionWrap;

        /// <summary>
        /// sender = the chosen VisualPanelData
        /// </summary>
        public event EventHandler evtSelected;

        public ActionMenu()
        {
            ActionWrap = new WrapPanel();
            ActionWrap.Orientation = Orientation.Horizontal;
            this.Content = ActionWrap;
        }

        public void DisplayActionMenu(List<VisualPanelData> lstVisualData)
        {
            try
            {
                TelmeRel.Library.StyleLibrary obStyleLibrary = TelmeRel.Library.StyleLibrary.Instance();
                ActionWrap.Children.Clear();
                foreach (VisualPanelData obData in lstVisualData)
                {
                    StackPanel ItemStack = new StackPanel();
                    ItemStack.Orientation = Orientation.Horizontal;
                    Image ItemImg = new Image();
                    ItemImg.Width = 16;
                    ItemImg.Height = 16;
                    ItemImg.Margin = new Thickness(0, 0, 5, 0);
                    if (!string.IsNullOrEmpty(obData.strImagePath))
                    {
                        ItemImg.Source = new BitmapImage(new Uri(obData.strImagePath, UriKind.RelativeOrAbsolute));
                    }
                    ItemStack.Children.Add(ItemImg);
                    ItemStack.Children.Add(new TextBlock() { Text = obData.strName });

                    Button ItemBtn = new Button();
                    ItemBtn.Content = ItemStack;
                    ItemBtn.Margin = new Thickness(0, 0, 10, 0);
                    ItemBtn.Padding = new Thickness(5, 2, 5, 2);
                    ItemBtn.FontFamily = obStyleLibrary.ffApp;
                    ItemBtn.FontSize = obStyleLibrary.dbContentFontSize;
                    ItemBtn.Click += (sender, e) => evtSelected?.Invoke(obData, EventArgs.Empty);
                    ActionWrap.Children.Add(ItemBtn);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
