namespace CyveLia.ViewModels.Pririzo.OrientationWizard
{
    /// <summary>
    /// Values of the int orientation and measurement states the server reports.
    /// </summary>
    public static class OrientationState
    {
        public const int COMPLETED = 1;
    }
}
