/*
 * Restores a window's size, position and state from settings keyed by a type, and keeps them
 * current. RestoreBounds is saved on Closing, and WindowState is saved whenever the state changes
 * to anything other than Minimized. Empty or unreadable stored values are ignored. EscToExit
 * separately makes the Escape key close a window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace JalleTo
{
    public class WindowController
    {
        public static void EscToExit(Window window)
        {
            window.KeyDown += (s, e) =>
            {
                if(e.Key== Key.Escape)
                {
                    window.Close();
                    // Marking the key handled stops the routed event from reaching later handlers
                    // that ignore handled events.
                    e.Handled = true;
                }                
            };
        }

        public static void UpdateRestoreBounds(Window win, string json)
        {
            try
            {
                if (!string.IsNullOrEmpty(json))
                {
                    // The stored Rect supplies width, height, left and top, applied in that order.
                    var rect = JsonHelper.Deserialize<Rect>(json);
                    win.Width = rect.Width;
                    win.Height = rect.Height;
                    win.Left = rect.Left;
                    win.Top = rect.Top;
                }
            }
            catch (Exception)
            {

            }
        }

        public static void UpdateWindowConfig(Window window, Type type)
        {
            // Bounds are applied before the state, so a window restored as Maximized still has its
            // normal bounds to return to.
            var json = UISettings.Instance.GetValueOrDefault(type, "RestoreBounds", "");
            UpdateRestoreBounds(window, json);

            json = UISettings.Instance.GetValueOrDefault(type, "WindowState", "");
            UpdateWindowState(window, json);

            window.Closing += (s, e) =>
            {
                // RestoreBounds keeps the normal-state size and place even when the window closes
                // maximized or minimized.
                UISettings.Instance.AddOrUpdateValue(type, "RestoreBounds", JsonHelper.Serialize(window.RestoreBounds), true);
            };

            window.StateChanged += (s, e) =>
            {
                // Skipping Minimized means a window minimized before closing reopens in its last
                // Normal or Maximized state.
                if (window.WindowState != WindowState.Minimized)
                {
                    UISettings.Instance.AddOrUpdateValue(type, "WindowState", window.WindowState.ToString(), true);
                }
            };
        }

        public static void UpdateWindowState(Window win, string state)
        {
            try
            {
                if (!string.IsNullOrEmpty(state))
                {
                    // Parses the name written by ToString, e.g. "Maximized"; an unknown name
                    // throws and is ignored by the catch.
                    win.WindowState = (WindowState)Enum.Parse(typeof(WindowState), state);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
