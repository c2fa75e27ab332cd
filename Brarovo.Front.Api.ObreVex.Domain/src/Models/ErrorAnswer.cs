namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// A failed request for data: the text for the screens and which attempt of how many failed.
    /// </summary>
    public class ErrorAnswer
    {
        public string ErrorMessage { get; set; }

        public int TryCount { get; set; }

        public int MaxAttempts { get; set; }
    }
}
