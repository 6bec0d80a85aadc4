/*
 * Shows an information window bound to itself, so its view can read Version, the running
 * assembly's version; releasing the left mouse button over the image closes it.
 */
using System.Windows;
using System.Windows.Input;
using TelveTra.Interops;
using System;
using System.Reflection;

namespace TalroNex
{
    public partial class InfoDialog : Window
    {
        public InfoDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        public Version Version
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
