namespace Brarovo.Front.Api.ObreVex.Common.Models
{
    /// <summary>
    /// Error texts shown to the staff, and the plug-in's retry settings. Every text can be
    /// replaced in the settings file; a text property named after an error code is the text of
    /// that code.
    /// </summary>
    public class ExceptionSettings
    {
        /// <summary>
        /// Текст ошибки подключения к серверу приложения
        /// </summary>
        public string ConnectionRefused { get; set; } =
            "Не удается установить соединение с сервером приложения. Проверьте сетевое подключение или обратитесь в техническую поддержку.";

        /// <summary>
        /// Текст ошибки с неизвестным кодом, {0} - код ошибки
        /// </summary>
        public string UnknownError { get; set; } =
            "Внутренняя ошибка ({0}). Обратитесь в техническую поддержку.";

        /// <summary>
        /// Текст после исчерпания попыток подключения
        /// </summary>
        public string MaxAttemptsExceeded { get; set; } =
            "Превышено максимальное количество попыток. Попробуйте перезагрузить терминал или обратитесь в техническую поддержку.";

        /// <summary>
        /// Текст счетчика попыток, {0} - номер попытки, {1} - число попыток
        /// </summary>
        public string RetryCount { get; set; } = "Попытка подключения {0} из {1}.";

        /// <summary>
        /// Текст счетчика попыток без ограничения их числа, {0} - номер попытки
        /// </summary>
        public string RetryCountUnlimited { get; set; } = "Попытка подключения {0}.";

        /// <summary>
        /// Текст ошибки получения типов мяса от braratro
        /// </summary>
        public string BraratroUnavailable { get; set; } =
            "Не удается получить типы мяса от braratro. Проверьте службу braratro или обратитесь в техническую поддержку.";

        /// <summary>
        /// Предупреждение о работе на сохраненной копии типов мяса
        /// </summary>
        public string BraratroStoredCopy { get; set; } = "Нет связи с braratro: показаны сохраненные типы мяса.";

        /// <summary>
        /// Количество попыток получить данные от braratro
        /// </summary>
        public int MaxRetryGetDataFromBraratro { get; set; } = 3;

        /// <summary>
        /// Пауза между попытками после ошибки, в миллисекундах
        /// </summary>
        public int TimeSleepWithException { get; set; } = 5000;
    }
}
