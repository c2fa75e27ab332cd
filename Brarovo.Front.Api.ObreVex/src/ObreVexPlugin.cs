/*
 * Starts the ObreVex plug-in and wires its services. The constructor logs host details and reads
 * SettingsBB.xml into a config object. If the plug-in is disabled it asks the host to shut down.
 * Otherwise it loads NLog.config from beside the assembly, waits for the cloud connection signal,
 * and builds storage, the data service, products, diffs and the main service, in that order. Any
 * exception during setup is logged and written to the event log, and every field not yet assigned
 * stays null.
 */
using System;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using NLog;
using NLog.Config;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.Attributes.JetBrains;
using Brarovo.Front.Api.ObreVex.Common;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Domain.Contracts;
using Brarovo.Front.Api.ObreVex.Domain.Models;
using Brarovo.Front.Api.ObreVex.Domain.Services;
using ILogger = Brarovo.Front.Api.ObreVex.Common.Interfaces.ILogger;
using IErrorParser = Brarovo.Front.Api.ObreVex.Common.Interfaces.IErrorParser;
using IEventViewerHelper = Brarovo.Front.Api.ObreVex.Common.Interfaces.IEventViewerHelper;
using ConnectionStatus = Brarovo.Front.Api.ObreVex.Domain.ConnectionStatus;

namespace Brarovo.Front.Api.ObreVex;

[UsedImplicitly]
[PluginLicenseModuleId(ModuleId)]
public sealed class ObreVexPlugin : IFrontPlugin
{
	/// <summary>
	/// Used both by the license attribute on the class and as an argument to ZalbeTroService.
	/// </summary>
	private const int ModuleId = 21054209;
	private readonly ZalbeTroServiceConfig _config;
	private readonly IZalbeTroService _zalbeTroService;
	private readonly IEventViewerHelper _eventViewerHelper;
	private readonly IStorageService _storageService;
	private readonly IProductsService _productsService;
	private readonly UhcDiffsService _uhcDiffsService;
		
	public ObreVexPlugin()
	{
		PluginContext.Log.Info("ObreVexPlugin constructor.");
			
		GetHeadInfo();
		// Default helper with a null logger, so errors raised before the config is read can still
		// reach the Application event log.
		_eventViewerHelper = new EventViewerHelper(null, "Application", "Application", false);

		try
		{				
			_config = new ZalbeTroServiceConfig();
			ReadConfig();
			if (!_config.PluginSettings.PluginEnabled)
			{
				PluginContext.Log.Info("ObreVexPlugin constructor. Autostart disabled. Shutdown.");
				PluginContext.Shutdown("Autostart disabled");					
				// Returning here leaves every service field null, which Dispose tolerates.
				return;					
			}
			// Throws if the assembly directory is null; the outer catch then logs the error and
			// leaves every service null.
			LogManager.Configuration = new XmlLoggingConfiguration(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new InvalidOperationException(), "NLog.config")); 
					
			if (_config.EventLogging != null)
				_eventViewerHelper = new EventViewerHelper(LogManager.GetLogger("CyleRaPlugin"),
					_config.EventLogging.SourceName,
					_config.EventLogging.JournalName,
					_config.EventLogging.DebugEventLogging);
				
			// Blocks the constructor for up to BraratroInfraWaitTime seconds; on timeout the plug-in
			// still goes on and only a warning is logged.
			WaitForBraratroDependencyReady();

			// Built first because the data service and the diffs and main services all take this
			// same storage instance.
			_storageService = new StorageService(_config.StorageDbAbsolutePath, 
				_config.GarbageCollector.TimespanWhenRecordObsolete);
			ErrorParser errorParser = new ErrorParser(_config.ExceptionSettings);
			IZalbeTroDataService dataService = new BraratroWebDataService(_storageService,
				errorParser,
				_config.BBSettings.TerminalCode,
				_config.ExceptionSettings.MaxRetryGetDataFromBraratro,
				_config.ExceptionSettings.TimeSleepWithException,
				_eventViewerHelper);
				
			_productsService = new ProductsService(dataService,
				_config.ExceptionSettings.MaxRetryGetDataFromBraratro,
				_config.ExceptionSettings.TimeSleepWithException);
			_uhcDiffsService = new UhcDiffsService(_storageService, PluginContext.Log);

			_zalbeTroService = new ZalbeTroService(_storageService,
				_productsService,
				_uhcDiffsService,
				dataService,
				PluginContext.Log,
				_config,
				_eventViewerHelper,					
				errorParser,
				ModuleId);
		}			
		catch (Exception ex)
		{
			// After a failure the plug-in stays loaded but does no work; only fields assigned
			// before the throw are set.
			PluginContext.Log.Error("ObreVexPlugin:constructor. Unexpected error occured. Plugin is not working.", ex);
			_eventViewerHelper.WriteError(ex.Message);
		}
	}
		
	/// <summary>
	/// On a read error the message is only logged, and the config keeps whatever values its
	/// constructor gave it.
	/// </summary>
	private void ReadConfig()
	{
		string path = Path.Combine(_config.AssemblyPath, "Par", "SettingsBB.xml");
		try
		{
			SettingsReader.Read(Path.Combine(_config.AssemblyPath, path), _config);
		}
		catch (Exception ex)
		{
			PluginContext.Log.Error(ex.Message);
		}
	}

	/// <summary>
	/// Each call is null-conditional because setup may have stopped early; the main service is
	/// stopped before the storage it uses is disposed.
	/// </summary>
	public void Dispose()
	{
		_zalbeTroService?.StopService();
		_zalbeTroService?.Dispose();
		_storageService?.Dispose();
		_productsService?.Dispose();

		PluginContext.Log.Info("ObreVexPlugin:StopService");
	}

	/// <summary>
	/// Waits for the braratro dependency to be ready. Warning: this method blocks the current thread.
	/// </summary>
	private void WaitForBraratroDependencyReady()
	{
		PluginContext.Log.Info("Waiting braratro dependency to be ready...");
			
		// The setting is in seconds; for example 30 gives 30000 ms, and 0 makes WaitOne only test
		// the signal once.
		var timeoutMilliseconds = _config.PluginSettings.BraratroInfraWaitTime * 1000;

		var stopwatch = Stopwatch.StartNew();
		bool isReady = ConnectionStatus.CloudApiConnectionStatus.Connected.WaitOne(timeoutMilliseconds);
		stopwatch.Stop();

		if (isReady)
			PluginContext.Log.Info($"braratro dependency ready. Elapsed: {stopwatch.ElapsedMilliseconds} ms.");
		else
			PluginContext.Log.Warn($"braratro dependency is not ready within the timeout period of {timeoutMilliseconds} milliseconds.");
	}

	private void GetHeadInfo()
	{
		string version = Assembly.GetExecutingAssembly().GetName().Version?.ToString();
		IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
		string ip = string.Empty;
		// When the host has several IPv4 addresses, the last one listed wins; with none, ip stays
		// empty.
		foreach (IPAddress addr in host.AddressList)
			if (addr.AddressFamily == AddressFamily.InterNetwork)
				ip = addr.ToString();
		string wsName = Environment.MachineName;
		// A null version yields "v (ip=...)" because string concatenation treats null as empty.
		string progTitle = "v" + version + " (ip=" + ip + ") (ws=" + wsName + ")";
		PluginContext.Log.Info("ProgramTitle = " + progTitle);
	}
}
