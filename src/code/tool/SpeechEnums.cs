/*
 * Declares two enums: voice types with fixed numeric codes, and a two-state speech status.
 */
namespace TorneBex.DJTool.code.tool
{
    public enum NeoSpeechVoiceType
    {
        Julie = 101,
        Kate = 102,
        Paul = 103,
        Liang = 201,
        Hui = 202,
        Lili = 203,
        Anna = 204
    }

    /// <summary>
    /// Speaking is zero, so a default-initialized status reads as Speaking rather than Done.
    /// </summary>
    public enum SpeechStatus
    {
        Speaking = 0,
        Done = 1
    }
}
