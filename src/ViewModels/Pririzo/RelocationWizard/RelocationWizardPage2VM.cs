/*
 * Drives the second relocation page, which shows the progress and results of measuring the chosen
 * prisms. Opening or returning to the page marks it as waiting and asks the server for its state.
 * Each GetState reply goes through Handle, which refills the prism list, sets the grid header
 * suffix once and refreshes the navigation commands. The waiting mark clears only when the server
 * enables a way forward or back.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Service;
using CyveLia.ViewModels.Pririzo.OrientationWizard;
using CyveLia.Views.Service;
using Pririzo.Web.WebSockets;

namespace CyveLia.ViewModels.Pririzo.RelocationWizard;

public class RelocationWizardPage2VM : RelocationWizardPageBase
{
    private IRelocationWizardPage2Dto m_relocationWizardPage2Dto;
    private ObservableCollectionExt<PrismMeasurementListItemDto> m_prismList;

    /// <summary>
    /// Set once from the first state that carries non-blank text and not replaced after that. It
    /// raises no change notice of its own, so RefreshGridHeader raises them for the headers.
    /// </summary>
    public string NfDeviation { get; set; }

    /// <summary>
    /// Each header is a localized residual label followed by a space and NfDeviation.
    /// </summary>
    public string QCorrectionHeader => $"{LanguageHelper.GetStringFromKey("Common.Residuals.Short.Hz")} {NfDeviation}";
    public string HCorrectionHeader => $"{LanguageHelper.GetStringFromKey("Common.Residuals.Short.E")} {NfDeviation}";
    public string SCorrectionHeader => $"{LanguageHelper.GetStringFromKey("Common.Residuals.Short.D")} {NfDeviation}";

    public IRelocationWizardPage2Dto RelocationWizardPage2Dto
    {
        get => m_relocationWizardPage2Dto;
        set
        {
            m_relocationWizardPage2Dto = value;
            OnPropertyChanged(nameof(RelocationWizardPage2Dto));
            OnPropertyChanged(nameof(PrismList));
        }
    }

    public ObservableCollectionExt<PrismMeasurementListItemDto> PrismList
    {
        get => m_prismList;
        set
        {
            m_prismList = value;
            OnPropertyChanged(nameof(PrismList));
        }
    }

    public RelocationWizardPage2VM(IWebSocketService webSocketService, IViewProvider viewProvider)
        : base(webSocketService, viewProvider)
    {
        m_prismList = new ObservableCollectionExt<PrismMeasurementListItemDto>();
    }
    public override async void InitializeViewModel(object param)
    {
        // Set before the base call and the request so the page shows as waiting until Handle sees
        // a usable state.
        IsWaitingData = true;
        base.InitializeViewModel(param);
        await GetPageState();
    }
    public override async void InitializeOnGoBackViewModel()
    {
        IsWaitingData = true;
        base.InitializeOnGoBackViewModel();
        await GetPageState();
    }

    public override bool CleanUpOnGoBack()
    {
        // No command is sent here; going back is allowed exactly when the server state enables the
        // previous command.
        return IsPreviousCommandEnabled();
    }

    public override bool IsNextCommandEnabled()
    {
        return m_relocationWizardPage2Dto != null && m_relocationWizardPage2Dto.NextCommandEnabled;
    }

    public override bool IsPreviousCommandEnabled()
    {
        return m_relocationWizardPage2Dto != null && m_relocationWizardPage2Dto.PreviousCommandEnabled;
    }

    public override void NextPage()
    {
        base.NextPage();
        ViewProvider.ChangeView(VersionManager.PagesMapper[VersionManager.RelocationWizardPage3Key]);
    }

    public override void HandleBroadcastStream(ServerBroadcast message)
    {
        if (ViewProvider.CurrentView?.BindingContext != this)
            return;

        if (message.Context.Equals(RemoteCommandPaths.Relocation.Page2.GetState,
                StringComparison.OrdinalIgnoreCase) &&
            message.MessageType == MessageType.Object)
        {
            Handle(message.Payload);
        }
    }

    private async Task GetPageState()
    {
        await m_webSocketService.SendCommand(RemoteCommandPaths.Relocation.Page2.GetState);
    }

    private void Handle(object messagePayload)
    {
        try
        {
            var jObjectMessages = (JObject)messagePayload;
            // As on the first page, the field is written directly and notices are raised after the
            // list is refilled.
            m_relocationWizardPage2Dto = jObjectMessages.ToObject<RelocationWizardPage2Dto>();
        }
        catch (Exception exception)
        {
            ShowErrorMessage(exception);
            return;
        }

        if (RelocationWizardPage2Dto == null)
        {
            return;
        }

        if (CanBeCancel(RelocationWizardPage2Dto))
        {
            return;
        }

        // data
        if (string.IsNullOrWhiteSpace(NfDeviation))
        {
            NfDeviation = RelocationWizardPage2Dto.NfDeviation;
            RefreshGridHeader();
        }

        // Refilled in place on every reply, so each state replaces the list contents rather than
        // appending to them.
        m_prismList.Clear();

        RelocationWizardPage2Dto.PrismList.ToList()
            .ForEach(y =>
            {
                m_prismList.Add(y);
            });

        ViewProvider.CurrentViewDto = RelocationWizardPage2Dto;

        OnPropertyChanged(nameof(RelocationWizardPage2Dto));
        (NextCommand as CommunityToolkit.Mvvm.Input.RelayCommand)?.NotifyCanExecuteChanged();
        (PreviousCommand as CommunityToolkit.Mvvm.Input.RelayCommand)?.NotifyCanExecuteChanged();

        // While the server enables neither Next nor Previous, IsWaitingData stays true and the
        // page keeps showing as waiting.
        if (RelocationWizardPage2Dto.NextCommandEnabled || RelocationWizardPage2Dto.PreviousCommandEnabled)
        {
            IsWaitingData = false;
        }
    }

    private void RefreshGridHeader()
    {
        OnPropertyChanged(nameof(QCorrectionHeader));
        OnPropertyChanged(nameof(HCorrectionHeader));
        OnPropertyChanged(nameof(SCorrectionHeader));
    }
}
