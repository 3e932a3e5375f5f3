/*
 * Runs the device programming dialog: when the view loads, a background task opens the port,
 * writes the configuration, sends a load command and then streams firmware records from the given
 * stream, each encoded with LoaderProtocol and sent with up to three tries. A continuation records
 * how the task ended, waits for the controller by reopening the port, and closes the view.
 * ShowView returns Abort unless the firmware loop reached the end of the stream, and
 * ThrowIfHasException then rethrows any recorded failure, so callers use ShowView followed by
 * ThrowIfHasException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using TransportLevel;
using System.Diagnostics;

namespace ProgramRelayFBD
{
    public sealed class ProgrammingPresenter : MVP.BasePresenter<IProgrammingView>
    {

        private readonly IDeviceLoader _configurationLoader;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly Stream _stream;

        /// <summary>
        /// Captured when the presenter is constructed, so constructing it on the UI thread makes
        /// the Post calls below run there.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        /// <summary>
        /// Set only when the firmware loop reaches the end of the stream; ShowView reads it after
        /// the dialog closes.
        /// </summary>
        private bool _successfull;
        private Exception _exception;


        public ProgrammingPresenter(IProgrammingView view, IDeviceLoader configurationLoader, IDeviceCommunication deviceCommunication, Stream stream)
            : base(view)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            else
                _configurationLoader  = configurationLoader ?? throw new ArgumentNullException("configurationLoader");
               _deviceCommunication = deviceCommunication;
                
               _stream = stream ?? throw new ArgumentNullException("stream");
        }


        /// <summary>
        /// Отображяет форму.
        /// </summary>
        internal DialogResult ShowView(IWin32Window owner)
        {
            // Subscribing before ShowDialog makes programming start as soon as the modal form
            // loads.
            _view.SubscribeToLoadEvent(OnViewLoad);
            var result = _view.ShowDialog(owner);
            if (!_successfull)
                result = DialogResult.Abort;
            return result;
        }


        private Task ProgrammingAsync()
        {
            int valueProgress = 0;

            var token = _view.CancellationToken;
            // The caller's culture is copied to the worker thread so resource strings used in
            // progress and error messages come out in the same language.
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            return Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                try
                {
                    _deviceCommunication.OpenPort();
                    _configurationLoader.WriteConfiguration(ref valueProgress, _deviceCommunication, _view.CancellationToken);  
                    _deviceCommunication.SendLoadCmd(false);
                     #region  Прошивка
                    // The stream may have been read before; rewinding makes every run start with
                    // the first record.
                    if (_stream.Position > 0)
                        _stream.Position = 0;
                    var file = new BinaryReader(_stream);
                    // Records are a UInt32 length followed by that many bytes; the loop ends only
                    // by exception, and running out of data while reading a length raises
                    // EndOfStreamException, which counts as success.
                    while (true)
                    {
                        token.ThrowIfCancellationRequested();

                        var lenght = file.ReadUInt32();
                        var request = new List<byte>(file.ReadBytes((int)lenght));
                
                        // Progress adds the share of the stream read so far to what the
                        // configuration write left in valueProgress; e.g. with valueProgress 0 and
                        // position 512 of 2048 the view gets 25.
                        _syncContext.Post((a)=> SetProgressValue( valueProgress + (int)(file.BaseStream.Position * 100f / file.BaseStream.Length) , Properties.Resources.String464), null);
                        var req = LoaderProtocol.Encode(request).ToArray();
                        const int MAX_RETRANSLATION_COUNT = 3;
                        // A false from Transmit is retried and the third failure throws; a reply
                        // that fails to decode is not retried: device versions are checked and the
                        // operation aborts.
                        for (int indexRetry = 0; indexRetry < MAX_RETRANSLATION_COUNT; indexRetry++)
                        {
                            if (_deviceCommunication.Transmit(req, out byte[] response, 85))
                            {
                                try
                                {
                                    LoaderProtocol.Decode(response);
                                    break;
                                }
                                catch (LoaderProtocolException pex)
                                {
                                    _deviceCommunication.CheckLoaderDeviceVersions(pex.LoaderDeviceVersion, pex.LoaderVersion);
                                    throw new InvalidOperationException(Properties.Resources.String288);
                                }
                            }
                            if (indexRetry == MAX_RETRANSLATION_COUNT - 1)
                                throw new InvalidOperationException(Properties.Resources.String465);
                        }
                    }
                    #endregion Прошивка
                }
                catch (EndOfStreamException)
                {
                    _successfull = true;
                }
                finally
                {
                    _deviceCommunication.TryClosePort();
                }
            }, _view.CancellationToken, TaskCreationOptions.None, TaskScheduler.Default);
        }


        private void OnViewLoad(object sender, EventArgs eventArgs)
        {
            // The continuation runs on the scheduler of the context that calls OnViewLoad, so the
            // progress reset and view calls reach the form from that thread.
            ProgrammingAsync().ContinueWith(async t =>
            {
                SetProgressValue(-1, Properties.Resources.String657);
                switch (t.Status)
                {
                    case TaskStatus.Canceled:
                        _exception = new OperationCanceledException();
                        System.Diagnostics.Trace.WriteLine("Операция отменена.");   
                        break;
                    case TaskStatus.Faulted:
                        // Flattening unwraps nested AggregateExceptions so the stored exception is
                        // the underlying failure, not the task wrapper.
                        _exception = t.Exception?.Flatten().GetBaseException();
                        break;
                    case TaskStatus.RanToCompletion:
                        _exception = null;
                        break;
                }

                if (_exception == null)
                {
                    // Пауза чтобы контроллер мог записаться во флеш.
                    // При записи во флеш контроллер может перестать отвечать
                    // отвечать на запросы.
                    // Пауза - 5 сек. Потом сразу же пытаемся открыть порт.
                    // В случае неудачи повторяем с той же паузой. Всего 3 попытки.
                    bool isPortReleased = false;
                    // The loop stops on the first successful open; only a failure on the third
                    // attempt is kept as the result.
                    for (int attempt = 1; attempt <= 3 && !isPortReleased; ++attempt)
                    {
                        await Task.Delay(5000);
                        try
                        {
                            _deviceCommunication.OpenPort();
                            isPortReleased = true;
                            _deviceCommunication.TryClosePort();
                        }
                        catch (Exception ex)
                        {
                            if (attempt == 3)
                                _exception = ex;
                        }
                    }
                }

                _syncContext.Post((a) => CloseView(), null);
            },
            CancellationToken.None,
            TaskContinuationOptions.None,
            TaskScheduler.FromCurrentSynchronizationContext());
        }



        private void CloseView()
        {
            _view.Close(DialogResult.None);
        }

        private void SetProgressValue(int value, string message)
        {
            _view.SetProgressValue(value, message);
        }


        /// <summary>
        /// Rethrows the stored exception, which on the Canceled path is a fresh
        /// OperationCanceledException.
        /// </summary>
        internal void ThrowIfHasException()
        {
            if (_exception != null)
                throw _exception;
        }
    }
}
