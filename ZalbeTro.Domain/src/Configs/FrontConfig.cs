using ZalbeTro.Domain.Configs.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.Attributes;
using Brarovo.Front.Api.ObreVex.Common.Models;

namespace ZalbeTro.Domain.Configs;

/// <summary>
/// Settings read from SettingsFrontBB.xml. Sections that start as new() keep their defaults if the
/// file leaves them out. TerminalName, Images and EventLogging stay null in that case.
/// </summary>
public class FrontConfig : IFrontConfig
{
	/// <summary>
	/// Настройки сервера
	/// </summary>
	public Server Server { get; set; } = new();

	/// <summary>
	/// Настройки слоев
	/// </summary>
	public FrontSettings FrontSettings { get; set; } = new();

	/// <summary>
	/// Отображаемое наименование
	/// </summary>
	public TerminalName TerminalName { get; set; }

    /// <summary>
    /// Настройка звукового оформления
    /// </summary>
    public Sound Sound { get; set; } = new();

	/// <summary>
	/// Настройки изображений для слоев
	/// </summary>
	public Images Images { get; set; }

	/// <summary>
	/// Настройки журнала событий
	/// </summary>
	public EventLogging EventLogging { get; set; }

	/// <summary>
	/// Настройки сообщений об ошибках
	/// </summary>
	public ExceptionSettings ExceptionSettings { get; set; } = new();
}

public class FrontSettings
{
	/// <summary>
	/// Используемый шрифт
	/// </summary>
	public string Font { get; set; } = "Arial";

	/// <summary>
	/// Цвет шрифта
	/// </summary>
	public string FontColor { get; set; } 

	/// <summary>
	/// Полноэкранный режим окна слоя
	/// </summary>
	public bool FullScreenEnabled { get; set; } = true;

	/// <summary>
	/// Размер шрифта в области заказов для сборки
	/// </summary>
	public int FontSizeForGrill { get; set; }

	/// <summary>
	/// Размер шрифта в области удаленных модификаторов
	/// </summary>
	public int FontSizeRemovedModifiers { get; set; }

	/// <summary>
	/// Активировать режим диагностики
	/// </summary>
	public bool DiagnosticModeEnabled { get; set; }

	/// <summary>
	/// Данный индекс указывает какому по счету окну будет выводиться текст
	/// </summary>
	[IgnoreCheck]
	public int DesiredScreenIndex { get; set; }

	/// <summary>
	/// Активация режима тачскрина
	/// </summary>
	public bool TouchscreenEnabled { get; set; }

	/// <summary>
	/// Цвет пустых ячеек тачскрина
	/// </summary>
	public string EmptyCellsColor { get; set; }

	/// <summary>
	/// Цвет ячеек с товаром
	/// </summary>
	public string FullCellsColor { get; set; }

	/// <summary>
	/// Жирность шрифта
	/// </summary>
	public string FontWeight { get; set; } = "Bold";

	/// <summary>
	/// Время ожидания, через которое будет выведено сообщение если плагин не смог установить соединение с основным и резервным серверами.
	/// </summary>
	public int MaximalPluginNotAvaialableTime { get; set; } = 60;

	/// <summary>
	/// Время, по истечении которого сообщение о том что заказ уже закончен исчезает с экрана.
	/// </summary>
	public int OldOrdersMessageTimeout { get; set; } = 30;
}

public class Server
{
	/// <summary>
	/// Номер TCP порта
	/// </summary>
	public int TcpPortNumber { get;set; }

	/// <summary>
	/// Первый октет в ip-адресе основного и резервного серверов
	/// </summary>
	[IgnoreValue]
	public string FirstIpOctet { get; set; }

	/// <summary>
	/// Последний октет ip адреса основного сервера
	/// </summary>
	[IgnoreValue]
	public string MainServerLastIpOctet { get; set; }

	/// <summary>
	/// Последний октет ip адреса резервного сервера
	/// </summary>
	[IgnoreValue]
	public string SecondServerLastIpOctet { get; set; }

	/// <summary>
	/// Колличество попыток подключения
	/// </summary>
	public int ConnectionAttempts { get; set; }

	/// <summary>
	/// Таймаут подключения
	/// </summary>
	public int ConnectionTimeout { get; set; }
}

public class TerminalName
{
	/// <summary>
	/// Наименование экрана терминала 
	/// </summary>
	public string DisplayName { get; set; }
}

public class Sound
{
	/// <summary>
	/// Активация звукового оформления для первого заказа в списке
	/// </summary>
    public bool SoundFirstEnabled { get; set; }

	/// <summary>
	/// Активация звукового оформления для каждого заказа в списке
	/// </summary>
    public bool SoundAllEnabled { get; set; }

	/// <summary>
	/// Наименование звукового файла
	/// </summary>
    public string SoundName { get; set; }
}

public class Images
{
	/// <summary>
	/// Изображение заглушка для слоя, если другие изображения не найдены
	/// </summary>
	public string ImageNoFileName { get; set; }
    
}
