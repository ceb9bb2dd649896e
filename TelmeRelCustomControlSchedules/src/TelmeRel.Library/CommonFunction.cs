using GalveLio.Logic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TelmeRel.Library
{
    public class CommonFunction
    {
        private static CommonFunction obCommonFunction;

        public static CommonFunction GetInstance()
        {
            if (obCommonFunction == null)
            {
                obCommonFunction = new CommonFunction();
            }
            return obCommonFunction;
        }

        /// <summary>
        /// To add a row or column definition per size, from that index: unit 0 = pixels, 1 = Auto, otherwise star
        /// </summary>
        public void AddRowCol(double[] dbArrSize, double[] dbArrUnit, bool isColumn, Grid obGrid, int intIndex)
        {
            try
            {
                for (int i = intIndex; i < dbArrSize.Length; i++)
                {
                    GridLength obLength = dbArrUnit[i] == 0 ? new GridLength(dbArrSize[i]) : dbArrUnit[i] == 1 ? GridLength.Auto : new GridLength(dbArrSize[i], GridUnitType.Star);
                    if (isColumn)
                    {
                        obGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = obLength });
                    }
                    else
                    {
                        obGrid.RowDefinitions.Add(new RowDefinition() { Height = obLength });
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        public void DisplayPageText(TextBlock obTextBlock, string strText, int intType)
        {
            try
            {
                obTextBlock.Text = strText;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// To show an image of the library's Images folder
        /// </summary>
        public void ChangeImage(string strFileName, Image obImage)
        {
            try
            {
                obImage.Source = new BitmapImage(new Uri(CommonStaticData.strImagePath + strFileName));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        public int GetInternetValue()
        {
            return ClsQueueLogic.getIntInternet();
        }
    }
}
