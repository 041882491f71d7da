/*
 * App version details held as public fields, so setting them raises no change notification despite
 * the bindable base.
 */
using Prism.Mvvm;

namespace AppStore.Models
{
    public class VersionInfo : BindableBase
    {
        public int id;
        public string version;
        public int isForce;
        public string urlPath;
        public string uploadDate;
        public string description;
        public int status;
    }
}
