/*
 * A dialog built in code. The constructor places the message and one button per choice in a
 * DockPanel; each button stores its result and closes the window, and ShowCustomMessageBox shows
 * the dialog modally and returns that stored result.
 */
using System.Windows;
using System.Windows.Controls;

namespace AppStore.ViewModels
{
    class CustomMessageBox : Window
    {
        /// <summary>
        /// Stays MessageBoxResult.None, the enum default, when the window is closed without a
        /// button.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        private DockPanel dockPanel = new DockPanel { LastChildFill = false };

        public CustomMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // 设置窗口标题和尺寸
            Title = caption;
            Width = 300;
            Height = 150;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WindowStyle = WindowStyle.SingleBorderWindow;
            // 禁用最大化按钮
            ResizeMode = ResizeMode.NoResize;

            // 添加提示信息: the message sits above the buttons in the same panel.
            TextBlock text = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) };
            DockPanel.SetDock(text, Dock.Top);
            dockPanel.Children.Add(text);
            Content = dockPanel;

            // 根据按钮类型添加相应的按钮
            switch (button)
            {
                case MessageBoxButton.OK:
                    AddButton("确定", MessageBoxResult.OK);
                    break;
                case MessageBoxButton.OKCancel:
                    AddButton("确定", MessageBoxResult.OK);
                    AddButton("取消", MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.YesNo:
                    AddButton("是", MessageBoxResult.Yes);
                    AddButton("否", MessageBoxResult.No);
                    break;
                case MessageBoxButton.YesNoCancel:
                    AddButton("是", MessageBoxResult.Yes);
                    AddButton("否", MessageBoxResult.No);
                    AddButton("取消", MessageBoxResult.Cancel);
                    break;
            }
        }

        private void AddButton(string buttonText, MessageBoxResult result)
        {
            Button button = new Button
            {
                Content = buttonText,
                Margin = new Thickness(10),
                Padding = new Thickness(5, 2, 5, 2),
                MinWidth = 80
            };

            // The lambda captures this button's own result, so the button that was clicked decides
            // Result.
            button.Click += (sender, e) =>
            {
                Result = result;
                Close();
            };

            // In a DockPanel each child docked Right sits left of the ones docked before it, so
            // the first button added is the rightmost; with LastChildFill false, the last one does
            // not stretch.
            DockPanel.SetDock(button, Dock.Right);
            dockPanel.Children.Add(button);
        }

        /// <summary>
        /// The panel with the message and the buttons is the window content.
        /// </summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            Content = dockPanel;
        }

        public static MessageBoxResult ShowCustomMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            CustomMessageBox customMessageBox = new CustomMessageBox(message, caption, button, icon);
            // ShowDialog blocks until the window closes, so Result is final when it is read.
            customMessageBox.ShowDialog();
            return customMessageBox.Result;
        }
    }
}
