namespace Brarovo.Front.Api.ObreVex.Common.Interfaces
{
    /// <summary>
    /// The library's own logger type. Its users log through NLog, so it declares nothing yet.
    /// </summary>
    public interface ILogger
    {
    }
}
