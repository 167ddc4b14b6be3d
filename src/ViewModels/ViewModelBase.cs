/*
 * Abstract base for view models, adding a virtual no-op Cleanup to the toolkit's ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CyveLia.ViewModels
{
    public abstract class ViewModelBase : ObservableObject
    {
        protected ViewModelBase()
        {
        }

        public virtual void Cleanup()
        {
        }
    }
}
