/*
 * Saves and restores the sizes of a Grid's column and row definitions as JSON GridLength arrays,
 * stored per owner type under the grid's Name plus ".Columns" or ".Rows". The Get methods
 * serialize the current Width or Height values. The Set methods deserialize them and apply them by
 * index only when the stored count matches the current definition count. Load reads the stored
 * string and passes it to Set, and Save writes the Get result. Unlike the other controllers, the
 * Set methods here catch any exception and report false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JalleTo
{
    public class GridController
    {
        public static string GetColumnDefinitions(Grid grid)
        {            
            return JsonHelper.Serialize(grid.ColumnDefinitions.Select(s => s.Width));
        }

        public static string GetRowDefinitions(Grid grid)
        {
            return JsonHelper.Serialize(grid.RowDefinitions.Select(s => s.Height));
        }

        public static bool SetColumnDefinitions(Grid grid, string json)
        {
            try
            {
                if (!json.IsNullOrEmpty())
                {
                    GridLength[] widths = JsonHelper.Deserialize<GridLength[]>(json);
                    // If a layout change alters the column count, e.g. 3 stored widths against 2
                    // columns, nothing is applied and the method returns false.
                    if (widths != null && widths.Any() && widths.Length == grid.ColumnDefinitions.Count)
                    {
                        for (int i = 0; i < widths.Length; ++i)
                        {
                            grid.ColumnDefinitions[i].Width = widths[i];
                        }
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                
            }
            return false;
        }

        public static bool SetRowDefinitions(Grid grid, string json)
        {
            try
            {
                if (!json.IsNullOrEmpty())
                {
                    GridLength[] heights = JsonHelper.Deserialize<GridLength[]>(json);
                    // The same count rule holds for rows, matched by index to RowDefinitions.
                    if (heights != null && heights.Any() && heights.Length == grid.RowDefinitions.Count)
                    {
                        for (int i = 0; i < heights.Length; ++i)
                        {
                            grid.RowDefinitions[i].Height = heights[i];
                        }
                        return true;
                    }
                }
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Columns and rows are kept under the grid's Name with their own suffix.
        /// </summary>
        public static bool LoadColumnDefinitions(System.Type type, Grid grid)
        {
            // A grid named "Main" uses "Main.Columns" here and "Main.Rows" for its rows, so both
            // can sit under one owner type.
            var json = UISettings.Instance.GetValueOrDefault(type, grid.Name + ".Columns", "");
            return SetColumnDefinitions(grid, json);
        }

        public static bool LoadRowDefinitions(System.Type type, Grid grid)
        {
            var json = UISettings.Instance.GetValueOrDefault(type, grid.Name + ".Rows", "");
            return SetRowDefinitions(grid, json);
        }

        public static void SaveColumnDefinitions(System.Type type, Grid grid)
        {
            // The saved string is whatever GetColumnDefinitions produces, so a later
            // LoadColumnDefinitions reads back the same array form.
            UISettings.Instance.AddOrUpdateValue(type, grid.Name + ".Columns", GetColumnDefinitions(grid), true);
        }

        public static void SaveRowDefinitions(System.Type type, Grid grid)
        {
            UISettings.Instance.AddOrUpdateValue(type, grid.Name + ".Rows", GetRowDefinitions(grid), true);
        }
    }
}
