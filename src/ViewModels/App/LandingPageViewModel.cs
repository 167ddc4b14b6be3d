/*
 * Drives the landing page that lists stored TBM configurations. Initialize loads them from
 * IDataAccess into Configs, wraps each one in a TbmConfig and appends a trailing entry. It then
 * probes every non-add entry in parallel through NetworkEngine and subscribes to add/update
 * messages from the detail view model. Commands route an entry to the QR scanner, the detail view,
 * the management console or the system status view; the last two are gated on the version the
 * probe reports. Deletion asks for confirmation before the entry leaves storage and the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Db;
using CyveLia.Interactions.App;
using CyveLia.Service;
using CyveLia.ViewModels.Service;
using CyveLia.Views.Service;

namespace CyveLia.ViewModels.App;

public class LandingPageViewModel : ConnectedObservableObject
{
    private IViewProvider m_viewProvider;

    private readonly IDataAccess m_dataAccess;

    private readonly IDialogService m_dialogService;

    /// <summary>
    /// Holds the wrapped configurations plus the add-button entry, which
    /// InitializeOnGoBackViewModel keeps at the end.
    /// </summary>
    public ObservableList<TbmConfig> Configs { get; set;}

    public ICommand DeleteCommand { get; }

    public ICommand EditCommand { get; }

    public ICommand RefreshTbmList { get; }

    public ICommand ManageSelectedTbmCommand { get; }

    public ICommand ShowSystemStatusCommand { get; set; }

    public override string PageTitle => LanguageHelper.GetStringFromKey("CyveLia.Core.Views.TbmList");

    public IViewProvider ViewProvider
    {
        get => m_viewProvider;
        set => SetProperty(ref m_viewProvider, value);
    }

    public LandingPageViewModel(IWebSocketService webSocketService
                              , IViewProvider viewProvider
                              , IDataAccess dataAccess)
     : base(webSocketService)
    {
        m_dataAccess = dataAccess;
        m_viewProvider = viewProvider;
        // Resolved from the global container, while the other dependencies come in through the
        // constructor.
        m_dialogService = DependencyRegistry.Services.GetService<IDialogService>();
        Configs = [];

        RefreshTbmList = new RelayCommand(CheckTbms);
        DeleteCommand = new RelayCommand<object>(DeleteConfig);
        EditCommand = new RelayCommand<object>(EditConfig);
        ManageSelectedTbmCommand = new Command<object>(ManageSelectedTbm);
        ShowSystemStatusCommand = new RelayCommand<object>(ShowSystemStatus);
    }

    /// <summary>
    /// async void, so the caller returns at the first await and does not wait for the list to load.
    /// </summary>
    public override async void InitializeViewModel(object param)
    {
        await Initialize();
    }

    public virtual void CheckTbms()
    {
        // ToList takes a snapshot, so later changes to Configs do not affect the running loop.
        // Parallel.ForEach blocks the caller until every probe has returned.
        var toCheck = Configs
                        .Where(c => !c.IsAddButton)
                        .ToList();
        Parallel.ForEach(toCheck, FindAvailableEndpoints);
    }

    private void ShowSystemStatus(object param)
    {
        if (param is TbmConfig config)
        {
            // An empty version means no probe has reported one yet, so the entries are probed
            // again and a retry message is shown instead of navigating.
            if (string.IsNullOrEmpty(config.CurrentVersion))
            {
                CheckTbms();
                _ = m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), LanguageHelper.GetStringFromKey("CyveLia.Core.View.ConnectionFailureTryAgain"), LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"));

                return;
            }

            // Unparsable versions and versions below 1.1 return silently. For example, "1.0.5"
            // parses to 1.0.5 < 1.1 and stops here, while "1.1" equals new Version(1,1) and goes
            // on to the status view.
            if (Version.TryParse(config.CurrentVersion, out var configVersion))
            {
                if (configVersion < new Version(1,1))
                {
                    return;
                }
            }
            else
            {
                return;
            }

            ViewProvider.ChangeView(ViewModelLocator.SystemStatusKey, config);
        }
    }

    /// <summary>
    /// Order matters: the list is loaded before probing, and Unsubscribe comes before Subscribe so
    /// that repeated initialization keeps a single handler.
    /// </summary>
    public async Task Initialize()
    {
        await ListTbmConfigurations();
        IsBusy = false;
        CheckTbms();
        MessagingCenter.Unsubscribe<TbmConfigDetailViewModel, TbmConfigBase>(this, Events.AddUpdateConfiguration);
        MessagingCenter.Subscribe<TbmConfigDetailViewModel, TbmConfigBase>(this, Events.AddUpdateConfiguration, OnTbmConfigurationAddUpdate);
    }

    public override void InitializeOnGoBackViewModel()
    {
        // Entries appended after the add button, such as one saved from the detail view, push it
        // away from the end. For [A, +, B] the index 1 differs from 2, so + is removed and a new
        // one appended, giving [A, B, +].
        var addButtonIndex = Configs.FindIndex(s => s.IsAddButton);
        if(addButtonIndex != Configs.Count -1)
        {
            Configs.RemoveAt(addButtonIndex);
            Configs.Add(new() { IsAddButton = true});
        }

        OnPropertyChanged(nameof(Configs));

        // Every return to this page probes all entries again.
        CheckTbms();
    }

    private void FindAvailableEndpoints(TbmConfig tbmConfig)
    {
        // A fresh engine per call, so the parallel probes share no engine instance.
        var engine = new NetworkEngine();
        engine.FindAvailableEndpoints(tbmConfig, m_dataAccess);
    }

    public async Task ListTbmConfigurations()
    {
        // Clearing first makes repeated calls rebuild the list instead of appending to it. The
        // clear happens before the await, so the list is empty while the data loads.
        Configs.Clear();
        var tbmConfigs = new List<TbmConfig>(
                            (await GetTbmConfigurationList())
                            .Select(tbc => new TbmConfig(tbc))
                         );

        foreach (var tbmConfig in tbmConfigs)
        {
            Configs.Add(tbmConfig);
        }

        Configs.Add(new());
        OnPropertyChanged(nameof(Configs));
   }

    private async Task<List<TbmConfigBase>> GetTbmConfigurationList()
    {
        return await m_dataAccess.GetItems();
    }

    private void DeleteConfig(object param)
    {
        // The add-button entry cannot be deleted. The storage delete is started without awaiting,
        // and the entry leaves the list right after, whatever that delete's outcome.
        if (param is TbmConfig config && !config.IsAddButton)
        {
            _ = m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("CyveLia.Core.Views.Delete") + " : " + config.ConfigBase.TbmName,
                                                         LanguageHelper.GetStringFromKey("CyveLia.Core.Views.QWantToDeleteTbm"),
                                                         LanguageHelper.GetStringFromKey("CyveLia.Core.Views.Yes"),
                                                         LanguageHelper.GetStringFromKey("CyveLia.Core.Views.No"),
                                                         returnValue =>
                                                         {
                                                             if (!returnValue) return;

                                                             _ = m_dataAccess.DeleteItemAsync(config.ConfigBase);

                                                             _ = Configs.Remove(config);
                                                             OnPropertyChanged(nameof(Configs));
                                                         });
        }
    }

    private void EditConfig(object param)
    {
        if (param is TbmConfig config)
        {
            if (config.IsAddButton)
            {
                ViewProvider.ChangeView("QrCodeScanner");
            }
            else
            {
                // Clearing the flag stops the detail view from saving this existing configuration
                // again when it opens.
                config.IsRecentlyScanned = false;
                ViewProvider.ChangeView(ViewModelLocator.TbmConfigDetailKey, config);
            }
        }
    }

    private void OpenManagementConsole(TbmConfig config)
    {
        // Requires a parsable version that is not newer than the app's own AppVersion. For
        // example, a device reporting 2.0 is refused by an app at 1.5. The accepted version is
        // given to the view provider before navigating.
        var parsed = Version.TryParse(config.CurrentVersion, out var cfgVersion);

        if (!parsed)
        {
            _ = m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                                            LanguageHelper.GetStringFromKey("CyveLia.Core.Views.RetrieveVersionFailure"),
                                            LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"));
            return;
        }

        if (CyveLia.App.AppVersion < cfgVersion)
        {
            _ = m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"),
                                            LanguageHelper.GetStringFromKey("CyveLia.Core.Views.VersionCompatibilityFailure"),
                                            LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"));
            return;

        }

        var key = VersionManager.PagesMapper[VersionManager.TbmManagementMenuKey];

        ViewProvider.PririzoVersion = cfgVersion;
        ViewProvider.ChangeView(key, config);
    }

    /// <summary>
    /// Same gate as ShowSystemStatus for an empty version, but here the dialog is awaited; entries
    /// with a version go on to OpenManagementConsole.
    /// </summary>
    private async void ManageSelectedTbm(object param)
    {
        if (param is TbmConfig config)
        {
            if (config.IsAddButton)
            {
                ViewProvider.ChangeView("QrCodeScanner");
            }
            else if (string.IsNullOrEmpty(config.CurrentVersion))
            {
                CheckTbms();
                await m_dialogService.ShowMessageAsync(LanguageHelper.GetStringFromKey("Common.Dialogs.Failure"), LanguageHelper.GetStringFromKey("CyveLia.Core.View.ConnectionFailureTryAgain"), LanguageHelper.GetStringFromKey("Common.Dialogs.Buttons.Ok"));
            }
            else
            {
                OpenManagementConsole(config);
            }
        }
    }

    private void OnTbmConfigurationAddUpdate(TbmConfigDetailViewModel sender, TbmConfigBase config)
    {
        // The null-conditional skips entries without a ConfigBase. A match on TbmId is replaced,
        // otherwise the configuration is simply added. Either way the new entry lands after the
        // add button, and InitializeOnGoBackViewModel later moves the button back to the end.
        var existing = Configs.FirstOrDefault(c => c.ConfigBase?.TbmId == config.TbmId);
        
        if(null != existing)
        {
            _ = Configs.Remove(existing);
        }

        Configs.Add(new TbmConfig(config));

        OnPropertyChanged(nameof(Configs));
    }

}
