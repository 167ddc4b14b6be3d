/*
 * Tracks navigation between keyed views resolved from the dependency container and exposes the
 * current view, its key, DTO and page title as bindable properties. Forward moves clean up the
 * outgoing view model, update the stack in SetCurrentView, initialize the incoming view model,
 * broadcast a view-changed message and refresh the title. Going back lets the view model refuse,
 * then restores the previous stack entry. The private helpers act only when the given key equals
 * CurrentViewKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using CyveLia.Interactions.App;
using CyveLia.Service;
using CyveLia.ViewModels;
using CyveLia.ViewModels.Pririzo;

namespace CyveLia.Views.Service;

public class ViewProvider : ObservableObject, IViewProvider
{
	#region Fields
	private View m_currentView;
	/// <summary>
	/// Views shown before the current one, most recent on top; the bottom entry is the root and is
	/// never popped, since pops happen only when more than one entry remains.
	/// </summary>
	private readonly Stack<KeyValuePair<string, View>> m_views;
	private IWizardPageDto m_currentViewDto;
	private string m_currentViewPageTitle;
	private View m_currentMainView;

	#endregion

	#region Properties
	public Version PririzoVersion { get; set; }

	/// <summary>
	/// Reads and writes the flag on whatever CurrentViewDto returns, including the empty DTO.
	/// </summary>
	public bool IsCancelling { get => CurrentViewDto.IsCancelling; set
			{
				CurrentViewDto.IsCancelling = value;
				OnPropertyChanged(nameof(IsCancelling));
            }
	}

	public View CurrentView
	{
		get { return m_currentView; }
		set { SetProperty(ref m_currentView, value); }
	}
	public View CurrentMainView
	{
		get { return m_currentMainView; }
		set { SetProperty(ref m_currentMainView, value); }
	}

	public string CurrentViewPageTitle
	{
		get => m_currentViewPageTitle;
		set { SetProperty(ref m_currentViewPageTitle, value);}
	}

	/// <summary>
	/// A null backing field reads as WizardPageDto.EmptyDto; setting the DTO re-raises
	/// IsCancelling, which derives from it, and recomputes the title.
	/// </summary>
	public IWizardPageDto CurrentViewDto
	{
		get => m_currentViewDto ?? WizardPageDto.EmptyDto;
		set 
		{ 
			SetProperty(ref m_currentViewDto, value); 
			OnPropertyChanged(nameof(IsCancelling));
			UpdatePageTitle();

		}
	}

	public bool IsNavigationBarAvailable => CurrentViewKey == RootViewKey;

	public string CurrentViewKey { get; set; } = string.Empty;
	public string RootViewKey { get; set; } =string.Empty;
	#endregion

	#region Constructor
	public ViewProvider()
	{
		m_views = new Stack<KeyValuePair<string, View>>();
	}
	#endregion

	#region IViewProvider Implements

	/// <summary>
	///		Change to next View
	/// </summary>
	public void ChangeView(string viewKey)
	{
		// Cleanup runs before the key changes, because the helpers only act on the view model of
		// CurrentViewKey.
		CleanupViewModel(CurrentViewKey);

		SetCurrentView(viewKey, false);

		InitializeViewModel(viewKey, null);

		InformSubscriberAboutViewChange();

		UpdatePageTitle();
	}

	/// <summary>
	/// Each key goes through SetCurrentView in order, stacking the intermediate views, but only the
	/// last one's view model is initialized.
	/// </summary>
	public void ChangeViewWithSteps(IEnumerable<string> viewKeys)
	{
		CleanupViewModel(CurrentViewKey);

		foreach (var viewKey in viewKeys)
		{
			SetCurrentView(viewKey, false);
		}
		InitializeViewModel(CurrentViewKey, null);

		InformSubscriberAboutViewChange();

		UpdatePageTitle();
	}
	public void ChangeView(string viewKey, object data)
	{
		CleanupViewModel(CurrentViewKey);

		SetCurrentView(viewKey, false);

		InitializeViewModel(viewKey, data);

		InformSubscriberAboutViewChange();

		UpdatePageTitle();
	}
	public void GoBack()
	{
		if (m_views.Count <= 0)
			return;

		// A view model can veto going back by returning false; it is cleaned up only when it
		// agrees.
		if (!CleanUpOnGoBack(CurrentViewKey))
			return;

		CleanupViewModel(CurrentViewKey);

		// With only the root left it is peeked, so going back at the root shows the root again.
		var lastView = m_views.Count > 1 ? m_views.Pop() : m_views.First();

		CurrentView = lastView.Value;
		CurrentViewKey = lastView.Key;

		OnPropertyChanged(nameof(IsNavigationBarAvailable));
		
		InitializeOnGoBackViewModel(CurrentViewKey);

		InformSubscriberAboutViewChange();

		UpdatePageTitle();

	}


	public void GoBackTo(string viewKey)
	{
		// A key that is not on the stack is refused, so the recursion below always ends.
		if (m_views.Count <= 0 || !m_views.Any(v => v.Key == viewKey))
			return;

		// Pops until the key matches, recursing once per entry; the root, the last entry, is
		// peeked and not popped.
		var lastView = m_views.Count > 1 ? m_views.Pop() : m_views.First();

		if (lastView.Key == viewKey)
		{
			// The view being left is cleaned up once, when the target is found.
			CleanupViewModel(CurrentViewKey);
			CurrentView = lastView.Value;
			CurrentViewKey = lastView.Key;
			InitializeOnGoBackViewModel(CurrentViewKey);
		}
		else
		{
			GoBackTo(viewKey);
		}

		// This runs at every recursion level, so one message is sent per visited entry: stack [C,
		// B, A] with target A sends three.
		InformSubscriberAboutViewChange();

		OnPropertyChanged(nameof(IsNavigationBarAvailable));


	}
	#endregion

	private void InitializeOnGoBackViewModel(string viewKey)
	{
		if(CurrentViewKey != viewKey)
			return;

		if (CurrentView?.BindingContext is IInitializeViewModel prepareViewModel)
			prepareViewModel.InitializeOnGoBackViewModel();
	}
	private void InitializeViewModel(string viewKey, object param)
	{
		if (CurrentViewKey != viewKey)
			return;

		if (CurrentView?.BindingContext is IInitializeViewModel prepareViewModel)
			prepareViewModel.InitializeViewModel(param);
	}

	private bool CleanUpOnGoBack(string viewKey)
	{
		if(CurrentViewKey != viewKey) return true;

		// A view model that does not implement IInitializeViewModel never blocks going back.
		return CurrentView?.BindingContext is IInitializeViewModel prepareViewModel
			? prepareViewModel.CleanUpOnGoBack()
			: true;
	}
	private void CleanupViewModel(string viewKey)
	{
		if (CurrentViewKey != viewKey)
			return;

		if (CurrentView?.BindingContext is ViewModelBase viewModel)
			viewModel.Cleanup();

		// Clearing the DTO raises IsCancelling and recomputes the title while the outgoing view is
		// still current.
		CurrentViewDto = null;
	}

	/// <summary>
	/// An empty stack makes viewKey the root; a key matching the top entry pops it, acting like
	/// going back; any other key pushes the current view unless it is already on top. From root A,
	/// moving to B then C leaves [B, A]; moving to B then pops B.
	/// </summary>
	private void SetCurrentView(string viewKey, bool informSubscribers)
	{
		// For the same key nothing changes, yet ChangeView still cleans up and re-initializes that
		// view model.
		if(CurrentViewKey == viewKey) return;

		if (m_views.Count == 0)
		{
			CurrentView = DependencyRegistry.Services.GetKeyedService<View>(viewKey);
			CurrentViewKey = viewKey;
			RootViewKey = viewKey;
			m_views.Push(new KeyValuePair<string, View>(CurrentViewKey, CurrentView));
		}
		else if (m_views.First().Key == viewKey)
		{
			var lastView = m_views.Count > 1 ? m_views.Pop() : m_views.First();
			CurrentView = lastView.Value;
			CurrentViewKey = lastView.Key;
			
		}
		else
		{
			if(m_views.First().Key != CurrentViewKey)
				m_views.Push(new KeyValuePair<string, View>(CurrentViewKey, CurrentView));

			CurrentView = DependencyRegistry.Services.GetKeyedService<View>(viewKey);
			CurrentViewKey = viewKey;
		}

		if (informSubscribers)
			InformSubscriberAboutViewChange();

		OnPropertyChanged(nameof(IsNavigationBarAvailable));
	}

	private void UpdatePageTitle()
	{
		if (CurrentView?.BindingContext is not ConnectedObservableObject viewModel)
			return;

		// A non-empty DialogTitle from the DTO wins over the view model's PageTitle.
		CurrentViewPageTitle = string.IsNullOrEmpty(CurrentViewDto?.DialogTitle)
			? viewModel.PageTitle
			: CurrentViewDto.DialogTitle;
    }

    private void InformSubscriberAboutViewChange()
	{
		MessagingCenter.Send(this, Events.ViewChanged);
	}
}
