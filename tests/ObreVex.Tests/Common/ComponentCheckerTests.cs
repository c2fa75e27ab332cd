using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;
using LoadingStatus.Checker;
using LoadingStatus.Helpers.Enums;
using Xunit;

namespace ObreVex.Tests.Common
{
    public class ComponentCheckerTests
    {
        [Fact]
        public void StartProcessing_RunsActionsAndRaisesChangedForEachStateChange()
        {
            var checker = new ComponentChecker<IComponentDefinitionState>();
            checker.AddComponentDefinition(new ComponentDefinition<IComponentDefinitionState>(
                new ComponentDefinitionState { Id = ComponentDefinitionStateId.Settings },
                cd =>
                {
                    ComponentDefinitionHelper.Waiting(cd, Array.Empty<string>());
                    ComponentDefinitionHelper.Error(cd, new[] { "bad" });
                }));
            checker.AddComponentDefinition(new ComponentDefinition<IComponentDefinitionState>(
                new ComponentDefinitionState { Id = ComponentDefinitionStateId.TCPClient }));
            var seen = new List<Status?>();
            checker.Changed += sender => seen.Add(
                sender.GetComponentDefinitionByStateId(ComponentDefinitionStateId.Settings).State.Status);

            checker.StartProcessing();

            Assert.Equal(new Status?[] { Status.Info, Status.Error }, seen);
            Assert.Equal(new[] { "bad" }, checker.ComponentStates.First().Messages);
            Assert.Null(checker.GetComponentDefinitionByStateId(ComponentDefinitionStateId.TCPClient).State.Status);
            Assert.Null(checker.GetComponentDefinitionByStateId(ComponentDefinitionStateId.Graphic));
        }
    }
}
