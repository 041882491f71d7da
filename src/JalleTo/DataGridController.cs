/*
 * Saves and restores DataGrid column widths as JSON under a key made of an owner type and the
 * grid's Name, and applies ColumnDisplayInfo lists to columns. For a window, widths are loaded at
 * once. For a user control, they are loaded on Loaded. In both cases they are saved when the
 * hosting window raises Closing. Stored arrays and item lists are matched to columns by position,
 * so they apply only when their count equals the grid's current column count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JalleTo
{
    public class DataGridController
    {
        public static string GetColumnWidths(DataGrid grid)
        {
            return JsonHelper.Serialize(grid.Columns.Select(s => s.Width));
        }

        public static bool SetColumnWidths(DataGrid grid, string json)
        {
            if (json.IsContainValidText())
            {
                DataGridLength[] widths = JsonHelper.Deserialize<DataGridLength[]>(json);
                // A count mismatch, e.g. 4 stored widths for a grid that now has 5 columns, leaves
                // every column untouched and returns false rather than applying a partial layout.
                if (widths != null && widths.Any() && widths.Length == grid.Columns.Count)
                {
                    for (int i = 0; i < widths.Length; ++i)
                    {
                        grid.Columns[i].Width = widths[i];
                    }
                    return true;
                }
            }
            return false;
        }

        public static bool LoadColumnWidths(System.Type type, DataGrid grid)
        {
            // The grid's Name is the key, so two grids with the same Name under one type share one
            // entry.
            var json = UISettings.Instance.GetValueOrDefault(type, grid.Name, "");
            return SetColumnWidths(grid, json);
        }

        public static void SaveColumnWidths(System.Type type, DataGrid grid)
        {
            UISettings.Instance.AddOrUpdateValue(type, grid.Name, GetColumnWidths(grid), true);
        }

        public static void UpdateDataGridConfig(Window win, DataGrid grid)
        {
            LoadColumnWidths(win.GetType(), grid);
            // Saving on Closing records the widths as the user left them after resizing during the
            // window's life.
            win.Closing += (s, e) =>
            {
                SaveColumnWidths(win.GetType(), grid);
            };
        }

        public static void UpdateDataGridConfig(UserControl control, DataGrid grid)
        {
            // Loading and hooking Closing both wait until the control has loaded into its parent;
            // if no parent window is found then, widths are still loaded but never saved.
            control.Loaded += (s, e) =>
            {
                LoadColumnWidths(control.GetType(), grid);

                var win = UIElementHelper.FindParentWindow(control);
                if (win != null)
                {
                    win.Closing += (v, x) =>
                    {
                        SaveColumnWidths(control.GetType(), grid);
                    };
                }
            };
        }

        public static bool SetDataGridColumnDisplayInfo(DataGrid grid, IEnumerable<ColumnDisplayInfo> items)
        {
            // Item i goes to column i, and only visibility and width are applied; Header is not
            // written back.
            if (items.HadItems() && items.Count() == grid.Columns.Count)
            {
                int total = items.Count();
                for (int i = 0; i < total; ++i)
                {
                    var item = items.ElementAt(i);
                    grid.Columns[i].Visibility = VisibilityConvert(item.Visible);
                    grid.Columns[i].Width = new DataGridLength(item.Width, item.UnitType);
                }
                return true;
            }
            return false;
        }

        private static Visibility VisibilityConvert(bool visible)
        {
            // False maps to Collapsed rather than Hidden, so a switched-off column gives up its
            // space.
            if (!visible) return Visibility.Collapsed;
            return Visibility.Visible;
        }
    }
}
