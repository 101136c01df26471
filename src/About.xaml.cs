/*
 * Shows the About page and, once its XAML has loaded, sets the Version text block to a fixed
 * version string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace IBook
{
    public partial class About : PhoneApplicationPage
    {
        public About()
        {
            InitializeComponent();

            this.Version.Text = "Version:1.0.0.120602";
        }
    }
}
