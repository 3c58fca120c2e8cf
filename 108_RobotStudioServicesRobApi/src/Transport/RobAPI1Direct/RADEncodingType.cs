/*
 * Encoding marker stored in one byte: 0 for ISO-8859-1 and 1 for EncodingType_2.
 */
namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    public enum RADEncodingType : byte
    {
        ISO_8859_1 = 0,
        EncodingType_2 = 1
    }
}
