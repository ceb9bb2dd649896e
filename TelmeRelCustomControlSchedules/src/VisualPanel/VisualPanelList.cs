using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VisualPanel
{
    /// <summary>
    /// A list of items (image and name) to choose one from
    /// </summary>
    public class VisualPanelList : UserControl
    {
        public StackPanel ItemStack;

        /// <summary>
        /// sender = the chosen VisualPanelData
        /// </summary>
        public event EventHandler evtSelected;

        public VisualPanelList()
        {
            ItemStack = new StackPanel();
            this.Content = new Border() { Child = ItemStack };
        }

        /// <summary>
        /// To list the items with the colours, thicknesses, font and font sizes given; the further options are not used here
        /// </summary>
        public void DisplayVisualPanel(List<VisualPanelData> lstData, Brush scbBorderColor, Brush scbBackColor, Brush scbTextColor, Thickness thBorder, Thickness thItemBorder,
            FontFamily ffFont, double dbMetaFontSize, double dbCounterFontSize, double dbContentFontSize, params object[] obArrOptions)
        {
            try
            {
                Border PanelBd = (Border)this.Content;
                PanelBd.BorderBrush = scbBorderColor;
                PanelBd.BorderThickness = thBorder;
                PanelBd.Background = scbBackColor;
                ItemStack.Children.Clear();
                foreach (VisualPanelData obData in lstData)
                {
                    StackPanel RowStack = new StackPanel() { Orientation = Orientation.Horizontal };
                    Image ItemImg = new Image() { Width = 24, Height = 24, Margin = new Thickness(0, 0, 8, 0) };
                    if (!string.IsNullOrEmpty(obData.strImagePath))
                    {
                        ItemImg.Source = new BitmapImage(new Uri(obData.strImagePath, UriKind.RelativeOrAbsolute));
                    }
                    RowStack.Children.Add(ItemImg);
                    RowStack.Children.Add(new TextBlock() { Text = obData.strName, FontFamily = ffFont, FontSize = dbContentFontSize, Foreground = scbTextColor, VerticalAlignment = VerticalAlignment.Center });
                    if (!string.IsNullOrEmpty(obData.strMessageCounter))
                    {
                        RowStack.Children.Add(new TextBlock() { Text = obData.strMessageCounter, FontFamily = ffFont, FontSize = dbCounterFontSize, Foreground = scbTextColor, Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                    }
                    Border RowBd = new Border() { Child = RowStack, BorderBrush = scbBorderColor, BorderThickness = new Thickness(0, 0, 0, thItemBorder.Bottom), Padding = new Thickness(8, 4, 8, 4), Cursor = Cursors.Hand };
                    RowBd.MouseLeftButtonDown += (sender, e) => evtSelected?.Invoke(obData, EventArgs.Empty);
                    ItemStack.Children.Add(RowBd);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
