/*
 * Three sound modes numbered from 1, so zero names no mode.
 */
namespace Brarovo.Front.Api.ObreVex.Domain.Enums
{
    public enum SoundModesEnum
    {
        SoundOff = 1,
        SoundOnFirstChange = 2,
        SoundAlwaysOnChange = 3
    }
}
