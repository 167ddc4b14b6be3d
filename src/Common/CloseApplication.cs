/*
 * Quits the running MAUI application, doing nothing when no current application exists.
 */
using Microsoft.Maui.Controls;
using CyveLia.Service;

namespace CyveLia.Common;

public class CloseApplication : ICloseApplication
{
    public void Close()
    {
        Application.Current?.Quit();
    }
}
