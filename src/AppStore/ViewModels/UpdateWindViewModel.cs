/*
 * Backs an update prompt window: it exposes the title, message text and an integer isForce flag
 * for binding, font settings from Config, and two Prism DelegateCommands for the cancel and
 * confirm buttons. Each setter compares with the stored value and raises PropertyChanged only on a
 * real change.
 */
using JalleTo;
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace AppStore.ViewModels
{
    class UpdateWindViewModel : BindableBase
    {
        private string title;
        private int is_force;
        private string showText;

        /// <summary>
        /// Resolved on each access rather than cached, so it always reflects the current
        /// AppSettings.Instance.
        /// </summary>
        private AppSettings Settings => AppSettings.Instance;

        public int FontSize
        {
            get => config.Config.font_size;
        }

        public string FontName
        {
            get => config.Config.font_name;
        }

        public string Title
        {
            get => this.title;
            set
            {
                if (string.Equals(this.title, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand SureCommand { get; }

        /// <summary>
        /// An int rather than a bool; the setter compares by value and notifies under the name
        /// "isForce", which bindings must match exactly.
        /// </summary>
        public int isForce
        {
            get => this.is_force;
            set
            {
                if (this.is_force == value)
                {
                    return;
                }

                this.is_force = value;
                this.OnPropertyChanged("isForce");
            }
        }

        public string ShowText
        {
            get => this.showText;
            set
            {
                if (string.Equals(this.showText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.showText = value;
                this.OnPropertyChanged("ShowText");
            }
        }

        public UpdateWindViewModel()
        {
            // The commands are get-only, so they can only be assigned here, in the constructor.
            CancelCommand = new DelegateCommand(OnCancel);
            SureCommand = new DelegateCommand(OnSure);

        }

        public void OnCancel()
        {

        }

        public void OnSure()
        {

        }

    }
}
