/*
 * Kinds of input a screen can send, carried in IInputInfo.Type.
 */
namespace LightningFront.CommonV2.Enums
{
    public enum InputType
    {
        GraphicClosing,
        Bump,
        Key,
        OpCommand
    }
}
