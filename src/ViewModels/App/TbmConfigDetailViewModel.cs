/*
 * Shows and saves one TBM configuration. InitializeViewModel takes the TbmConfigBase out of a
 * TbmConfig parameter and raises change notifications for the bound properties; a recently scanned
 * configuration is saved at once. Saving, whether by command or on open, writes through
 * IDataAccess and then sends an AddUpdateConfiguration message. The landing page uses that message
 * to replace or add its list entry.
 */
using CommunityToolkit.Mvvm.Input;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Db;
using CyveLia.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using CyveLia.Interactions.App;

namespace CyveLia.ViewModels.App;

public class TbmConfigDetailViewModel : ConnectedObservableObject
{
    /// <summary>
    /// Static, so every instance shares it, and each constructor call reassigns it.
    /// </summary>
    private static List<Language> m_languages;

    public ICommand ApplyTbmConfigCommand { get; }

    private readonly IDataAccess m_dataAccess;

    public TbmConfigBase TbmConfig { get; set; }

    /// <summary>
    /// Stored addresses are separated by '|' and each is shown on its own line; for example "a|b"
    /// becomes two lines.
    /// </summary>
    public string TbmIpNumbers => TbmConfig?.IpNumbers?.Replace("|", Environment.NewLine);

    public Language SelectedLanguage
    {
        // Null when no configuration is loaded or no available language has its code.
        get => m_languages.FirstOrDefault(s => s.LanguageCode == TbmConfig?.LanguageCode);
        set
        {
            if (TbmConfig is null || value.LanguageCode == TbmConfig.LanguageCode)
            {
                return;
            }

            // Only the in-memory configuration changes; storage sees it on the next AddItem.
            TbmConfig.LanguageCode = value.LanguageCode;
            OnPropertyChanged(nameof(SelectedLanguage));
        }
    }

    public TbmConfigDetailViewModel(IWebSocketService webSocketService, IDataAccess dataAccess)
        : base(webSocketService)
    {
        m_dataAccess = dataAccess;
        ApplyTbmConfigCommand = new RelayCommand(
                                                 async () =>
                                                 {
                                                     await AddItem();
                                                 });
        m_languages = LanguageHelper.GetAvailableLanguages();
    }

    public override void InitializeViewModel(object param)
    {
        if (param is TbmConfig config)
        {
            TbmConfig = config.ConfigBase;
            OnPropertyChanged(nameof(TbmConfig));
            OnPropertyChanged(nameof(TbmIpNumbers));
            OnPropertyChanged(nameof(SelectedLanguage));

            if (config.IsRecentlyScanned)
            {
                // The async lambda runs as an Action, so Parallel.Invoke returns at its first
                // await and the save goes on in the background while initialization finishes.
                Parallel.Invoke(async () => { await AddItem(); });
            }
        }
        
        base.InitializeViewModel(param);
    }

    public override bool CleanUpOnGoBack()
    {
        return true;
    }

    private async Task AddItem()
    {
        await m_dataAccess.AddItemAsync(TbmConfig);

        // Sent only after the storage call completes, so listeners receive a configuration that
        // has been written.
        MessagingCenter.Send(this, Events.AddUpdateConfiguration, TbmConfig);
    }
}
