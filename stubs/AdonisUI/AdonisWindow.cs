// Stand-in for AdonisUI's window base class (AdonisUI is not served by the package feed here):
// the views use it only as a plain Window, so it adds nothing.
using System.Windows;

namespace AdonisUI.Controls
{
    public class AdonisWindow : Window
    {
    }
}
