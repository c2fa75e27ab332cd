using System.Reflection;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.Models;

namespace Brarovo.Front.Api.ObreVex.Common.Helpers
{
    /// <summary>
    /// Takes its texts from ExceptionSettings; an error code names the text property to use.
    /// </summary>
    public class ErrorParser : IErrorParser
    {
        private readonly ExceptionSettings settings;

        public ErrorParser(ExceptionSettings settings)
        {
            this.settings = settings ?? new ExceptionSettings();
        }

        /// <summary>
        /// A code with no text of its own gets UnknownError with the code filled in.
        /// </summary>
        public string GetInternalErrorText(string code)
        {
            var property = string.IsNullOrEmpty(code)
                ? null
                : typeof(ExceptionSettings).GetProperty(code, BindingFlags.Public | BindingFlags.Instance);

            if (property?.GetValue(settings) is string text && !string.IsNullOrEmpty(text))
            {
                return text;
            }

            return string.Format(settings.UnknownError, code);
        }

        public string GetRetryText()
        {
            return settings.MaxAttemptsExceeded;
        }

        /// <summary>
        /// A maxAttempts of 0 or less means no limit, so the counter shows no total.
        /// </summary>
        public string GetRetryText(int tryCount, int maxAttempts, bool isFinal)
        {
            if (isFinal)
            {
                return GetRetryText();
            }

            return maxAttempts > 0
                ? string.Format(settings.RetryCount, tryCount, maxAttempts)
                : string.Format(settings.RetryCountUnlimited, tryCount);
        }
    }
}
