namespace LightningFront.CommonV2.Enums
{
    public enum InputType
    {
        None,
        Cancel,
        GraphicClosing,
        Bump,
        Key,
        OpCommand
    }
}
