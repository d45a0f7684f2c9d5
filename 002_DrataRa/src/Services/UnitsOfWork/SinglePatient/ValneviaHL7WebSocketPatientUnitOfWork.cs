/*
 * Runs a TCP server on the configured host and port that receives HL7 text, splits it into patient
 * blocks and parses them with a parser chosen by the HL7 standard. Unknown patients are added to
 * the database on the UI thread. Each accepted client is read by its own handler. The most recent
 * client's stream is kept in a shared field, and SaveResults writes a session's exported HL7
 * results and a PDF to it. On closing, the server stops and pending sessions are sent: all of them
 * if there are several and the user agrees, otherwise one.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using ZalvaZa.Services;
using GaltaTia.Enums;
using ValneviaUtilities;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.Views;
using DrataRa.Services.DataServices;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.HL7;
using MessageBox = System.Windows.Forms.MessageBox;
using AppResources4 = DrataRa.Properties.AppResources4;

namespace DrataRa.Services.UnitsOfWork.SinglePatient;

internal class ValneviaHL7WebSocketPatientUnitOfWork : PatientListUnitOfWork
{
    private string _webSocketHost;
    private int _webSocketPort;
    private TcpListener _tcpListener;
    /// <summary>
    /// Shared between the connection handlers and SaveResults: it holds the stream of the
    /// connection that started most recently, and becomes null when that connection ends.
    /// </summary>
    private NetworkStream? _networkStream;
    private readonly IHL7ParserBase _hl7Parser;
    private readonly IHL7WebSocketService _hl7Service;
    private Thread tcpServerThread;
    /// <summary>
    /// Set to false on closing before the listener is disposed, so the exception thrown by the
    /// pending accept counts as a shutdown and is not reported.
    /// </summary>
    private bool _isServerRunning = true;
    private readonly Decoder _utf8Decoder = Encoding.UTF8.GetDecoder();

    public ValneviaHL7WebSocketPatientUnitOfWork(IHL7WebSocketService hl7Service, HL7Standard hl7Parser, ValneviaDbContext dbContext, 
        ILogEntryRepository logEntryRepository, string webSocketHost, int webSocketPort) : base(dbContext, logEntryRepository)
    {
        _webSocketHost = webSocketHost;
        _webSocketPort = webSocketPort;
        _hl7Service = hl7Service;
        // Version 2.5.1 selects the standard parser; every other value uses the patient parser.
        if (hl7Parser == HL7Standard.Hl7Version251)
        {
            _hl7Parser = DrataRaDependencyInjector.Instance.Resolve<IStandardHl7Parser>();
        }
        else
        {
            _hl7Parser = DrataRaDependencyInjector.Instance.Resolve<IHL7PatientParser>();
        }
        StartTcpServer();
        SubscribeToApplicationClosingAsyncEvent();
    }

    private void StartTcpServer()
    {
        // create a thread to start the server
        tcpServerThread = new Thread(async () =>
        {
            // start a TCP server
            _tcpListener = new TcpListener(System.Net.IPAddress.TryParse(_webSocketHost, out var hostAddress) ? hostAddress : System.Net.IPAddress.Any, _webSocketPort);
            try
            {
                _tcpListener.Start();
                while (_isServerRunning)
                {
                    // accept incoming TCP connection
                    var client = await _tcpListener.AcceptTcpClientAsync();

                    ShowDialog("info", $"A new user is now connected to VALNEVIA Spiro: {client.Client.RemoteEndPoint}");

                    // handle that incoming TCP connection in another task, such that we can accept new connection
                    _ = Task.Run(() => HandleTcpConnection(client));
                }
            }
            catch (Exception e)
            {
                // ignore when the server is being stopped
                if (_isServerRunning)
                {
                    ShowDialog("error", "The HL7 server could not be started or has stopped: " + e.Message);
                }
            }
        });
        tcpServerThread.Start();
    }

    private async Task HandleTcpConnection(TcpClient tcpClient)
    {
        try
        {
            var buffer = new byte[4096];
            var cancellationToken = CancellationToken.None;
            var currentClient = tcpClient.Client; // retrieve it once, as it dispose itself if the connection is lost
            var stream = tcpClient.GetStream();
            // A newer connection replaces the previous client's stream here, so results always go
            // to the last client that connected.
            _networkStream = stream;
            // The decoder keeps state between reads, so a multi-byte UTF-8 character split across
            // two reads is still decoded whole.
            var decoder = Encoding.UTF8.GetDecoder();
            var hl7String = new StringBuilder();

            while (tcpClient.Connected && !cancellationToken.IsCancellationRequested)
            {
                var read = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                if (read > 0)
                {
                    var chars = new char[Encoding.UTF8.GetMaxCharCount(read)];
                    var charCount = decoder.GetChars(buffer, 0, read, chars, 0);
                    var receivedText = new string(chars, 0, charCount);


                    hl7String.Append(receivedText);
                    // Text accumulates until it contains a PID segment and the latest chunk ends
                    // with a carriage return or line feed; that combination is taken as the end of
                    // a message.
                    if (hl7String.ToString().Contains("PID") && (receivedText.EndsWith('\r') || receivedText.EndsWith('\n')))
                    {
                        try
                        {
                            // Example: "MSH|x\rPID|1|A\rPID|2|B\r" splits into "MSH|x\r", "|1|A\r"
                            // and "|2|B\r". The header part is skipped and each remaining block
                            // gets "PID" back, giving one string per patient.
                            var patientStrings = hl7String.ToString().Split(new[] { "PID" }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(block => "PID" + block)
                                .ToArray();
                            var patients = _hl7Parser.ParsePatients(patientStrings);
                            foreach (var patient in patients)
                            {
                                await AddPatient(patient);
                            }

                            // Fires once per message, after all of its patients are stored.
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PatientListChanged, true);
                        }
                        catch (Exception e)
                        {
                            ShowDialog("error", "Cannot read the patient with the received HL7 string: " + e.Message + ".");
                        }
                        // Cleared whether or not parsing succeeded, so a bad message is dropped
                        // and does not spoil the next one.
                        hl7String.Clear();
                    }
                }
                else if (read == 0)
                {
                    ShowDialog("info", $"The user {currentClient.RemoteEndPoint} is now disconnected.");
                    // Clears the shared field only if it still holds this connection's stream; if
                    // a newer client has connected meanwhile, its stream is left in place.
                    Interlocked.CompareExchange(ref _networkStream, null, stream);
                    return;
                }
            }
        }
        catch (Exception)
        {
            // Read errors end the handler silently; the finally block still closes the client.
            return;
        }
        finally
        {
            tcpClient.Close();
        }
    }

    private static async Task AddPatient(Patient patient)
    {
        // Runs on the UI dispatcher with its own short-lived context, so the database write and
        // the message box both happen on the UI thread.
        await Application.Current.Dispatcher.InvokeAsync(() =>
        {
            using var context = (ValneviaDbContext)DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetAppContext();
            var performedAction = false;
            if (!context.Patients.Any(p => !p.Deleted && p.InteroperabilityId == patient.InteroperabilityId))
            {
                // A patient without a code takes its interoperability ID as its code.
                patient.Code ??= patient.InteroperabilityId;
                context.Patients.Add(patient);
                performedAction = true;
            }
            DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>().ShowInfoMessage(performedAction ?
                $"The patient {patient.FirstName} {patient.LastName} added successfully." : $"The patient {patient.FirstName} {patient.LastName} has been received via HL7.");
            // SaveChanges runs even when nothing was added, and then saves no rows.
            return context.SaveChanges();
        });
    }

    private void SubscribeToApplicationClosingAsyncEvent()
    {
        ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(async () =>
        {
            _isServerRunning = false;
            _tcpListener.Dispose();
            // The question is asked only when two or more sessions are pending; with one or none,
            // or if the user answers No, only a single session is sent.
            if (NewSessionsNotSentYet.Count > 1 && MessageBox.Show(string.Format(AppResources4.InteroperabilitySessionsPendingQuestion, NewSessionsNotSentYet.Count), AppResources4.InteroperabilitySessionsPendingQuestionTitle, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                foreach (var sessionId in NewSessionsNotSentYet)
                {
                    await SaveResults(sessionId);
                }
            }
            else // Only the current session is sent
            {
                // Sends the first pending session, or the current session if none is pending; with
                // neither, SaveResults receives null and returns false.
                await SaveResults(NewSessionsNotSentYet.Count > 0 ? NewSessionsNotSentYet[0] : (int?)Session?.Id);
            }
        });
    }

    public override async Task<bool> SaveResults(int? sessionId)
    {
        if (!sessionId.HasValue)
        {
            return false;
        }
        // Uses a separately resolved context rather than the one passed to the constructor.
        var newDbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        var session = await newDbContext.Sessions.Include(s => s.Patient).SingleOrDefaultAsync(s => s.Id == sessionId);
        if (session == null)
        {
            return false;
        }
        // Filtering on the same ID yields at most one session; keeping it in a list lets it pass
        // through the per-type exports below.
        List<Session> sessions = newDbContext.Sessions.Where(s => !s.Deleted).Where(s => s.PatientId == session.Patient.Id && s.Id == sessionId).OrderBy(s => s.DateAndTime).AsEnumerable().ToList();
        var exporter = new HL7Exporter();

        try
        {
            var spirometrySessions = sessions.Where(s => s.SessionType == SessionType.Spirometry).ToList();
            if (spirometrySessions.Count > 0)
            {
                try
                {
                    var spiroHl7Results = await exporter.ExportSessionsAsync(spirometrySessions, false);
                    var pdfStream = await PrintUtility.GeneratePdfStream((SessionSpiro)spirometrySessions[0]);
                    spiroHl7Results += await exporter.GetForPdfStream(pdfStream);
                    // When no client is connected the field is null, so the write throws; the
                    // catch then returns false and the session stays pending.
                    await _networkStream.WriteAsync(Encoding.UTF8.GetBytes(spiroHl7Results));
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // A session of any type other than spirometry or oximetry sends nothing but still
            // counts as exported.
            var oximetrySessions = sessions.Where(s => s.SessionType == SessionType.Oximetry).ToList();
            if (oximetrySessions.Count > 0)
            {
                try
                {
                    var oxiHl7Results = await exporter.ExportSessionsAsync(oximetrySessions, false);
                    var pdfStream = await PrintUtility.GeneratePdfStream((SessionOxi)oximetrySessions[0]);
                    oxiHl7Results += await exporter.GetForPdfStream(pdfStream);
                    await _networkStream.WriteAsync(Encoding.UTF8.GetBytes(oxiHl7Results));
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // Reached only when every export and write has succeeded; a failed session stays in
            // the pending list for a later attempt.
            RemoveSessionToExport(sessionId.Value);
            return true;
        }
        finally
        {
            exporter?.Dispose();
        }
    }

    public override bool IsClientConnected()
    {
        // Reports only whether a stream is registered, not whether its socket is still open.
        return _networkStream != null;
    }

    private static void ShowDialog(string dialogType, string message)
    {
        // Invoke blocks the calling network thread until the message box has been shown on the UI
        // thread; any type other than "info" is shown as an error.
        Application.Current.Dispatcher.Invoke(() =>
        {
            var valneviaMessageBox = DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>();
            if (dialogType == "info")
            {
                valneviaMessageBox.ShowInfoMessage(message);
            }
            else
            {
                valneviaMessageBox.ShowErrorMessage(message);
            }
        });
    }
}
