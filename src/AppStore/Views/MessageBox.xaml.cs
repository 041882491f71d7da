/*
 * Shows a modal message dialog styled as an AdonisUI window in place of the standard WPF message
 * box. The Show overloads all funnel into the three-argument one, which builds the dialog on the
 * UI thread, shows or hides buttons according to the MessageBoxButton value, and blocks until the
 * dialog closes. The Yes, No and OK handlers store their choice in Result and set DialogResult,
 * which ends ShowDialog and lets Show return that choice.
 */
using AppStore.ViewModels;
using AdonisUI.Controls;
using System.Windows;

namespace AppStore.Views
{
    public partial class MessageBox : AdonisWindow
    {
        /// <summary>
        /// Holds the chosen button; Show reads it only after ShowDialog has returned true.
        /// </summary>
        public MessageBoxResult Result { get; set; }
        public MessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            InitializeComponent();
            Title = caption;
            tbkContent.Text = messageBoxText;
            this.FontSize = 16;
            // Each case collapses the buttons outside the requested set; for example, YesNoCancel
            // hides only OK and leaves Yes, No and Cancel visible.
            switch (button)
            {
                case MessageBoxButton.OK:
                    btnCancel.Visibility = Visibility.Collapsed;
                    btnYes.Visibility = Visibility.Collapsed;
                    btnNo.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    btnYes.Visibility = Visibility.Collapsed;
                    btnNo.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    btnOK.Visibility = Visibility.Collapsed;
                    btnCancel.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    btnOK.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            // Setting DialogResult to true closes the dialog and makes ShowDialog return true, so
            // Show reports Result instead of Cancel.
            DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            DialogResult = true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            DialogResult = true;
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "提示", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Dispatcher.Invoke runs the dialog on the UI thread and blocks the caller until it
            // finishes, so Show can be called from a background thread and still return the user's
            // choice.
            return Application.Current.Dispatcher.Invoke<MessageBoxResult>(() =>
         {
             MessageBox msg = new MessageBox(messageBoxText, caption, button);
             var window = App.GetActiveWindow();
             // Owner is set only when an active window is found; otherwise the dialog is shown
             // without an owner.
             if (window != null)
                 msg.Owner = window;
             bool? dialogResult = msg.ShowDialog();
             // A false or null result, such as closing the dialog from its title bar, maps to
             // Cancel even when only OK was offered.
             if (dialogResult == true)
                 return msg.Result;
             else
                 return MessageBoxResult.Cancel;
         });
        }
    }
}
