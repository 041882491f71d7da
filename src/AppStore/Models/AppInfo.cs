/*
 * Holds one app's record as a WPF-bindable model that can also be stored as a FreeSql table row.
 * Each settable property keeps its value in a backing field and compares the new value with the
 * old one. Only on a real change does it raise PropertyChanged, passing an event-args object
 * cached in a static field. The Column attributes make index a database identity primary key,
 * stamp CreateTime and UpdateTime with server time, keep CreateTime out of updates and leave the
 * computed IconImage unmapped. IconImage has no setter and loads its bitmap from the AppIcon path
 * on every read, so the AppIcon setter raises both names. The constructor stamps both times and
 * assigns a fresh GUID. A few plain public fields sit among the properties and raise no
 * notifications.
 */
using Prism.Mvvm;
using JalleTo;
using System;
using System.ComponentModel;
using FreeSql.DataAnnotations;

namespace AppStore.Models
{
    public class AppInfo : BindableBase, IBaseInfo
    {
        /// <summary>
        /// One cached args object per notifying property, shared by all instances because the args
        /// only carry a property name; each setter passes its own entry to OnPropertyChanged
        /// instead of allocating new args per change. Because the names come from nameof, renaming
        /// a property keeps its event name in step at compile time.
        /// </summary>
        private static readonly PropertyChangedEventArgs s_index = new PropertyChangedEventArgs(nameof(index));
        private static readonly PropertyChangedEventArgs s_IsProgressBarVisible = new PropertyChangedEventArgs(nameof(IsProgressBarVisible));
        private static readonly PropertyChangedEventArgs s_ProgressValue = new PropertyChangedEventArgs(nameof(ProgressValue));
        private static readonly PropertyChangedEventArgs s_BtnValue = new PropertyChangedEventArgs(nameof(BtnValue));
        private static readonly PropertyChangedEventArgs s_BtnDeleteValue = new PropertyChangedEventArgs(nameof(BtnDeleteValue));
        private static readonly PropertyChangedEventArgs s_exeFile = new PropertyChangedEventArgs(nameof(exeFile));
        private static readonly PropertyChangedEventArgs s_id = new PropertyChangedEventArgs(nameof(id));
        private static readonly PropertyChangedEventArgs s_name = new PropertyChangedEventArgs(nameof(name));
        private static readonly PropertyChangedEventArgs s_price = new PropertyChangedEventArgs(nameof(price));
        private static readonly PropertyChangedEventArgs s_discountPrice = new PropertyChangedEventArgs(nameof(discountPrice));
        private static readonly PropertyChangedEventArgs s_scence_price = new PropertyChangedEventArgs(nameof(scence_price));
        /// <summary>
        /// IconImage has no setter, so this entry is raised only from the AppIcon setter.
        /// </summary>
        private static readonly PropertyChangedEventArgs s_IconImage = new PropertyChangedEventArgs(nameof(IconImage));
        private static readonly PropertyChangedEventArgs s_AppIcon = new PropertyChangedEventArgs(nameof(AppIcon));
        private static readonly PropertyChangedEventArgs s_collectIcon = new PropertyChangedEventArgs(nameof(collectIcon));
        private static readonly PropertyChangedEventArgs s_userCollectInfo = new PropertyChangedEventArgs(nameof(userCollectInfo));
        private static readonly PropertyChangedEventArgs s_description = new PropertyChangedEventArgs(nameof(description));
        private static readonly PropertyChangedEventArgs s_CreateTime = new PropertyChangedEventArgs(nameof(CreateTime));
        private static readonly PropertyChangedEventArgs s_UpdateTime = new PropertyChangedEventArgs(nameof(UpdateTime));
        private static readonly PropertyChangedEventArgs s_AppGuid = new PropertyChangedEventArgs(nameof(AppGuid));
        private static readonly PropertyChangedEventArgs s_SortIndex = new PropertyChangedEventArgs(nameof(SortIndex));
        private static readonly PropertyChangedEventArgs s_Quantity = new PropertyChangedEventArgs(nameof(Quantity));
        private static readonly PropertyChangedEventArgs s_bShowBuyFlag = new PropertyChangedEventArgs(nameof(bShowBuyFlag));
        private static readonly PropertyChangedEventArgs s_bShowVipDate = new PropertyChangedEventArgs(nameof(bShowVipDate));
        private static readonly PropertyChangedEventArgs s_bShowPlayIcon = new PropertyChangedEventArgs(nameof(bShowPlayIcon));
        private static readonly PropertyChangedEventArgs s_userVipDate = new PropertyChangedEventArgs(nameof(userVipDate));
        private static readonly PropertyChangedEventArgs s_buyContentText = new PropertyChangedEventArgs(nameof(buyContentText));
        private static readonly PropertyChangedEventArgs s_nShowDeleteBtn = new PropertyChangedEventArgs(nameof(nShowDeleteBtn));
        private static readonly PropertyChangedEventArgs s_version = new PropertyChangedEventArgs(nameof(version));
        private static readonly PropertyChangedEventArgs s_isForceUpdate = new PropertyChangedEventArgs(nameof(isForceUpdate));
        private static readonly PropertyChangedEventArgs s_updateDesc = new PropertyChangedEventArgs(nameof(updateDesc));
        private static readonly PropertyChangedEventArgs s_showVideoUrl = new PropertyChangedEventArgs(nameof(showVideoUrl));
        private static readonly PropertyChangedEventArgs s_bShowNewVersion01 = new PropertyChangedEventArgs(nameof(bShowNewVersion01));
        private static readonly PropertyChangedEventArgs s_bShowNewVersion02 = new PropertyChangedEventArgs(nameof(bShowNewVersion02));
        private static readonly PropertyChangedEventArgs s_tag = new PropertyChangedEventArgs(nameof(tag));
        private static readonly PropertyChangedEventArgs s_tags = new PropertyChangedEventArgs(nameof(tags));
        private static readonly PropertyChangedEventArgs s_bShowTagFlag = new PropertyChangedEventArgs(nameof(bShowTagFlag));
        private static readonly PropertyChangedEventArgs s_tagContentText = new PropertyChangedEventArgs(nameof(tagContentText));
        private static readonly PropertyChangedEventArgs s_chargeUnit = new PropertyChangedEventArgs(nameof(chargeUnit));

        int m_index;
        /// <summary>
        /// FreeSql marks index as the primary key and as an identity column, so the database
        /// generates its value on insert.
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public int index
        {
            get
            {
                return m_index;
            }
            set
            {
                // The equality guard makes setting the current value a no-op: no field write and
                // no event, so bindings are not refreshed needlessly. Every setter in the class
                // follows this guard-assign-notify order. Raising the event before the assignment
                // would let listeners read the stale value.
                if (m_index == value)
                    return;
                m_index = value;
                OnPropertyChanged(s_index);
            }
        }

        bool m_IsProgressBarVisible;
        public bool IsProgressBarVisible
        {
            get
            {
                return m_IsProgressBarVisible;
            }
            set
            {
                if (m_IsProgressBarVisible == value)
                    return;
                m_IsProgressBarVisible = value;
                OnPropertyChanged(s_IsProgressBarVisible);
            }
        }

        private int m_ProgressValue;
        public int ProgressValue
        {
            get
            {
                return m_ProgressValue;
            }
            set
            {
                if (m_ProgressValue == value)
                    return;
                m_ProgressValue = value;
                OnPropertyChanged(s_ProgressValue);
            }
        }

        private string m_BtnValue;
        public string BtnValue
        {
            get
            {
                return m_BtnValue;
            }
            set
            {
                // Ordinal comparison is case- and culture-sensitive, so "Open" replacing "open"
                // counts as a change and raises the event. Two nulls compare equal, so setting
                // null over null does nothing.
                if (string.Equals(m_BtnValue, value, StringComparison.Ordinal))
                    return;
                m_BtnValue = value;
                OnPropertyChanged(s_BtnValue);
            }
        }

        private string m_BtnDeleteValue;
        public string BtnDeleteValue
        {
            get
            {
                return m_BtnDeleteValue;
            }
            set
            {
                if (string.Equals(m_BtnDeleteValue, value, StringComparison.Ordinal))
                    return;
                m_BtnDeleteValue = value;
                OnPropertyChanged(s_BtnDeleteValue);
            }
        }

        private string m_exeFile;
        public string exeFile
        {
            get
            {
                return m_exeFile;
            }
            set
            {
                if (string.Equals(m_exeFile, value, StringComparison.Ordinal))
                    return;
                m_exeFile = value;
                OnPropertyChanged(s_exeFile);
            }
        }

        /// <summary>
        /// These are public fields rather than properties, so writes to them raise no
        /// PropertyChanged and a bound view will not update when they change.
        /// </summary>
        public string showFileList;
        public string[] show_files;
        public string exepath;
        int m_id;
        public int id
        {
            get
            {
                return m_id;
            }
            set
            {
                // id is a separate integer from the identity key index; nothing in this class
                // links the two.
                if (m_id == value)
                    return;
                m_id = value;
                OnPropertyChanged(s_id);
            }
        }

        private string m_name;
        public string name
        {
            get
            {
                return m_name;
            }
            set
            {
                if (string.Equals(m_name, value, StringComparison.Ordinal))
                    return;
                m_name = value;
                OnPropertyChanged(s_name);
            }
        }

        /// <summary>
        /// price and discountPrice are integers, while scence_price is a string. No setter derives
        /// one from another, so each must be set on its own.
        /// </summary>
        private int m_price;
        public int price
        {
            get
            {
                return m_price;
            }
            set
            {
                if (m_price == value)
                    return;
                m_price = value;
                OnPropertyChanged(s_price);
            }
        }

        private int m_discountPrice;
        public int discountPrice
        {
            get
            {
                return m_discountPrice;
            }
            set
            {
                if (m_discountPrice == value)
                    return;
                m_discountPrice = value;
                OnPropertyChanged(s_discountPrice);
            }
        }

        private string m_scence_price;
        public string scence_price
        {
            get
            {
                return m_scence_price;
            }
            set
            {
                if (string.Equals(m_scence_price, value, StringComparison.Ordinal))
                    return;
                m_scence_price = value;
                OnPropertyChanged(s_scence_price);
            }
        }

        /// <summary>
        /// Plain field like those above, so it raises no change notification.
        /// </summary>
        public int materialTypeId;
        string m_AppIcon;
        public string AppIcon
        {
            get { return m_AppIcon; }
            set
            {
                if (string.Equals(m_AppIcon, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_AppIcon = value;
                // IconImage is computed from AppIcon, so its notification is raised here before
                // AppIcon's own. Without it, a view bound to IconImage would keep the bitmap
                // loaded from the old path after the path changes.
                OnPropertyChanged(s_IconImage);
                OnPropertyChanged(s_AppIcon);
            }
        }

        private string m_collectIcon;
        public string collectIcon
        {
            get
            {
                return m_collectIcon;
            }
            set
            {
                if (string.Equals(m_collectIcon, value, StringComparison.Ordinal))
                    return;
                m_collectIcon = value;
                OnPropertyChanged(s_collectIcon);
            }
        }

        private UserCollectInfo m_userCollectInfo;
        public UserCollectInfo userCollectInfo
        {
            get
            {
                return m_userCollectInfo;
            }
            set
            {
                // object.Equals returns true when both are null or both refer to the same
                // instance. Otherwise it uses UserCollectInfo's Equals, so a different instance
                // that compares equal is skipped.
                if (object.Equals(m_userCollectInfo, value))
                    return;
                m_userCollectInfo = value;
                OnPropertyChanged(s_userCollectInfo);
            }
        }

        /// <summary>
        /// IsIgnore keeps this computed value out of the table mapping. Each read calls LoadBitmap
        /// again; nothing is cached here. When the AppIcon path exists as a file, that image is
        /// loaded. Otherwise the relative path Images\test.png is loaded as a fallback.
        /// </summary>
        [Column(IsIgnore = true)]
        public System.Windows.Media.ImageSource IconImage
        {
            get
            {
                if (AppIcon.FileExists())
                    return AppBase.LoadBitmap(AppIcon);
                else
                    return AppBase.LoadBitmap(@"Images\test.png");
            }
        }

        private string m_description;
        public string description
        {
            get
            {
                return m_description;
            }
            set
            {
                if (string.Equals(m_description, value, StringComparison.Ordinal))
                    return;
                m_description = value;
                OnPropertyChanged(s_description);
            }
        }

        DateTime m_CreateTime;
        /// <summary>
        /// ServerTime asks FreeSql to fill the column with the database's local time, and CanUpdate
        /// = false leaves the column out of update statements, so the stored creation time stays
        /// fixed after insert.
        /// </summary>
        [Column(ServerTime = DateTimeKind.Local, CanUpdate = false)]
        public DateTime CreateTime
        {
            get
            {
                return m_CreateTime;
            }
            set
            {
                // DateTime.Equals compares ticks only and ignores Kind. A value that differs from
                // the stored one only in Kind (Local vs Utc) is treated as unchanged and raises
                // nothing.
                if (DateTime.Equals(m_CreateTime, value))
                    return;
                m_CreateTime = value;
                OnPropertyChanged(s_CreateTime);
            }
        }

        DateTime m_UpdateTime;
        /// <summary>
        /// Unlike CreateTime, this column may be written on updates.
        /// </summary>
        [Column(ServerTime = DateTimeKind.Local)]
        public DateTime UpdateTime
        {
            get
            {
                return m_UpdateTime;
            }
            set
            {
                if (DateTime.Equals(m_UpdateTime, value))
                    return;
                m_UpdateTime = value;
                OnPropertyChanged(s_UpdateTime);
            }
        }

        string m_AppGuid;
        public string AppGuid
        {
            get
            {
                return m_AppGuid;
            }
            set
            {
                if (string.Equals(m_AppGuid, value, StringComparison.Ordinal))
                    return;
                m_AppGuid = value;
                OnPropertyChanged(s_AppGuid);
            }
        }

        int m_SortIndex;
        /// <summary>
        /// An empty Column attribute maps the property with FreeSql's default settings.
        /// </summary>
        [Column()]
        public int SortIndex
        {
            get
            {
                return m_SortIndex;
            }
            set
            {
                if (m_SortIndex == value)
                    return;
                m_SortIndex = value;
                OnPropertyChanged(s_SortIndex);
            }
        }
        /// <summary>
        /// Field initializers such as isForceUpdate_ = 0 have already run by this point. The
        /// chained assignment reads DateTime.Now once, so CreateTime and UpdateTime start
        /// identical. Each setter still raises its event, though no listener can be attached yet.
        /// Guid.ToString() gives the 36-character hyphenated form, for example 8 hex digits, a
        /// hyphen, then 4, 4, 4 and 12.
        /// </summary>
        public AppInfo()
        {
            CreateTime = UpdateTime = DateTime.Now;
            AppGuid = Guid.NewGuid().ToString();
        }

        private string m_Quantity;
        /// <summary>
        /// Quantity is stored as text, so any numeric use needs parsing by the caller.
        /// </summary>
        public string Quantity
        {
            get
            {
                return m_Quantity;
            }
            set
            {
                if (string.Equals(m_Quantity, value, StringComparison.Ordinal))
                    return;
                m_Quantity = value;
                OnPropertyChanged(s_Quantity);
            }
        }

        private bool m_bShowBuyFlag;
        /// <summary>
        /// bShowBuyFlag, bShowVipDate and bShowPlayIcon are independent flags. Setting one does not
        /// change or notify the others.
        /// </summary>
        public bool bShowBuyFlag
        {
            get
            {
                return m_bShowBuyFlag;
            }
            set
            {
                if (m_bShowBuyFlag == value)
                    return;
                m_bShowBuyFlag = value;
                OnPropertyChanged(s_bShowBuyFlag);
            }
        }

        private bool m_bShowVipDate;
        public bool bShowVipDate
        {
            get
            {
                return m_bShowVipDate;
            }
            set
            {
                if (m_bShowVipDate == value)
                    return;
                m_bShowVipDate = value;
                OnPropertyChanged(s_bShowVipDate);
            }
        }

        private bool m_bShowPlayIcon;
        public bool bShowPlayIcon
        {
            get
            {
                return m_bShowPlayIcon;
            }
            set
            {
                if (m_bShowPlayIcon == value)
                    return;
                m_bShowPlayIcon = value;
                OnPropertyChanged(s_bShowPlayIcon);
            }
        }

        private string m_userVipDate;
        /// <summary>
        /// userVipDate holds the date as a string, not a DateTime, and uses the same ordinal
        /// comparison as the other strings.
        /// </summary>
        public string userVipDate
        {
            get
            {
                return m_userVipDate;
            }
            set
            {
                if (string.Equals(m_userVipDate, value, StringComparison.Ordinal))
                    return;
                m_userVipDate = value;
                OnPropertyChanged(s_userVipDate);
            }
        }

        private string m_buyContentText;
        public string buyContentText
        {
            get
            {
                return m_buyContentText;
            }
            set
            {
                if (string.Equals(m_buyContentText, value, StringComparison.Ordinal))
                    return;
                m_buyContentText = value;
                OnPropertyChanged(s_buyContentText);
            }
        }

        /// <summary>
        /// This holds a WPF Visibility value directly, so it can bind to a Visibility property
        /// without a converter. Its default is Visible because Visible is the enum's zero value.
        /// Hidden and Collapsed are also accepted.
        /// </summary>
        private System.Windows.Visibility m_nShowDeleteBtn;
        public System.Windows.Visibility nShowDeleteBtn
        {
            get
            {
                return m_nShowDeleteBtn;
            }
            set
            {
                if (m_nShowDeleteBtn == value)
                    return;
                m_nShowDeleteBtn = value;
                OnPropertyChanged(s_nShowDeleteBtn);
            }
        }

        string version_;
        public string version
        {
            get
            {
                return version_;
            }
            set
            {
                // The string == operator compares ordinally, matching the string.Equals(...,
                // Ordinal) guard used elsewhere. Two nulls count as equal here too.
                if (this.version_ == value)
                    return;
                this.version_ = value;
                OnPropertyChanged(s_version);
            }
        }

        /// <summary>
        /// The explicit 0 equals the default for int. The setter accepts any integer; nothing here
        /// limits it to 0 or 1.
        /// </summary>
        int isForceUpdate_ = 0;
        public int isForceUpdate
        {
            get
            {
                return isForceUpdate_;
            }
            set
            {
                if (this.isForceUpdate_ == value)
                    return;
                this.isForceUpdate_ = value;
                OnPropertyChanged(s_isForceUpdate);
            }
        }

        string updateDesc_;
        public string updateDesc
        {
            get
            {
                return updateDesc_;
            }
            set
            {
                // Same ordinal == guard as version; setting null over null is a no-op.
                if (this.updateDesc_ == value)
                    return;
                this.updateDesc_ = value;
                OnPropertyChanged(s_updateDesc);
            }
        }

        string showVideoUrl_;
        public string showVideoUrl
        {
            get
            {
                return showVideoUrl_;
            }
            set
            {
                if (this.showVideoUrl_ == value)
                    return;
                this.showVideoUrl_ = value;
                // The this. prefix changes nothing; the call behaves like every other setter's
                // OnPropertyChanged.
                this.OnPropertyChanged(s_showVideoUrl);
            }
        }

        private bool m_bShowNewVersion01;
        /// <summary>
        /// bShowNewVersion01 and bShowNewVersion02 are set and notified separately. No code here
        /// keeps them in step or mutually exclusive.
        /// </summary>
        public bool bShowNewVersion01
        {
            get
            {
                return m_bShowNewVersion01;
            }
            set
            {
                if (m_bShowNewVersion01 == value)
                    return;
                m_bShowNewVersion01 = value;
                OnPropertyChanged(s_bShowNewVersion01);
            }
        }

        private bool m_bShowNewVersion02;
        public bool bShowNewVersion02
        {
            get
            {
                return m_bShowNewVersion02;
            }
            set
            {
                if (m_bShowNewVersion02 == value)
                    return;
                m_bShowNewVersion02 = value;
                OnPropertyChanged(s_bShowNewVersion02);
            }
        }

        private int m_tag;
        /// <summary>
        /// The integer tag and the string tags are separate fields. Setting one neither updates nor
        /// notifies the other.
        /// </summary>
        public int tag
        {
            get
            {
                return m_tag;
            }
            set
            {
                if (m_tag == value)
                    return;
                m_tag = value;
                OnPropertyChanged(s_tag);
            }
        }

        private string m_tags;
        public string tags
        {
            get
            {
                return m_tags;
            }
            set
            {
                if (string.Equals(m_tags, value, StringComparison.Ordinal))
                    return;
                m_tags = value;
                OnPropertyChanged(s_tags);
            }
        }

        private bool m_bShowTagFlag;
        /// <summary>
        /// bShowTagFlag and tagContentText are not derived from tag or tags, so callers must set
        /// them alongside those values.
        /// </summary>
        public bool bShowTagFlag
        {
            get
            {
                return m_bShowTagFlag;
            }
            set
            {
                if (m_bShowTagFlag == value)
                    return;
                m_bShowTagFlag = value;
                OnPropertyChanged(s_bShowTagFlag);
            }
        }

        private string m_tagContentText;
        public string tagContentText
        {
            get
            {
                return m_tagContentText;
            }
            set
            {
                if (string.Equals(m_tagContentText, value, StringComparison.Ordinal))
                    return;
                m_tagContentText = value;
                OnPropertyChanged(s_tagContentText);
            }
        }

        private int m_chargeUnit;
        /// <summary>
        /// chargeUnit is a plain integer with the usual no-op-on-equal guard. Its values are not
        /// checked or interpreted in this class.
        /// </summary>
        public int chargeUnit
        {
            get
            {
                return m_chargeUnit;
            }
            set
            {
                if (m_chargeUnit == value)
                    return;
                m_chargeUnit = value;
                OnPropertyChanged(s_chargeUnit);
            }
        }
    }
}
