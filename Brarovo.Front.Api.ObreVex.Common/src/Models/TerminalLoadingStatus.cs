namespace Brarovo.Front.Api.ObreVex.Common.Models
{
    /// <summary>
    /// One loading step as the till shows it.
    /// </summary>
    public class TerminalLoadingStatus
    {
        public string[] Message { get; set; }

        public string StepColor { get; set; }

        public string StepName { get; set; }

        public string StepText { get; set; }
    }
}
