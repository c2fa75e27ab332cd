using ZalbeTro.Domain.BussinesLogic.Entities;
using ZalbeTro.Domain.Configs.Interfaces;
using ZalbeTro.Domain.Logging.Interfaces;
using Brarovo.Common.Logging;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Models;

namespace ZalbeTro.Domain.Logging;

/// <summary>
///     Обертка над <see cref="Log" />. Нужна для того, чтобы удалось автоматически определить
///     имя лога в случае его создания через внедрение зависимостей.
/// </summary>
public class BussinesZalbeTroLog:Log, IBussinesZalbeTroLog
{
    /// <summary>
    ///     Создает новый экземпляр <see cref="Log" />.
    /// </summary>
    /// <param name="logName">Имя лога.</param>
    public BussinesZalbeTroLog(string logName) : base(logName)
    {
    }
}
