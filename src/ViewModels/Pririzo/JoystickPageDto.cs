/*
 * Data shape for a joystick wizard page: turning speed, joystick enabled flag and station status
 * text.
 */
namespace CyveLia.ViewModels.Pririzo
{
    public class JoystickPageDto : WizardPageDto, IJoystickPageDto
    {
        public int TurningSpeed { get; set; }

        public bool IsJoystickEnabled { get; set; }

        public string TotalStationStateText { get; set; }
    }
}
