/*
 * Turns server messages and component-check results into one window model and pushes it to the
 * view through the handler given to the constructor. Update deserializes the server XML into grill
 * and special-grill lists, server component statuses and a closable error. Checker_Changed stores
 * the checker's statuses, and SetServerConnectionError replaces the window with a connection-error
 * one. These methods, and HideOldOrdersError while an error is shown, run under one lock and end
 * in InternalViewUpdate, which attaches the merged loading statuses before raising the event. The
 * bump lookups map a key number or sort index to a product id from the current window.
 */
using LoadingStatus.Checker;
using LoadingStatus.Helpers.Enums;
using NLog;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using LightningFront.CommonV2.Communication.Interfaces;
using LightningFront.CommonV2.Communication.Interfaces.Window;
using ZalbeTro.Domain.BussinesLogic.Entities;
using ComponentStatus = ZalbeTro.Domain.BussinesLogic.Entities.ComponentStatus;
using PluginStatus = ZalbeTro.Domain.BussinesLogic.Entities.PluginStatus;

namespace ZalbeTro.Domain.BussinesLogic.Logics
{
  public class LightningView
  {
    private readonly Logger log;
    private IWindow window;
    private readonly IEventViewerHelper eventViewerHelper;
    private readonly ExceptionSettings exceptionSettings;
    private readonly IComponentChecker<IComponentDefinitionState> checker;
    /// <summary>
    /// Component statuses taken from the server view. Update replaces them only while
    /// LoadingStatusIsSuccess is false, so once both sets succeed this value stays fixed.
    /// </summary>
    private PluginStatus pluginStatus;
    /// <summary>
    /// Statuses from the component checker, replaced as a whole on each Changed event.
    /// </summary>
    private PluginStatus bbStatus;
    private readonly IErrorParser errorParser;
    /// <summary>
    /// True from the moment an update carries a closable error until HideOldOrdersError clears it;
    /// HideOldOrdersError does nothing while this is false.
    /// </summary>
    private bool isShowingOldOrdersError;
    /// <summary>
    /// Makes Update copy the previous window's error fields into the new window when a message has
    /// no closable error, so the error survives later updates until it is hidden.
    /// </summary>
    private bool needShowOldOrdersError;

    private event IAgent.AgentEventHandler ViewAction;

    /// <summary>
    /// True only when both status sets exist, each is non-empty, and every entry is Success or
    /// PartiallySuccess. An empty checker list counts as not loaded.
    /// </summary>
    private bool LoadingStatusIsSuccess => pluginStatus != null && bbStatus != null
      && pluginStatus.ComponentStatuses.Count > 0 && pluginStatus.ComponentStatuses.All(s =>
         new Status[] { Status.Success, Status.PartiallySuccess }.Contains(s.Status)
      ) && bbStatus.ComponentStatuses.Count > 0 && bbStatus.ComponentStatuses.All(s =>
         new Status[] { Status.Success, Status.PartiallySuccess }.Contains(s.Status)
      );

    /// <summary>
    /// Serialises every member that reads or replaces window or the status fields, except
    /// GetTerminalStatus.
    /// </summary>
    private readonly object locker = new();

    public LightningView(IComponentChecker<IComponentDefinitionState> checker, IAgent.AgentEventHandler action,
      IEventViewerHelper eventViewerHelper, ExceptionSettings exceptionSettings, IErrorParser errorParser)
    {
      this.checker = checker;
      ViewAction = action;
      log = LogManager.GetLogger("LightningView");
      this.eventViewerHelper = eventViewerHelper;
      this.exceptionSettings = exceptionSettings;
      // Checker events can arrive before the first Update, while window is still null; in that
      // case SetPluginStatus creates an empty window.
      checker.Changed += Checker_Changed;
      this.errorParser = errorParser;
    }

    private void Checker_Changed(IComponentChecker<IComponentDefinitionState> sender)
    {
      lock (locker)
      {
        var status = new PluginStatus();
        foreach (var componentState in sender.ComponentStates)
        {
          // A component with no status yet is recorded as PartiallySuccess, which
          // LoadingStatusIsSuccess accepts.
          status.ComponentStatuses.Add(new ComponentStatus()
          {
            Id = componentState.Id,
            Status = componentState.Status ?? Status.PartiallySuccess,
            Messages = componentState.Messages
          });
        }
        bbStatus = status;
        InternalViewUpdate();
      }
    }

    private void InternalViewUpdate()
    {
      // SetPluginStatus runs first so that the window passed to the handler carries the current
      // merged statuses, or null once loading has succeeded.
      SetPluginStatus();
      log.Info($"Before ViewAction: {DateTime.Now.Millisecond}");
      ViewAction.Invoke(window);
      log.Info($"After ViewAction: {DateTime.Now.Millisecond}");
    }

    public void Update(string message)
    {
      lock (locker)
      {
        // A blank message skips parsing and keeps the previous window, but the view is still
        // refreshed below.
        if (!string.IsNullOrWhiteSpace(message))
        {
          // The fresh window replaces the stored one even when deserialization returns null, which
          // leaves an empty window with no grills.
          var window = new Entities.Window();
          var view = XmlSerializerHelper.Deserialize<BurgerMonitorView>(message);
          if (view != null)
          {
            window.ExceptionMessage = view.ExceptionMessage;
            window.TryCount = view.TryCount;
            window.MaxAttempts = view.MaxAttempts;
            var grils = new List<Gril>();
            var specGrils = new List<SpecGril>();
            // Products are split by HasSpecialGrill; null entries and null modifier infos are
            // skipped.
            foreach (var item in view.BaseProducts)
            {
              if (item != null)
              {
                if (!item.HasSpecialGrill)
                {
                  var gril = new Gril { Id = item.Id, Count = item.Amount, Title = item.Name, Index = item.SortIndex };
                  grils.Add(gril);
                }
                else
                {
                  var specgril = new SpecGril { Id = item.Id, Count = item.Amount, Title = item.Name, Index = item.SortIndex };
                  specgril.ModificatorList ??= [];
                  foreach (var info in item.SpecialGrillInfos)
                  {
                    if (info != null)
                    {
                      var modificatorInfo = new ModificatorInfo()
                      {
                        Name = info.Name,
                        IsWithout = !info.Present
                      };
                      specgril.ModificatorList.Add(modificatorInfo);
                    }
                  }
                  specGrils.Add(specgril);
                }
              }
            }

            // Both arrays are sorted by SortIndex. GetBumpInfoByIndexAndSpecGrill later matches on
            // this index, not on the array position.
            window.Grils = [.. grils.OrderBy(e => e.Index)];
            window.SpecGrils = [.. specGrils.OrderBy(e => e.Index)];
            window.UhcDataExchangeEnabled = view.UhcDataExchangeEnabled;
            window.WarningMessage = view.WarningMessage;
            window.ShowWarning = view.ShowWarning;
            // Server statuses are refreshed only while loading is incomplete. After
            // LoadingStatusIsSuccess turns true, the last server set is kept and later ones are
            // ignored.
            if (view.PluginStatus != null && !LoadingStatusIsSuccess)
            {
              var status = new PluginStatus();

              foreach (var componentStatus in view.PluginStatus.ComponentStatuses)
              {
                status.ComponentStatuses.Add(new ComponentStatus()
                {
                  Id = componentStatus.Id,
                  Status = componentStatus.Status,
                  Messages = componentStatus.Messages
                });
              }
              pluginStatus = status;
            }

            // An error object that is present but has IsErrorExists false falls through both
            // branches, so no error is shown or carried over.
            if (view.ErrorThatCanBeClose?.IsErrorExists == true)
            {
              window.ShowingErrorWithTimer = true;
              window.MessageErrorWithTimer = view.ErrorThatCanBeClose?.ErrorMessage;
              window.ShowingOldOrdersError = view.ErrorThatCanBeClose?.IsOldOrdersError == true;
              window.HidingErrorWithTimer = false;
              isShowingOldOrdersError = true;
              needShowOldOrdersError = true;
            }

            // When the server stops sending the error, the previous window's error fields are
            // carried into the new window, so the error remains until HideOldOrdersError.
            if (view.ErrorThatCanBeClose == null && needShowOldOrdersError)
            {
              if (this.window is Entities.Window w)
              {
                window.ShowingErrorWithTimer = w.ShowingErrorWithTimer;
                window.MessageErrorWithTimer = w.MessageErrorWithTimer;
                window.ShowingOldOrdersError = w.ShowingOldOrdersError;
              }
            }
          }
          this.window = window;
        }
        InternalViewUpdate();
      }
    }

    public string GetBumpMessageByNumberFromCom(int number)
    {
      lock (locker)
      {
        log.Info($"LightningView:SendBumpByNumberFromCom {number}");
        // Returns an empty string when no server window with grills has been received yet.
        if (window is Entities.Window w && w.Grils != null)
        {
          var grilCount = w.Grils.Count();

          // The block size follows the regular grill count. Five or more grills give 0-4 regular
          // and 5-9 special; four give 0-3 and 4-7; fewer give 0-2 and 3-5. For example, with four
          // grills, number 6 maps to special index 2. The nested call takes the same lock again,
          // which C# lock allows on the same thread.
          if (grilCount >= 5)
          {
            return number switch
            {
              0 or 1 or 2 or 3 or 4 => GetBumpInfoByIndexAndSpecGrill(number, false),
              5 or 6 or 7 or 8 or 9 => GetBumpInfoByIndexAndSpecGrill(number - 5, true),
              _ => LogNotFoundNumber(number),
            };
          }
          else if (grilCount == 4)
          {
            return number switch
            {
              0 or 1 or 2 or 3 => GetBumpInfoByIndexAndSpecGrill(number, false),
              4 or 5 or 6 or 7 => GetBumpInfoByIndexAndSpecGrill(number - 4, true),
              _ => LogNotFoundNumber(number),
            };
          }
          else
          {
            return number switch
            {
              0 or 1 or 2 => GetBumpInfoByIndexAndSpecGrill(number, false),
              3 or 4 or 5 => GetBumpInfoByIndexAndSpecGrill(number - 3, true),
              _ => LogNotFoundNumber(number),
            };
          }
        }
        return string.Empty;
      }
    }

    private string LogNotFoundNumber(int number)
    {
      log.Info($"[LightningView.SendBumpByNumberFromCom] not found number {number}");
      return string.Empty;
    }

    public string GetBumpInfoByIndexAndSpecGrill(int index, bool isSpecGrill)
    {
      lock (locker)
      {
        if (window is Entities.Window w)
        {
          var productId = Guid.Empty;

          if (isSpecGrill)
          {
            // The match is by Index, which is copied from SortIndex, so gaps in the sort order
            // leave some numbers unmatched.
            var specgril = w.SpecGrils?.FirstOrDefault(x => x.Index == index);
            if (specgril != null)
              productId = specgril.Id;
          }
          else
          {
            var gril = w.Grils?.FirstOrDefault(x => x.Index == index);
            if (gril != null)
              productId = gril.Id;
          }

          // Guid.Empty also means not found, so a product whose id is Guid.Empty is reported as
          // missing.
          if (productId == Guid.Empty)
          {
            log.Info($"[LightningView.GetBumpInfoByIndexAndSpecGrill] not found product with index {index} is spec grill = {isSpecGrill}");
            return "";
          }

          // The result is the product id followed by a space and a lowercase true or false.
          return $"{productId} {isSpecGrill.ToString().ToLower()}";
        }

        log.Info($"[LightningView.GetBumpInfoByIndexAndSpecGrill] window is not {nameof(Entities.Window)} for index {index} is spec grill = {isSpecGrill}");
        return "";
      }
    }

    public void SetServerConnectionError(int attemptNumber, int connectionAttempts)
    {
      lock (locker)
      {
        // The new window replaces the current one, dropping grills and error state until the next
        // Update.
        var window = new Entities.Window();
        window.MaxAttempts = connectionAttempts;
        window.ExceptionMessage = errorParser.GetInternalErrorText("ConnectionRefused");
        // A connectionAttempts of zero never counts as exhausted. With three attempts allowed,
        // attemptNumber 3 sets TryCount to -1 and writes the retry text to the event log, while
        // attemptNumber 2 just shows 2.
        if (connectionAttempts != 0 && attemptNumber >= connectionAttempts)
        {
          window.TryCount = -1;
          // The built-in text is used when no retry text is returned.
          var text = errorParser?.GetRetryText() ??
            "Превышено максимальное количество попыток. Попробуйте перезагрузить терминал или обратитесь в техническую поддержку.";
          eventViewerHelper.WriteError(text);
        }
        else
        {
          window.TryCount = attemptNumber;
        }
        this.window = window;
        InternalViewUpdate();
      }
    }

    #region loading status

    /// <summary>
    /// Runs under the caller's lock. While loading is incomplete, it attaches a new list holding
    /// checker statuses first and server statuses after. Once loading succeeds, it sets the
    /// window's PluginStatus to null.
    /// </summary>
    private void SetPluginStatus()
    {
      var window = this.window as Entities.Window;
      PluginStatus pluginStatusToSend = null;

      if (!LoadingStatusIsSuccess)
      {
        pluginStatusToSend = new PluginStatus();
        if (bbStatus != null)
          pluginStatusToSend.ComponentStatuses.AddRange(bbStatus.ComponentStatuses);

        if (pluginStatus != null)
          pluginStatusToSend.ComponentStatuses.AddRange(pluginStatus.ComponentStatuses);

        // Ensures the handler receives a window carrying the statuses even before any server
        // message or connection error has arrived.
        if (this.window == null)
        {
          window = new Entities.Window();
          this.window = window;
        }
      }
      if (window != null)
        window.PluginStatus = pluginStatusToSend;
    }

    /// <summary>
    /// Reads without the lock: each status is filled before it is stored, so a read never sees a
    /// list being filled. Messages arrays are copied so callers cannot change the stored
    /// statuses. Server statuses are included only when checker statuses exist.
    /// </summary>
    public PluginStatus GetTerminalStatus()
    {
      var componentStatuses = new List<ComponentStatus>();
      if (bbStatus == null || bbStatus.ComponentStatuses == null)
        return new PluginStatus { ComponentStatuses = componentStatuses };

      foreach (var item in bbStatus.ComponentStatuses)
      {
        componentStatuses.Add(new ComponentStatus
        {
          Id = item.Id,
          Status = item.Status,
          Messages = item.Messages?.ToArray()
        });
      }

      if (pluginStatus == null || pluginStatus.ComponentStatuses == null)
        return new PluginStatus { ComponentStatuses = componentStatuses };

      foreach (var item in pluginStatus.ComponentStatuses)
      {
        componentStatuses.Add(new ComponentStatus
        {
          Id = item.Id,
          Status = item.Status,
          Messages = item.Messages?.ToArray()
        });
      }
      return new PluginStatus { ComponentStatuses = componentStatuses };
    }

    public void HideOldOrdersError()
    {
      lock (locker)
      {
        // When no closable error is shown, the method returns without refreshing the view, so
        // repeated calls do nothing.
        if (!isShowingOldOrdersError)
          return;

        if (window is Entities.Window w)
        {
          // Signals that the error is being closed; the next Update's new window resets this to
          // false.
          w.HidingErrorWithTimer = true;
          isShowingOldOrdersError = false;
          w.ShowingOldOrdersError = false;
          w.ShowingErrorWithTimer = false;
          w.MessageErrorWithTimer = string.Empty;
          // Clearing this stops Update from carrying the old error into later windows.
          needShowOldOrdersError = false;
        }

        InternalViewUpdate();
      }
    }

    #endregion loading status
  }
}
