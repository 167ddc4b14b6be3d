using System.Diagnostics;
using System.Windows.Input;
using CommunityToolkit.Maui.Core;
using CyveLia.Model.Pririzo.MoveTicket;
using CyveLia.ServiceLayer;
using CyveLia.Services;
using CyveLia.Services.BoundaryLoaders;
using CyveLia.Views.Pririzo.MoveTicket.MoveTicketWizard;
using CyveLia.Views.Pririzo.RelocationWizard;

namespace CyveLia.ViewModel.Pririzo.RelocationWizard;

public partial class RelocationWizardPage1MainViewModel : BaseViewModel
{
    #region Fields
    /// <summary>
    /// The second wizard page is created once with this view model and is never rebuilt when Next
    /// runs again.
    /// </summary>
    private readonly RelocationWizardPage2 _relocationWizardPage2 = new RelocationWizardPage2();
    private readonly ServicePackServiceLayer _servicePackServiceLayer;
    #endregion

    #region Properties
    public ICommand CheckAddressCommand { get; }
    public ICommand ClearSelectedPremisesServicesCommand { get; }
    public ICommand NextCommand { get; }
    #endregion

    #region Constructor
    public RelocationWizardPage1MainViewModel(RequisitionData requisitionData)
    {
        RequisitionData = requisitionData;
        AreasInformationFiltered = AreasInformation;

        _servicePackServiceLayer = new ServicePackServiceLayer();
        // Fire-and-forget: the constructor returns before the services arrive, and a failed load
        // only leaves the list empty.
        _ = LoadPremisesServiceList();

        // TownsAllowed is a comma-separated list, so "A,B" gives two picker entries.
        PickerTowns = UserInfo.User.TownsAllowed.Split(',').ToList();
        PickerWorkAreas = CyveLiaApplication.PickerBoundaryLoaderService.WorkAreas["Towns"];
        RelocatedWorkAreas = CyveLiaApplication.PickerBoundaryLoaderService.WorkAreas["RelocatedTowns"];

        CheckAddressCommand = new Command(async () => await CheckAddress(null));
        ClearSelectedPremisesServicesCommand = new Command(async () => await ClearSelectedPremisesServices());
        NextCommand = new Command(async () => await Next());
    }
    #endregion

    #region Action Methodes
    private async Task LoadPremisesServiceList()
    {
        var getResponse = await _servicePackServiceLayer.GetAssignedPremisesServices(RequisitionData.RequisitionNo);

        if (getResponse.HasError)
        {
            Debug.WriteLine($"[RelocationWizardPage1MainViewModel.LoadPremisesServiceList] : {getResponse.Message}");

            return;
        }

        // Only tariffs whose name starts with "Relocation Service" are listed; the match is
        // case-sensitive.
        foreach (var service in getResponse.Result.GetList().Where(a => a.TariffName.StartsWith("Relocation Service")))
        {
            AssignedPremisesServices.Add(service);
        }
    }

    private async Task Next()
    {
        // Nothing is cleared or stored until the input passes validation.
        if (IsValidInput() is false)
        {
            return;
        }

        IsBusy = true;
        // Shared wizard data is reset first so no values from an earlier run leak into this one.
        _ = CyveLiaApplication.RelocationWizardData.Clear();

        // Page1Completed stays false while the fields are filled and is set true only after they
        // are all assigned.
        CyveLiaApplication.RelocationWizardData.Page1Completed = false;
        CyveLiaApplication.RelocationWizardData.RequisitionData = RequisitionData;
        CyveLiaApplication.RelocationWizardData.PageCount = 1;
        CyveLiaApplication.RelocationWizardData.GitemNo = RequisitionData.GitemNo;
        CyveLiaApplication.RelocationWizardData.Page1Addition = this;
        CyveLiaApplication.RelocationWizardData.Page1Completed = true;

        await CyveLiaApplication.InMemoryCache.SetAsync("RequisitionData", RequisitionData);

        // IsBusy stays true if navigation throws.
        await Shell.Current.GoToAsync(nameof(AdditionalDataPage), true);

        IsBusy = false;
    }
    #endregion
}
