namespace Brarovo.Front.Api.ObreVex.Common.Interfaces
{
    public interface IErrorParser
    {
        /// <summary>
        /// Text shown for an internal error code such as "ConnectionRefused".
        /// </summary>
        string GetInternalErrorText(string code);

        /// <summary>
        /// Text shown once the connection attempts have run out.
        /// </summary>
        string GetRetryText();

        /// <summary>
        /// Retry counter text, or the text of GetRetryText() when isFinal is set.
        /// </summary>
        string GetRetryText(int tryCount, int maxAttempts, bool isFinal);
    }
}
