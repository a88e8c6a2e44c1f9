/*
 * Describes a device; GetId joins OS and device id as "OS|Id".
 */
namespace Renroza.Core;

public class DeviceModel
{
    public string DeviceOS { get; set; }
    public string DeviceId { get; set; }

    public string GetId()
    {
        return DeviceOS + "|" + DeviceId;
    }
}
