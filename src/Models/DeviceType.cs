namespace RalneRex.Models;

/// <summary>The kind of device the connect bar talks to.</summary>
public enum DeviceType
{
    None,
    Camera,
    Radxa,
}
