// Stand-in for the outside LoadingStatus library: the state a component definition carries.
using System;
using LoadingStatus.Helpers.Enums;

namespace LoadingStatus.Checker
{
    /// <summary>
    /// State of one loading step. A null Status means the step has no result yet.
    /// </summary>
    public interface IComponentState
    {
        Enum Id { get; }

        Status? Status { get; set; }

        string[] Messages { get; set; }
    }
}
