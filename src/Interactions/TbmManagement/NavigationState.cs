/*
 * States of navigation; NavigationNotStarted is 0, and the others take 1 to 3 in order.
 */
namespace CyveLia.Interactions.TbmManagement
{
    public enum NavigationState
    {
        NavigationNotStarted = 0,
        NavigationStopped,
        NavigationStarted,
        NavigationRunning
    }
}
