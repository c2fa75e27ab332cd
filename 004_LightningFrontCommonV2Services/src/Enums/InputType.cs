namespace LightningFront.CommonV2.Enums
{
    public enum InputType
    {
        None,
        GraphicClosing,
        Bump,
        Key,
        OpCommand
    }
}
