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
    private LightningView view;

    public UserActions(LightningView view)
    {
      this.view = view;

      log = LogManager.GetLogger("LightningView");
    }

    /// <summary>
    /// Inputs that are not recognised leave the default ActionType, and its result is decided by
    /// ProcessUserAction.
    /// </summary>
    public string GetUserAction(IInput input)
    {
      ActionType referral = default;
      int bumpNumber = 0;
      bool isSpecGrill = false;
      try
      {
        if (input is GraphicInitialized)
        {
          referral = ActionType.RenewLightningView;
        }
        else if (input is BumpInput bumpInput)
        {
          referral = ActionType.BumpByNumber;
          bumpNumber = bumpInput.SortIndex;
          isSpecGrill = bumpInput.isSpecGrill;
        }
        else if (input is KeyInput keyInput)
        {
          if (keyInput.command == Constants.IdOperations.DropOrders)
            referral = ActionType.LightningViewDropOrders;
        }
        else if (input is CommandInput commandInput)
        {
          if (commandInput.command is Constants.IdOperations.ResendDataToComplete or Constants.IdOperations.CloseOldOrdersError)
            referral = ActionType.HideOldOrdersErrorWithTimer;
        }
      }
      catch (Exception ex)
      {
        log.Error(ex.ToString());
      }
      // Runs even after an exception, using whatever fields were set before it was thrown.
      return ProcessInputs(referral, bumpNumber, isSpecGrill);
    }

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
      string trueValue = string.Empty;
      log.Info($"Process BB UserAction action \"{action}\"");
      switch (action)
      {
        case ActionType.RenewLightningView:
          {
            trueValue = $"{ActionType.RenewLightningView}";
            break;
          }
        case ActionType.BumpByNumber:
          {
            // The bump info part is empty when the item is not found, which leaves a trailing
            // space.
            trueValue = $"{action} {view.GetBumpInfoByIndexAndSpecGrill(value, isSpecGrill)}";
            break;
          }
        case ActionType.LightningViewDropGrils:
          {
            trueValue = action.ToString();
            break;
          }
        case ActionType.BumpOrderOne:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(0)}";
            break;
          }
        case ActionType.BumpOrderTwo:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(1)}";
            break;
          }
        case ActionType.BumpOrderThree:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(2)}";
            break;
          }
        case ActionType.BumpOrderFour:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(3)}";
            break;
          }
        case ActionType.BumpOrderFive:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(4)}";
            break;
          }
        case ActionType.BumpOrderSix:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(5)}";
            break;
          }
        case ActionType.BumpOrderSeven:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(6)}";
            break;
          }
        case ActionType.BumpOrderEight:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(7)}";
            break;
          }
        case ActionType.BumpOrderNine:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(8)}";
            break;
          }
        case ActionType.BumpOrderTen:
          {
            trueValue = $"{Constants.IdOperations.Bump} {view.GetBumpMessageByNumberFromCom(9)}";
            break;
          }
        case ActionType.LightningViewDropOrders:
          {
            trueValue = $"{Constants.IdOperations.DropOrders}";
            break;
          }
        case ActionType.HideOldOrdersErrorWithTimer:
          {
            // Only hides the error; the returned string stays empty.
            view.HideOldOrdersError();
            break;
          }
      }
      return trueValue;
    }
  }
}
