using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.ObreVex.Common.Models
{
    /// <summary>
    /// What the plug-in sends to a grill screen, serialised with XmlSerializerHelper.
    /// </summary>
    public class BurgerMonitorView
    {
        /// <summary>
        /// A non-blank text puts the screen into its error state.
        /// </summary>
        public string ExceptionMessage { get; set; }

        public int TryCount { get; set; }

        public int MaxAttempts { get; set; }

        public List<BurgerMonitorProduct> BaseProducts { get; set; } = new List<BurgerMonitorProduct>();

        public bool UhcDataExchangeEnabled { get; set; }

        public string WarningMessage { get; set; }

        public bool ShowWarning { get; set; }

        /// <summary>
        /// The plug-in's loading steps; null when it has nothing to report.
        /// </summary>
        public PluginStatus PluginStatus { get; set; }

        /// <summary>
        /// Null when there is no error for the staff to close.
        /// </summary>
        public ErrorThatCanBeClose ErrorThatCanBeClose { get; set; }
    }

    /// <summary>
    /// One tile: a base product (plain grill) or a special grill with its modifiers. Id picks out
    /// what a bump of the tile marks; SortIndex counts from 0 among the plain and again among the
    /// special grills.
    /// </summary>
    public class BurgerMonitorProduct
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public int Amount { get; set; }

        public int SortIndex { get; set; }

        public bool HasSpecialGrill { get; set; }

        public List<BurgerMonitorModifier> SpecialGrillInfos { get; set; } = new List<BurgerMonitorModifier>();
    }

    /// <summary>
    /// A modifier of a special grill; Present is false for a "without" modifier.
    /// </summary>
    public class BurgerMonitorModifier
    {
        public string Name { get; set; }

        public bool Present { get; set; }
    }

    public class ErrorThatCanBeClose
    {
        public bool IsErrorExists { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsOldOrdersError { get; set; }
    }
}
