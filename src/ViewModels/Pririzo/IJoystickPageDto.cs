/*
 * State of a wizard's joystick page: turning speed, the enabled switch and the station state text.
 */
namespace CyveLia.ViewModels.Pririzo
{
    public interface IJoystickPageDto : IWizardPageDto
    {
        int TurningSpeed { get; set; }
        bool IsJoystickEnabled { get; set; }
        string TotalStationStateText { get; set; }
    }
}
