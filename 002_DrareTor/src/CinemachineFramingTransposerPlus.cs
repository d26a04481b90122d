using Cinemachine;

/// <summary>
/// The game's framing transposer: follows the camera target while enabled. CallablePanel turns it
/// off while a panel is open.
/// </summary>
public class CinemachineFramingTransposerPlus : CinemachineFramingTransposer
{
}
