using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNet.SignalR.Client;
using SQLite;
using Maui.DataGrid;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace CyveLia.Views.Pririzo.RelocationWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RelocationWizardPage3 : ContentView
{
	/// <summary>
	/// Keeps no state and does no work beyond building its layout, so each wizard step instance can
	/// be created cheaply and reused.
	/// </summary>
	public RelocationWizardPage3()
	{
		// Builds the controls in code; the layout lives in RelocationWizardPage3.Layout.cs.
		InitializeComponent();
	}
}
