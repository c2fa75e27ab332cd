/*
 * Turns a plugin's component statuses into display rows, one per component in input order, taking
 * colour, step text and step name from enum attributes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LoadingStatus.Helpers.Enums.Attributes;
using LoadingStatus.Helpers.Enums.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Models {
    public static class TerminalLoadingStatusHelper {
        public static List<TerminalLoadingStatus> GetTerminalLoadingStatus(this PluginStatus pluginStatus) {
            var result = new List<TerminalLoadingStatus>();

            // A null plugin or a missing component list gives an empty list, never null.
            if (pluginStatus == null || pluginStatus.ComponentStatuses == null) {
                return result;
            }

            foreach (var status in pluginStatus.ComponentStatuses) {
                // The status value gives colour and text through its StatusValue attribute, while
                // the component Id gives the step name through its Description attribute.
                var statusAttr = EnumHelper.GetAttributeOfType<StatusValueAttribute>(status.Status);
                var description = EnumHelper.GetAttributeOfType<DescriptionAttribute>(status.Id);


                result.Add(new TerminalLoadingStatus {
                    Message = status.Messages.ToArray(),
                    StepColor = statusAttr.Color,
                    StepName = description.Description,
                    StepText = statusAttr.Text
                });
            }

            return result;
        }
    }
}
