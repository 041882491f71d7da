/*
 * Saves and restores the column widths of a ListView whose View is a GridView, as a JSON array of
 * doubles keyed by owner type and the ListView's Name. Any other view kind gives an empty string
 * when read and false when set. Widths are applied by index only when their count matches the
 * GridView's column count.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JalleTo
{
    public class ListViewController
    {
        public static string GetColumnWidths(ListView listView)
        {
            GridView view = listView.View as GridView;
            if (view == null) return string.Empty;
            // GridViewColumn.Width is a plain double, with NaN meaning auto-size, so no unit is
            // stored as it is for DataGrid columns.
            return JsonHelper.Serialize(view.Columns.Select(s => s.Width));
        }

        public static bool SetColumnWidths(ListView listView, string json)
        {
            GridView view = listView.View as GridView;
            if (view == null) return false;

            if (json.IsContainValidText())
            {
                double[] widths = JsonHelper.Deserialize<double[]>(json);
                // With a different column count, e.g. 3 stored against 4 columns, no width is
                // changed and false is returned.
                if (widths != null && widths.Any() && widths.Length == view.Columns.Count)
                {
                    for (int i = 0; i < widths.Length; ++i)
                    {
                        view.Columns[i].Width = widths[i];
                    }
                    return true;
                }
            }
            return false;
        }

        public static bool LoadColumnWidths(System.Type type, ListView listView)
        {
            var json = UISettings.Instance.GetValueOrDefault(type, listView.Name, "");
            return SetColumnWidths(listView, json);
        }

        public static void SaveColumnWidths(System.Type type, ListView listView)
        {
            UISettings.Instance.AddOrUpdateValue(type, listView.Name, GetColumnWidths(listView), true);
        }
    }
}
