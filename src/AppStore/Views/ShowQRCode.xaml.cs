/*
 * Displays an image loaded from a file path or URI. On close it releases the image and forces a
 * garbage collection so the bitmap can be reclaimed.
 */
using AppStore.ViewModels;
using AdonisUI.Controls;
using Prism.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using AppStore.config;
using AppStore.protocol;

using JalleTo;

namespace AppStore.Views
{
    public partial class ShowQRCode : AdonisUI.Controls.AdonisWindow
    {
        private BitmapImage _bitmap;
        private string _filePath;

        private IEventAggregator Aggregator
        {
            get
            {
                return EventHelper.Aggregator;
            }
        }

        public ShowQRCode(string file)
        {
            InitializeComponent();

            _filePath = file;
            // UriKind.RelativeOrAbsolute accepts both absolute and relative strings. A string that
            // parses as neither throws here, before the window is shown.
            _bitmap = new BitmapImage(new Uri(file, UriKind.RelativeOrAbsolute));
            qrcode_img.Source = _bitmap;
        }

        private void OnShowWindow()
        {
            this.Show();
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Maximized;
            }
            this.Activate();
        }
        /// <summary>
        /// Disposes the bitmap's stream if it has one, drops the field reference and detaches the
        /// control's source, so nothing here still holds the image.
        /// </summary>
        private void ReleaseResources()
        {
            if (_bitmap != null)
            {
                // A bitmap built from a Uri, as in the constructor, has a null StreamSource, so
                // only the references are cleared.
                if (_bitmap.StreamSource != null)
                    _bitmap.StreamSource.Dispose();
                _bitmap = null;
            }
            qrcode_img.Source = null;
        }

        private async void OnClosed(object sender, EventArgs e)
        {
            this.ReleaseResources();
            // The collection is forced after the references are cleared, so the now-unreferenced
            // bitmap can be reclaimed right away instead of waiting for a later collection.
            System.GC.Collect();
        }
    }
}
