/*
 * Video window that plays the URL passed to SetVideoUrl. While it is open, it comes to the front
 * on each ShowWindowEvent.
 */
using AppStore.ViewModels;
using AdonisUI.Controls;
using Prism.Events;
using System;
using System.Windows;


using JalleTo;
using System.Windows.Controls;

namespace AppStore.Views
{
    public partial class PlayShowVideo : AdonisWindow
    {
        IEventAggregator Aggregator
        {
            get
            {
                return EventHelper.Aggregator;
            }
        }

        public PlayShowVideo()
        {
            InitializeComponent();

            Aggregator.GetEvent<ShowWindowEvent>().Subscribe(this.OnShowWindow, ThreadOption.UIThread);
            // A closed window is shown no more.
            Closed += (s, e) => Aggregator.GetEvent<ShowWindowEvent>().Unsubscribe(OnShowWindow);
        }

        public void SetVideoUrl(string url)
        {
            // The Uri constructor without a UriKind accepts only absolute URIs and throws on a
            // relative or malformed string. Play starts playback right after the source is set.
            myVid.Source = new Uri(url);
            myVid.Play();
        }

        private void OnShowWindow()
        {
            this.Show();
            if (this.WindowState == WindowState.Minimized)
            {
                // A minimized window is brought back maximized, then Activate focuses it.
                this.WindowState = WindowState.Maximized;
            }
            this.Activate();
        }
    }
}
