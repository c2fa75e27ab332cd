/*
 * Turns host inputs into reply strings for the grill screen. GetUserAction sorts an input into an
 * ActionType by its runtime type. ProcessInputs logs that action and hands it to
 * ProcessUserAction, which builds the message. Bump actions read the current window through the
 * shared LightningView; the hide action asks the view to clear the old-orders error. Key-based
 * bumps go through the view's key layout, while BumpByNumber looks up an Index directly.
 */
using ZalbeTro.Domain.BussinesLogic.Inputs;
using NLog;
using Brarovo.Front.Api.ObreVex.Common.Enums;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using System;
using LightningFront.CommonV2.Communication.Interfaces.Inputs;

namespace ZalbeTro.Domain.BussinesLogic.Logics
{
  public class UserActions
  {
    private Logger log;
    /// <summary>
    /// This is the shared view, and its own lock guards the window that bump lookups read. This
    /// class keeps no state of its own between calls.
    /// </summary>
    private LightningView view;

    public UserActions(LightningView view)
    {
      this.view = view;

      // Uses the same logger name as LightningView, so both classes write under one logger.
      log = LogManager.GetLogger("LightningView");
    }

    /// <summary>
    /// Inputs that are not recognised leave the default ActionType, and its result is decided by
    /// ProcessUserAction.
    /// </summary>
    public string GetUserAction(IInput input)
    {
      ActionType actionType = default;
      int bumpNumber = 0;
      bool isSpecGrill = false;
      try
      {
        if (input is GraphicInitialized)
        {
          actionType = ActionType.RenewLightningView;
        }
        else if (input is BumpInput bumpInput)
        {
          actionType = ActionType.BumpByNumber;
          // SortIndex is matched against Index, which LightningView copies from each product's
          // SortIndex. No key-layout mapping by grill count applies on this path.
          bumpNumber = bumpInput.SortIndex;
          isSpecGrill = bumpInput.isSpecGrill;
        }
        else if (input is KeyInput keyInput)
        {
          if (keyInput.command == Constants.IdOperations.DropOrders)
            actionType = ActionType.LightningViewDropOrders;
        }
        else if (input is CommandInput commandInput)
        {
          if (commandInput.command is Constants.IdOperations.ResendDataToComplete or Constants.IdOperations.CloseOldOrdersError)
            actionType = ActionType.HideOldOrdersErrorWithTimer;
        }
      }
      catch (Exception ex)
      {
        log.Error(ex.ToString());
      }
      // Runs even after an exception, using whatever fields were set before it was thrown.
      return ProcessInputs(actionType, bumpNumber, isSpecGrill);
    }

    /// <summary>
    /// Public so callers can pass actions that GetUserAction never produces, such as the BumpOrder
    /// cases and LightningViewDropGrils.
    /// </summary>
    public string ProcessInputs(ActionType action, int value = 0, bool isSpecGrill = false)
    {
      log.Info($"Process BB Inputs: Get input \"{action}\"");
      return ProcessUserAction(action, value, isSpecGrill);
    }

    /// <summary>
    /// Actions with no case here produce an empty string.
    /// </summary>
    private string ProcessUserAction(ActionType action, int value = 0, bool isSpecGrill = false)
    {
      string message = string.Empty;
      log.Info($"Process BB UserAction action \"{action}\"");
      switch (action)
      {
        case ActionType.RenewLightningView:
          {
            // The reply is only the action name; the view itself is not touched here.
            message = $"{ActionType.RenewLightningView}";
            break;
          }
        case ActionType.BumpByNumber:
          {
            // The bump info part is empty when the item is not found, which leaves a trailing
            // space.
            message = $"{action} {view.GetBumpInfoByIndexAndSpecGrill(value, isSpecGrill)}";
            break;
          }
        case ActionType.LightningViewDropGrils:
          {
            message = action.ToString();
            break;
          }
        case ActionType.BumpOrderOne:
          {
            // Each BumpOrder case passes a key number from 0 to 9, which the view maps by
            // plain-grill count. For example, BumpOrderTen with 5 or more plain grills gives key
            // 9, which becomes special index 4, so the message is the Bump operation followed by
            // that item's id and true. With 3 grills, key 9 is out of range, so only the Bump
            // operation and a trailing space remain.
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(0)}";
            break;
          }
        case ActionType.BumpOrderTwo:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(1)}";
            break;
          }
        case ActionType.BumpOrderThree:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(2)}";
            break;
          }
        case ActionType.BumpOrderFour:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(3)}";
            break;
          }
        case ActionType.BumpOrderFive:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(4)}";
            break;
          }
        case ActionType.BumpOrderSix:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(5)}";
            break;
          }
        case ActionType.BumpOrderSeven:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(6)}";
            break;
          }
        case ActionType.BumpOrderEight:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(7)}";
            break;
          }
        case ActionType.BumpOrderNine:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(8)}";
            break;
          }
        case ActionType.BumpOrderTen:
          {
            message = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(9)}";
            break;
          }
        case ActionType.LightningViewDropOrders:
          {
            // Returns the DropOrders operation name rather than the action name, unlike
            // LightningViewDropGrils.
            message = $"{Constants.IdOperations.DropOrders}";
            break;
          }
        case ActionType.HideOldOrdersErrorWithTimer:
          {
            // Only hides the error; the returned string stays empty.
            view.HideOldOrdersError();
            break;
          }
      }
      return message;
    }
  }
}
