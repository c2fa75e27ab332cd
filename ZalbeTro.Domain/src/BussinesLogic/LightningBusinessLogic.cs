/*
 * Connects a front-end display to an application server over TCP and to a COM port. The
 * constructor subscribes to the component checker. Once the Graphic component reports Success,
 * Checker_Changed builds a TCP client for the main and second servers, hooks its events, starts it
 * and launches a watchdog that marks the TCP component as failed if it has not succeeded in time.
 * Start builds the view, the user-action mapper and the COM-port reader that the handlers rely on,
 * then starts the checker. Server messages go to the view, except status queries, which are
 * answered with the serialized terminal status; user inputs and COM-port actions become messages
 * sent back. One lock object guards the start flag and component-state changes, and Stop cancels
 * the watchdog, unhooks the events and disposes the client, COM reader, token source and checker.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZalbeTro.Domain.BussinesLogic.Inputs;
using ZalbeTro.Domain.BussinesLogic.Logics;
using ZalbeTro.Domain.Configs.Interfaces;
using ZalbeTro.Domain.Interfaces.Inputs;
using ZalbeTro.Domain.Logging.Interfaces;
using LightningFront.CommonV2.Communication.Interfaces;
using LightningFront.CommonV2.Communication.Interfaces.Inputs;
using LightningFront.CommonV2.Services;
using LightningFront.CommonV2.Services.Interfaces;
using LoadingStatus.Checker;
using LoadingStatus.Helpers.Enums;
using Brarovo.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Enums;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;
using Brarovo.MessageChannel.Tcp.Client.Client;
using Brarovo.MessageChannel.Tcp.Client.Contracts;
using Brarovo.MessageChannel.Tcp.Client.EventArguments;
using Splat;

namespace ZalbeTro.Domain.BussinesLogic;

public class LightningBusinessLogic : IAgent
{
	public event IAgent.AgentEventHandler Event;
	/// <summary>
	/// Serializes the start decision and component-state changes made from checker callbacks, TCP
	/// events and the watchdog task.
	/// </summary>
	private readonly object locker = new object();
	private string argument;
	private ITcpClient tcpClient;
	private LightningView view;
	private UserActions actions;
	/// <summary>
	/// Cancelled by Stop to cut the watchdog delay short.
	/// </summary>
	private readonly CancellationTokenSource cancellationTokenSource = new();
	private ComActions comActions;
	private readonly IBussinesZalbeTroLog logger;
	private readonly IEventViewerHelper eventViewerHelper;
	private readonly IComponentChecker<IComponentDefinitionState> checker;
	/// <summary>
	/// Set once the Graphic component is ready, so the TCP client is created at most once.
	/// </summary>
	private bool tcpClientStarted;
	private bool isIntit;
	private readonly IFrontConfig frontConfig;
	private readonly IErrorParser errorParser;
	private bool isStopped;
	private Task taskWaitingPluginConnection;

	public LightningBusinessLogic(
		IComponentChecker<IComponentDefinitionState> checker,
		IBussinesZalbeTroLog logger,
		IFrontConfig frontConfig,
		IErrorParser errorParser)
	{
		this.frontConfig = frontConfig;
		this.checker = checker;
		checker.Changed += Checker_Changed;
		this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
		// Starts the event with an empty handler so it is never null when handed to LightningView.
		Event = _ => {};

		// Without an EventLogging section, events go to the Application source and journal with
		// debug logging off.
		if (frontConfig.EventLogging is not null)
		{
			eventViewerHelper = new EventViewerHelper(logger.CurrentLogger, frontConfig.EventLogging.SourceName, frontConfig.EventLogging.JournalName, frontConfig.EventLogging.DebugEventLogging);
		}
		else
		{
			eventViewerHelper = new EventViewerHelper(logger.CurrentLogger, "Application", "Application", false);
		}

		this.errorParser = errorParser;

		logger.Info("LightningBusinessLogic is started.");

		// Splat returns null for an unregistered service, so the timer is started only when one
		// exists.
		var timer = Locator.Current.GetService<ITimerService>();
		timer?.StartTimer();
	}

	private void Checker_Changed(IComponentChecker<IComponentDefinitionState> sender)
	{
		// Cheap unlocked check for the common case; it is repeated under the lock so two
		// concurrent changes cannot both create a client.
		if (tcpClientStarted)
		{
			return;
		}

		lock (locker)
		{
			if (tcpClientStarted)
			{
				return;
			}

			// Any status other than Success leaves the flag false, so a later change tries again.
			if (sender.GetComponentDefinitionByStateId(ComponentDefinitionStateId.Graphic).State.Status != Status.Success)
			{
				return;
			}

			// Set before creation, so if CreateTcpClient throws, later changes do not retry; the
			// TCP component is marked as errored instead.
			tcpClientStarted = true;

			var stateTcpComponentDefinition = checker.GetComponentDefinitionByStateId(ComponentDefinitionStateId.TCPClient);

			try
			{
				CreateTcpClient();
			}
			catch (Exception exception)
			{
				logger?.Error(exception.ToString());

				lock (locker)
				{
					stateTcpComponentDefinition.Error(new[] { 
						"Не удается установить соединение с сервером приложения. Необходимо проверить конфигурационные файлы. " + exception.Message }
					);
				}

				return;
			}

			// Handlers are attached before Start so a connect raised right after starting is not
			// missed.
			SubscribeToTcpConnectorEvents();
			tcpClient.Start();

			logger.Info("[LightningBusinessLogic:Start] tcpClient is started for " + argument + ".");

			// Watchdog waits MaximalPluginNotAvaialableTime seconds, e.g. the default 60 becomes
			// 60000 ms; Stop cancels the wait, and the cancelled token makes it return without
			// touching the state.
			taskWaitingPluginConnection = Task.Run(() =>
			{
				try
				{
					Task.Delay(frontConfig.FrontSettings.MaximalPluginNotAvaialableTime * 1000).Wait(cancellationTokenSource.Token);
				}
				catch (OperationCanceledException)
				{
					logger?.Info("Get canceled exception. Break operation");
				}

				if (cancellationTokenSource.IsCancellationRequested)
				{
					return;
				}

				lock (locker)
				{
					var error = errorParser.GetInternalErrorText("ConnectionRefused");

					// A connection that reported Success before the timeout leaves the state as it
					// is.
					if (stateTcpComponentDefinition.State.Status is not Status.Success)
					{
						stateTcpComponentDefinition.Error(new[] { error });
					}
				}
			},
			cancellationTokenSource.Token);
		}
	}

	private void CreateTcpClient()
	{
		// Both entries share the first octet; the main server is listed first with 0, the second
		// with 1.
		var servers = new List<ServerInfo>
		{
			new ServerInfo(
				frontConfig.Server.FirstIpOctet,
				frontConfig.Server.MainServerLastIpOctet,
				0),
			new ServerInfo(
				frontConfig.Server.FirstIpOctet,
				frontConfig.Server.SecondServerLastIpOctet,
				1)
		};

		// Passes one less than the configured attempt count, e.g. 3 becomes 2.
		tcpClient = new BrarovoTcpClientConnector(
			servers,
			frontConfig.Server.TcpPortNumber,
			frontConfig.Server.ConnectionTimeout,
			frontConfig.Server.ConnectionAttempts - 1,
			logger?.CurrentLogger);
	}

	/// <summary>
	/// Обработка события разъединения с сервером
	/// </summary>
	private void ServerDisconnectedEventHandler(object sender, ServerDisconnectedEventArgs e)
	{
		logger.Info("[LightningBusinessLogic:ServerDisconnectedEventHandler] Server is disconnected.");
	}

	/// <summary>
	/// Обработка события установки соединения с сервером
	/// </summary>
	private void ServerConnectedEventHandler(object sender, ServerConnectedEventArgs e)
	{
		logger.Info("[LightningBusinessLogic:ServerConnectedEventHandler] Server is connected.");

		lock (locker)
		{
			var stateTcpComponentDefinition = checker.GetComponentDefinitionByStateId(ComponentDefinitionStateId.TCPClient);

			// Marking Success under the lock means the watchdog will not later flag the connection
			// as failed.
			stateTcpComponentDefinition.Success();
			Send(new GraphicInitialized());
		}
	}

	/// <summary>
	/// Обработка ошибки установки соединения с сервером
	/// </summary>
	private void ServerConnectionFailedEventHandler(object sender, ServerConnectionFailedEventArgs e)
	{
		logger.Info($"[LightningBusinessLogic:ServerConnectionFailedEventHandler] Server connection attempt {e.AttemptNumber} failed: {e.Exception?.Message}.");

		// Shows the attempt number against the full configured count, not the reduced value passed
		// to the client.
		view.SetServerConnectionError(e.AttemptNumber, frontConfig.Server.ConnectionAttempts);
	}

	/// <summary>
	/// Обработка события получения данных от сервера
	/// </summary>
	/// <param name="e"></param>
	private void MessageReceivedEventHandler(object sender, ServerMessageReceivedEventArgs e)
	{
		logger.Info("[LightningBusinessLogic:MessageReceivedEventHandler] Message is Received.\n" + e.Message);

		// A status query is answered directly with the serialized terminal status and never
		// reaches the view.
		if (e.Message.StartsWith("TerminalLoadingStatus"))
		{
			var message = "TerminalLoadingStatus " + XmlSerializerHelper.Serialize(view.GetTerminalStatus());

			SendMessage(message);
			return;
		}

		Processing(e.Message);
	}

	public void Start(string argument)
	{
		// Start runs only once; later calls are ignored.
		if (isIntit)
		{
			return;
		}

		this.argument = argument;

		view = new LightningView(checker, Event, eventViewerHelper, frontConfig.ExceptionSettings, errorParser);
		actions = new UserActions(view);

		comActions = new ComActions(ProcessingForCOMPort, ProcessingConnection, argument);
		comActions.Start();

		logger.Info("[LightningBusinessLogic:Start] comActions is started for " + argument + ".");

		isIntit = true;
		// The checker is started last, after the view and actions used by the handlers exist.
		checker.StartProcessing();
	}

	private void ProcessingConnection(bool isConnected)
	{
		logger.Info($"Comport connected = {isConnected}");
	}

	public void Stop()
	{
		// A repeated call skips the stop steps, but the finally block still runs; disposal happens
		// even if unhooking or stopping throws.
		try
		{
			if (isStopped)
			{
				return;
			}

			isStopped = true;
			cancellationTokenSource.Cancel();
			UnsubscribeToTcpConnectorEvents();
			tcpClient?.Stop();

			if (checker != null)
			{
				checker.Changed -= Checker_Changed;
			}
		}
		catch (Exception exception)
		{
			logger?.Error(exception.ToString());
		}
		finally
		{
			comActions?.Dispose();
			tcpClient?.Dispose();
			cancellationTokenSource?.Dispose();
			(checker as IDisposable)?.Dispose();
		}
	}

	public void Send(IInput input)
	{
		// A closing graphic shuts everything down instead of being sent to the server.
		if (input is IGraphicClosing)
		{
			Stop();
			return;
		}

		logger.Info("[LightningBusinessLogic:Send] UserAction " + input?.GetType().Name + ".");
			
		var message = actions.GetUserAction(input);
			
		SendMessage(message);
	}

	private void Processing(string message)
	{
		view.Update(message);
	}
	#region Com-port

	private void ProcessingForCOMPort(string input)
	{
		// Enum.TryParse accepts enum names or numeric strings; empty or unparsable COM input is
		// ignored.
		if (!string.IsNullOrEmpty(input) && Enum.TryParse(input, out ActionType actionType))
		{
			var message = actions.ProcessInputs(actionType);
			SendMessage(message);
		}
	}

	#endregion

	#region TCPClient

	private void SubscribeToTcpConnectorEvents()
	{
		tcpClient.MessageReceivedEvent += MessageReceivedEventHandler;
		tcpClient.ServerConnectedEvent += ServerConnectedEventHandler;
		tcpClient.ServerDisconnectedEvent += ServerDisconnectedEventHandler;
		tcpClient.ServerConnectionFailedEvent += ServerConnectionFailedEventHandler;
	}

	private void UnsubscribeToTcpConnectorEvents()
	{
		// The client stays null if the graphic never became ready or if creating it threw.
		if (tcpClient == null)
		{
			return;
		}

		tcpClient.MessageReceivedEvent -= MessageReceivedEventHandler;
		tcpClient.ServerConnectedEvent -= ServerConnectedEventHandler;
		tcpClient.ServerDisconnectedEvent -= ServerDisconnectedEventHandler;
		tcpClient.ServerConnectionFailedEvent -= ServerConnectionFailedEventHandler;
	}

	/// <summary>
	/// Отправка сообщения на сервер
	/// </summary>
	private void SendMessage(string message)
	{
		// Empty or null messages are never sent, nor any message before the TCP client exists.
		if (!string.IsNullOrEmpty(message) && tcpClient != null)
		{
			tcpClient.SendMessage(message);
			logger.Info("[LightningBusinessLogic:SendMessage] SendMessage " + message + ".");
		}
	}

	#endregion
}
