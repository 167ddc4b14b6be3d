// Stand-in for the total-station library Pririzo.TpsLib, which no package registry here serves: only the members this app calls.
namespace Pririzo.TpsLib;

/// <summary>
/// The states of a total-station measurement that the wizards compare with.
/// </summary>
public static class MeasurementState
{
    public const int Start = 1;

    public const int WorkInProgress = 2;
}
