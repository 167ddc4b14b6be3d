using Microsoft.Maui.Controls;
using CyveLia.Services;
using CyveLia.Utils;
using CyveLia.ViewModels.FreeStationingWizard;

namespace CyveLia.Views.Pririzo.FreeStationingWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreeStationingWizardPage3 : ContentView {
}
