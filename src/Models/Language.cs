/*
 * Selectable language entry holding a code, a display name and an image name. Only IsSelected
 * raises PropertyChanged, so bound views see selection changes, while the other fields change
 * silently.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace CyveLia.Models
{
    public class Language : INotifyPropertyChanged
    {
        public string LanguageCode { get; set; }
        public string LanguageName { get; set; }
        public string LanguageImageName { get; set; }

        private bool m_isSelected;
        public bool IsSelected
        {
            get => m_isSelected;
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                m_isSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the IsSelected setter reports
        /// "IsSelected".
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
