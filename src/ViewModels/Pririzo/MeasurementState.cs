namespace CyveLia.ViewModels.Pririzo
{
    /// <summary>
    /// Result of a measurement as the server reports it in a page DTO's int MeasurementState.
    /// </summary>
    public enum MeasurementState
    {
        None = 0,
        MeasurementSucceeded = 1,
        MeasurementFailed = 2
    }
}
