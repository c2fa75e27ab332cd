/*
 * Checks ErrorParser against ExceptionSettings. A known error code gives the text configured for
 * it, and an unknown code still appears in the text it gets. Retry texts name the attempt and the
 * maximum, and leave the maximum out when it is zero (7 with 0 gives only the attempt). When the
 * last flag is set they switch to the over-limit text, whatever the counts.
 */
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Models;
using Xunit;

namespace ObreVex.Tests.Common
{
    public class ErrorParserTests
    {
        [Fact]
        public void GetInternalErrorText_TakesTheCodesTextFromSettings()
        {
            var parser = new ErrorParser(new ExceptionSettings { ConnectionRefused = "Нет связи" });

            Assert.Equal("Нет связи", parser.GetInternalErrorText("ConnectionRefused"));
            Assert.Contains("SomethingElse", parser.GetInternalErrorText("SomethingElse"));
        }

        [Fact]
        public void GetRetryText_CountsAttemptsAndGivesTheFinalText()
        {
            var parser = new ErrorParser(new ExceptionSettings());

            Assert.Equal("Попытка подключения 2 из 5.", parser.GetRetryText(2, 5, false));
            Assert.Equal("Попытка подключения 7.", parser.GetRetryText(7, 0, false));
            // With the last flag set the counts are ignored, so the text matches the one
            // GetRetryText gives with no arguments.
            Assert.Equal(parser.GetRetryText(), parser.GetRetryText(0, 0, true));
            Assert.StartsWith("Превышено максимальное количество попыток.", parser.GetRetryText());
        }
    }
}
