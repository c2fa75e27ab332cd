// Stand-in for the outside LoadingStatus library: display colour and text of a Status member.
using System;

namespace LoadingStatus.Helpers.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class StatusValueAttribute : Attribute
    {
        public StatusValueAttribute(string color, string text)
        {
            Color = color;
            Text = text;
        }

        public string Color { get; }

        public string Text { get; }
    }
}
