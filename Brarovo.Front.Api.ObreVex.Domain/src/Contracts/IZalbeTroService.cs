using System;
using System.Threading.Tasks;
using Brarovo.Front.Api.ObreVex.Domain.BraratroWebModels;

namespace Brarovo.Front.Api.ObreVex.Domain.Contracts
{
    public interface IZalbeTroService : IDisposable
    {
        /// <summary>
        /// Обновляет ViewModel в соответствии с изменениями
        /// </summary>
        void UpdateViewModel();

        /// <summary>
        /// Остановить сервис
        /// </summary>
        void StopService();

        /// <summary>
        /// Если включен, распределяет блюда по тайлам правильным образом
        /// </summary>
        void UhcProductBalancing();

        /// <summary>
        /// Обновить спец. гриль
        /// </summary>
        void GetNewBraratroProductsInfo(object sender, BraratroProductsResponse newBraratroProductsResponse);

        /// <summary>
        /// Добавить статус терминалов из сообщения
        /// </summary>
        void AddTerminalLoadingStatusFromMessage(string message);

        /// <summary>
        /// Получить статус загрузки терминалов
        /// </summary>
        Task<string> GetTerminalLoadingStatusAsync(int timeout);
    }
}
