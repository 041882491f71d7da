/*
 * Groups a list of AppInfo entries under one app_type string.
 */
using System.Collections.Generic;
using AppStore.Models;
using Prism.Mvvm;


namespace AppStore.ViewModels
{
    class AppGroup
    {
        public string app_type { get; set; }
        public List<AppInfo> appinfo { get; set; }
    }
}
