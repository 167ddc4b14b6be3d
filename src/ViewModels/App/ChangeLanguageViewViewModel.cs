/*
 * Lets the user pick the app language from the list supplied by LanguageHelper. Initialization
 * preselects the entry that matches the current culture. Every accepted selection switches the
 * culture, broadcasts the change, stores it in preferences and, while the WebSocket service is
 * connected, sends it to the remote side.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Pririzo.Web.WebSockets;
using CyveLia.Db;
using CyveLia.Extensions;
using CyveLia.Interactions.App;
using CyveLia.Models;
using CyveLia.Service;

namespace CyveLia.ViewModels.App;

public class ChangeLanguageViewViewModel : ConnectedObservableObject
{
    /// <summary>
    /// Static, so every instance shares it, and each new instance replaces it.
    /// </summary>
    private static List<Language> m_languages;
    private Language m_selectedLanguage;

    public List<Language> Languages => m_languages;

    public Language SelectedLanguage
    {
        get => m_selectedLanguage;
        set
        {
            // Null is ignored, so the previous selection and its IsSelected flag stay as they
            // were.
            if(value == null) return;

            if(null != m_selectedLanguage)
                m_selectedLanguage.IsSelected = false;

            m_selectedLanguage = value;

            m_selectedLanguage.IsSelected = true;

            // There is no equality check, so setting the current language again applies and
            // broadcasts it again.
            ApplyNewLanguage();
            OnPropertyChanged();
        }
    }

    public ChangeLanguageViewViewModel(IWebSocketService webSocketService)
        : base(webSocketService)
    {
        m_languages = LanguageHelper.GetAvailableLanguages();
    }

    public override void InitializeViewModel(object param)
    {
        CyveLia.App.MenuIsPresented = false;

        OnPropertyChanged(nameof(Languages));

        CultureInfo cultureInfo = DependencyRegistry.Services.GetService<ILocalize>().CurrentCultureInfo;

        var selected = m_languages.FirstOrDefault(s => s.LanguageCode == cultureInfo.IetfLanguageTag);
        // Falls back to the entry already flagged IsSelected when no language code equals the
        // culture's IETF tag. If neither exists, the setter receives null and changes nothing.
        if (null == selected)
        {
            selected = m_languages.FirstOrDefault(l => l.IsSelected);
        }

        SelectedLanguage = selected;
    }

    public override bool CleanUpOnGoBack()
    {
        return true;
    }

    private void ApplyNewLanguage()
    {
        DependencyRegistry.Services.GetService<ILocalize>().CurrentCultureInfo = new CultureInfo(m_selectedLanguage.LanguageCode);

        MessagingCenter.Send(this, Events.ChangeLanguage, m_selectedLanguage.LanguageCode);

        Preferences.Default.Set("ActivatedCulture", m_selectedLanguage.LanguageCode);

        // When not connected the remote side is not told; only local culture and preferences
        // change.
        if (m_webSocketService.ConnectionState == ConnectionState.Connected)
        {
            m_webSocketService.SendCommand(RemoteCommandPaths.Common.ChangeLanguage, m_selectedLanguage.LanguageCode);
        }
    }
}
