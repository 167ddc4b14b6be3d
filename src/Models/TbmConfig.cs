/*
 * Wraps a persisted TbmConfigBase row for the UI. The row stores IP addresses as one
 * pipe-separated string. TbmConfig exposes that string as a list and expands it into one
 * observable EndPoint per address. Availability is derived from those endpoints and is
 * re-announced whenever the collection or one of its items changes. The parameterless constructor
 * builds an add-button placeholder with no ConfigBase and no endpoints.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SQLite;
using CyveLia.Extensions;

namespace CyveLia.Models
{
    public class TbmConfig : ObservableObject
    {
        public bool IsAddButton { get; set; }
        public TbmConfigBase ConfigBase { get; }
        public string CurrentVersion { get; set; }
        public List<string>? IpNumbers
        {
            // Splitting on '|' turns "a|b" into ["a", "b"]. A null stored string gives null, and
            // an empty string gives one empty entry.
            get => ConfigBase.IpNumbers?.Split('|').ToList();
            set
            {
                // A null list is ignored, so this setter cannot clear the stored string.
                if (value == null)
                    return;

                ConfigBase.IpNumbers = string.Join("|", value.ToArray());
            }
        }

        /// <summary>
        /// True when at least one endpoint is Connected. False when none are connected, when the
        /// collection is empty, or when EndPoints is null.
        /// </summary>
        public bool IsAvailable => EndPoints?.FirstOrDefault(ep => ep.ConnectionState == ConnectionState.Connected) != null;
        public ObservableCollectionExt<EndPoint> EndPoints { get; set; }
        public bool IsRecentlyScanned { get; set; }

        public TbmConfig()
        {
            IsAddButton = true;
        }

        public TbmConfig(TbmConfigBase tbmConfigBase)
        {
            ConfigBase = tbmConfigBase;

            ConfigBase.TbmId = tbmConfigBase.TbmId;
            ConfigBase.TbmName = tbmConfigBase.TbmName;
            IpNumbers = tbmConfigBase.IpNumbers?.Split('|').ToList();
            ConfigBase.DefaultIp = tbmConfigBase.DefaultIp;
            ConfigBase.Port = tbmConfigBase.Port;
            ConfigBase.Username = tbmConfigBase.Username;
            ConfigBase.UserUuid = tbmConfigBase.UserUuid;
            ConfigBase.LanguageCode = tbmConfigBase.LanguageCode;
            ConfigBase.MobileAppType = tbmConfigBase.MobileAppType;

            EndPoints = new ObservableCollectionExt<EndPoint>();
            IpNumbers?.ForEach(x => EndPoints.Add(new EndPoint() { url = "http://" + x + ":" + ConfigBase.Port + "/tunisservice", ConnectionState = ConnectionState.Unknown, IsDefault = !string.IsNullOrWhiteSpace(ConfigBase.DefaultIp) && x == ConfigBase.DefaultIp }));

            // IsAvailable is raised when endpoints are added or removed and when an endpoint changes state.
            EndPoints.CollectionChanged += (sender, args) =>
            {
                OnPropertyChanged(nameof(IsAvailable));
            };
            EndPoints.OnItemModified += (s, e) => OnPropertyChanged(nameof(IsAvailable));
        }
    }



    public class TbmConfigBase
    {
        /// <summary>
        /// SQLite primary key, so each TbmId maps to a single stored row.
        /// </summary>
        [PrimaryKey]
        public string TbmId { get; set; }
        public string TbmName { get; set; }
        /// <summary>
        /// Pipe-separated address list, read and written as a list through TbmConfig.IpNumbers.
        /// </summary>
        public string IpNumbers { get; set; }
        public string DefaultIp { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string UserUuid { get; set; }
        public string LanguageCode { get; set; }
        public int MobileAppType { get; set; }
    }
}
