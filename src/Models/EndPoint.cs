/*
 * Observable service endpoint holding a URL, a default flag and a connection state. Only the state
 * raises change notification, and only when the new value differs from the current one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using SQLite;

namespace CyveLia.Models
{
    public class EndPoint : ObservableObject
	{
        public string url { get; set; }
        public bool IsDefault { get; set; }

        private ConnectionState m_connectionState;
        public ConnectionState ConnectionState
        {
            get => m_connectionState;
            set
            {
                if (m_connectionState == value)
                    return;

                m_connectionState = value;
                OnPropertyChanged();
            }
        }
    }
}
