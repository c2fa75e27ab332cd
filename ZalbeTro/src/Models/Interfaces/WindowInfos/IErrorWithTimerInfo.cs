namespace ZalbeTro.Models.Interfaces.WindowInfos
{
    /// <summary>
    /// State of two popups: the old orders error and an error message with a hide timeout. Each
    /// popup has its own showing flag.
    /// </summary>
    public interface IErrorWithTimerInfo
    {
        /// <summary>
        ///  Показано ли окно об ошибке  
        /// </summary>
        bool ShowingOldOrdersError { get; set; }

        /// <summary>
        /// Показана ли ошибка с таймером со временем скрытия
        /// </summary>
        bool ShowingErrorWithTimer { get; set; }

        /// <summary>
        /// Время, через которое будет скрыто информационное всплывающее сообщение
        /// </summary>
        int OldOrdersMessageTimeout { get; set; }

        /// <summary>
        /// Надо ли скрывать ошибку с таймером со временем скрытия
        /// </summary>
        bool HidingErrorWithTimer { get; set; }

        /// <summary>
        /// Сообщение об ошибке с таймером со временем скрытия
        /// </summary>
        string MessageErrorWithTimer { get; set; }

    }
}
