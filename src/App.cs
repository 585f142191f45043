/*
 * The client's start: the WPF application with its entry point (there is no App.xaml).
 */
using System;
using System.Windows;

namespace melleVan
{
    public partial class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run();
        }
    }
}
