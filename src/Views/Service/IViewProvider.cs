/*
 * Declares the navigation service for views: it holds the shown view, its key, title and page
 * data, plus a root key and a cancel flag. It moves forward by one key, by a sequence of keys or
 * with a parameter, and back one step or to a named key.
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using CyveLia.ViewModels.Pririzo;

namespace CyveLia.Views.Service
{
    public interface IViewProvider
    {
        Version PririzoVersion { get; set; }

        View CurrentView { get; set; }
        View CurrentMainView { get; set; }
        string CurrentViewPageTitle { get; set; }
        string CurrentViewKey { get; set; }
        bool IsCancelling { get; set; }
        IWizardPageDto CurrentViewDto { get; set; }
        string RootViewKey { get; set; }

        void ChangeView(string viewKey);
        void ChangeViewWithSteps(IEnumerable<string> viewKeys);
        void ChangeView(string viewKey, object parameter);
        void GoBack();
        void GoBackTo(string viewKey);

        /// <summary>
        /// The only read-only member, so callers can query it but not set it.
        /// </summary>
        bool IsNavigationBarAvailable { get; }
    }
}
