using System.Windows;

namespace TelmeRel
{
    public partial class App : Application
    {
    }
}
