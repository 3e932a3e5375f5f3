/*
 * Downloads an update configuration from a base address and decides which listed files need
 * replacing. It downloads those files into a temporary folder, checks their MD5 hashes and moves
 * them into the target folder. LoadConfigFile, LoadConfigFileAsync or AnalyzeConfigFile must run
 * first to fill the shared parameter list that UpdateConfig, ExistUpdates, Run and
 * GetExecutableParameters read. Downloads run on thread-pool threads, while progress text and
 * completion bookkeeping are posted to the SynchronizationContext captured at construction.
 * AllTasksCompleted fires once every file has finished and any hash mismatches have been retried.
 * UpdateConfig goes the other way and writes configuration text describing local files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Jalmenex.Updater {
    #region Loader of updates

    public sealed class LoaderOfUpdates {
        private readonly Object _lockEvents = new Object();
        /// <summary>
        /// Replaced as a whole by each successful parse, so readers see either the old list or the
        /// new one, never a half-filled one.
        /// </summary>
        private List<Parameter> _parameters;
        private readonly String _tmpFolder;
        private readonly String _baseAddress;
        /// <summary>
        /// Captured from the constructing thread and used by every Post call. The loader must
        /// therefore be created on a thread that has a current SynchronizationContext, such as a
        /// Windows Forms UI thread.
        /// </summary>
        private readonly SynchronizationContext _context;

        /// <summary>
        /// Handlers are added and removed under a lock on _lockEvents, so subscription can happen
        /// from any thread.
        /// </summary>
        public event EventHandler<ListEventArgs<Parameter>> AllTasksCompleted {
            add {
                lock (_lockEvents)
                    allTasksCompleted += value;
            }
            remove {
                lock (_lockEvents)
                    allTasksCompleted -= value;
            }
        }

        public LoaderOfUpdates(String baseAddress, String tmpFolder) {
            _baseAddress = baseAddress;
            _tmpFolder = tmpFolder;
            _parameters = new List<Parameter>();
            _context = SynchronizationContext.Current;
            // Для локализации Dll согласно выбранной ячейки в интерфейсе Windows.
            Properties.Resources.Culture = Thread.CurrentThread.CurrentCulture;
        }

        /// <exception cref="UpdaterException">Ошибка разбора (парсинга) файла.</exception>
        public void LoadConfigFile(String fileConfig) {
            try {
                using (StreamReader reader = new StreamReader(OpenFile(_baseAddress, fileConfig))) {
                    // Splitting on CR and LF as separate characters with RemoveEmptyEntries
                    // handles CRLF and LF files alike and drops blank lines.
                    String[] lines = reader.ReadToEnd()
                        .Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    List<Parameter> parameters = new List<Parameter>();
                    AnalyserConfigLines.Analysis(lines, parameters);
                    // Assigned only after parsing succeeds, so a malformed file leaves the
                    // previous parameters in place. An UpdaterException from the parser passes
                    // through unwrapped.
                    _parameters = parameters;
                }
            }
            catch (WebException ex) {
                throw new UpdaterException(Properties.Resources.String1, ex);
            }
            catch (IOException ex) {
                throw new UpdaterException(Properties.Resources.String2, ex);
            }
            catch (ArgumentException ex) {
                throw new UpdaterException(Properties.Resources.String1, ex);
            }
        }

        /// <summary>
        /// Reports the outcome through callback: null on success, otherwise the exception.
        /// Parse-time IO and argument errors are wrapped in UpdaterException, while an
        /// ArgumentException or WebException thrown when starting the load is passed on as is.
        /// </summary>
        public void LoadConfigFileAsync(String fileConfig, Action<Exception> callback) {
            Exception exception;
            Action<Stream> callbackResult = delegate(Stream stream) {
                try {
                    AnalyzeConfigFile(stream);
                    callback(null);
                    return;
                }
                catch (IOException ex) {
                    exception = new UpdaterException(Properties.Resources.String2, ex);
                }
                catch (ArgumentException ex) {
                    exception = new UpdaterException(Properties.Resources.String2, ex);
                }
                callback(exception);
            };
            try {
                LoadFileAsync(_baseAddress, fileConfig, callbackResult, callback);
                return;
            }
            catch (ArgumentException ex) {
                exception = ex;
            }
            catch (WebException ex) {
                exception = ex;
            }
            callback(exception);
        }

        /// <exception cref="UpdaterException">Ошибка разбора (парсинга) файла.</exception>
        public void AnalyzeConfigFile(Stream stream) {
            if (stream == null)
                throw new ArgumentNullException("stream");
            List<Parameter> parameters = new List<Parameter>();
            // The StreamReader disposes the given stream, so callers cannot reuse it afterwards.
            using (StreamReader reader = new StreamReader(stream)) {
                AnalyserConfigLines.Analysis(reader.ReadToEnd()
                    .Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries), parameters);
            }
            _parameters = parameters;
        }

        /// <exception cref="System.Security.Cryptography.CryptographicException">
        /// Возникает, если не удалось получить хэш файла.
        /// </exception>
        /// <exception cref="UpdaterException">
        /// Возникает при не правильной версии файла.
        /// </exception>
        /// <exception cref="FileNotFoundException">
        /// Возникает, если не был найден один из содержищихся в конфигурационном файле файлов, который можно было бы
        /// обновлять.
        /// </exception>
        /// <exception cref="IOException">Ошибки ввода/вывода.</exception>
        /// <returns>Report of the updated config.</returns>
        public String UpdateConfig(String sourcePath) {
            // Builds one line per parameter in the same key:value format the parser reads: "File:
            // name hash flags", then optional CommandArguments, FileComparison, Version and
            // SourceFileName parts. A missing local file gets the hash "0".
            StringBuilder str = new StringBuilder();
            foreach (var parameter in _parameters) {
                Boolean useVersion = !String.IsNullOrEmpty(parameter.FileComparison);
                // The local file is SourceFileName when given, otherwise Name, resolved against
                // sourcePath, or against the current directory when sourcePath is null.
                String sourceFileName = Path.GetFullPath(Path.Combine(sourcePath ?? String.Empty,
                    String.IsNullOrEmpty(parameter.SourceFileName) ? parameter.Name : parameter.SourceFileName));
                // The version is read from the FileComparison assembly when one is set. Otherwise
                // it comes from the local file, but only when the parameter has a Version and the
                // file exists. In all other cases checker stays null and no Version part is
                // written.
                String checker = useVersion || (!String.IsNullOrEmpty(parameter.Version) && File.Exists(sourceFileName)) ?
                    Assembly.LoadFile(useVersion ?
                        Path.GetFullPath(Path.Combine(sourcePath ?? String.Empty, parameter.FileComparison)) :
                        sourceFileName).GetName().Version.ToString() : null;
                str.Append("File: " + parameter.Name + " " + (File.Exists(sourceFileName) ?
                    Hash.ComputeMD5Checksum(sourceFileName) : "0"));
                // Flag names are joined without spaces; for example, PostExecutable and Delete
                // become "PostExecutable,Delete".
                if (parameter.Flags != Flags.None)
                    str.Append(" " + parameter.Flags.ToString().Replace(" ", String.Empty));
                if (!String.IsNullOrEmpty(parameter.CommandArguments))
                    str.Append("; CommandArguments: " + parameter.CommandArguments);
                if (!String.IsNullOrEmpty(parameter.FileComparison))
                    str.Append("; FileComparison: " + parameter.FileComparison);
                if (!String.IsNullOrEmpty(checker) && (useVersion || !String.IsNullOrEmpty(parameter.Version)))
                    str.Append("; Version: " + checker);
                if (!String.IsNullOrEmpty(parameter.SourceFileName))
                    str.Append("; SourceFileName: " + parameter.SourceFileName);
                str.AppendLine();
            }
            return str.ToString();
        }

        /// <exception cref="WebException">
        /// WebException.InnerException == IOException во время записи в поток.
        /// </exception>
        private static Stream OpenFile(String baseAddress, String address) {
            // Each call uses a fresh WebClient with the default proxy, no credentials and
            // NoCacheNoStore, so the response is neither served from nor stored in a cache. The
            // address is resolved relative to baseAddress, and the caller owns the returned
            // stream.
            using (WebClient wc = new WebClient()) {
                wc.Proxy = WebRequest.DefaultWebProxy;
                wc.UseDefaultCredentials = false;
                wc.BaseAddress = baseAddress;
                wc.Credentials = null;
                wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

                return wc.OpenRead(address);
            }
        }

        /// <summary>
        /// An empty list gives false; otherwise the result is true as soon as any parameter needs
        /// an update.
        /// </summary>
        public Boolean ExistUpdates(String sourcePath) {
            if (_parameters.Count == 0)
                return false;
            return _parameters.Exists(item => IsNeedUpdate(item, sourcePath));
        }

        private static Boolean IsNeedUpdate(Parameter p, String sourcePath) {
            if (p.CheckDisabled)
                return false;
            String fileName = Path.Combine(sourcePath,
                String.IsNullOrEmpty(p.FileComparison) ? p.Name : p.FileComparison);
            if ((p.Flags & Flags.Delete) != 0 && !File.Exists(fileName))
                return false;
            try {
                if (String.IsNullOrEmpty(p.FileComparison))
                    return !String.Equals(p.Hash, Hash.ComputeMD5Checksum(fileName), StringComparison.Ordinal);
                Version version = AssemblyName.GetAssemblyName(fileName).Version;
                return version < new Version(p.Version);
            }
            catch (IOException) {
                return true;
            }
            catch (UpdaterException) {
                return false;
            }
        }

        /// <summary>
        /// Формирует список обновлений по параметрам из конфигурационного файла,
        /// которые необходимо обновить и запускает обновления.
        /// </summary>
        /// <param name="sourcePath">Путь, куда копировать файлы.</param>
        /// <param name="host">Расширение функциональности класса.</param>
        public void Run(String sourcePath, IHost host) {
            List<Parameter> parameters = new List<Parameter>();
            // Выбираем только те файлы, которые необходимо обновить.
            // Вложенные обновления игнорируются!
            foreach (var item in _parameters) {
                if (IsNeedUpdate(item, sourcePath)) {
                    parameters.Add(item);
                    Trace.WriteLine("Обновить " + item);
                    // Entries are taken in configuration order. The first selected entry with
                    // BreakIfUpdated ends the selection, so later entries wait for another pass.
                    if ((item.Flags & Flags.BreakIfUpdated) != 0) {
                        break;
                    }
                }
            }
            // Запускаем обновление.
            Run(parameters, sourcePath, host);
        }

        /// <param name="host">Расширение функциональности класса.</param>
        private void Run(IEnumerable<Parameter> parameters, String sourcePath, IHost host) {
            if (host == null)
                throw new ArgumentNullException("host");
            List<Parameter> listUpdated = new List<Parameter>(parameters);
            // An empty selection raises AllTasksCompleted immediately and synchronously, with an
            // empty list.
            if (listUpdated.Count == 0)
                FireAllTasksCompleted(listUpdated);

            // Все пути должны оставаться внутри своих папок.
            foreach (var item in listUpdated) {
                // Every name is checked against both folders before any download starts, so one
                // escaping name throws UpdaterException before anything is touched. FileLoaded
                // becomes the temporary download path.
                item.FileLoaded = CombineInside(_tmpFolder, item.Name);
                CombineInside(sourcePath, item.Name);
            }

            // count changes only through Interlocked and errorParameters only under a lock,
            // because success callbacks run on thread-pool threads.
            Int32 count = 0;
            List<Parameter> errorParameters = new List<Parameter>();
            // Асинхронная загрузка обновлений по заданному списку.
            foreach (var item in listUpdated) {
                // заранее создаём папки, т. к.
                // возможно разрешения на запись в другие папки.
                String pathclear = Path.GetDirectoryName(item.FileLoaded);
                if (pathclear != null && !Directory.Exists(pathclear))
                    Directory.CreateDirectory(pathclear);

                // The first delegate runs after a successful download, on a pool thread. The
                // second runs after every item, whether it succeeded or failed, and posts its
                // bookkeeping to the captured context.
                DownloadParameterAsync(item,
                    delegate(Parameter parameter) {
                        try {
                            // Проверяем целосность файла.
                            if ((parameter.Flags & Flags.Delete) == 0)
                                if (!String.Equals(Hash.ComputeMD5Checksum(parameter.FileLoaded),
                                    parameter.Hash, StringComparison.OrdinalIgnoreCase)) {
                                    // A hash mismatch, compared ignoring case, leaves the file in
                                    // the temporary folder and queues the parameter for another
                                    // download round.
                                    parameter.Error = String.Format(Properties.Resources.String6,
                                        parameter.Name);
                                    lock (errorParameters)
                                        errorParameters.Add(parameter);
                                    return;
                                }
                            // Перемещаем файл.
                            String fileName = CombineInside(sourcePath, parameter.Name);
                            String folder = Path.GetDirectoryName(fileName);
                            if (!Directory.Exists(folder))
                                Directory.CreateDirectory(folder);
                            // The existing target is deleted first because File.Move does not
                            // overwrite; for Delete entries this deletion is the whole update.
                            if (File.Exists(fileName))
                                File.Delete(fileName);
                            if ((parameter.Flags & Flags.Delete) == 0) {
                                File.Move(parameter.FileLoaded, fileName);
                            }
                            Interlocked.Increment(ref count);
                            Trace.WriteLine("Файл " + parameter.Name + " загружен.");
                            // Progress text goes to host on the captured context; count is read
                            // when the posted delegate runs, not when it is posted.
                            _context.Post(
                                delegate {
                                    host.SetText(String.Format(Properties.Resources.String5,
                                        count, listUpdated.Count));
                                }, null);
                        }
                        catch (Exception ex) {
                            // Failures to move or delete are only recorded in Error; the item
                            // still counts as finished and is not retried.
                            parameter.Error = ex.Message;
                        }
                    },
                    delegate(Parameter parameter) {
                        // When the context runs posted delegates one at a time, as a Windows Forms
                        // context does, the IsUpdated checks and the retry decision do not
                        // interleave.
                        _context.Post(delegate {
                            parameter.IsUpdated = true;
                            if (!listUpdated.Exists(item2 => !item2.IsUpdated)) {
                                if (errorParameters.Count > 0) {
                                    foreach (var par in errorParameters)
                                        par.IsUpdated = false;
                                    // Once all items have finished, mismatched ones are reset and
                                    // sent through Run again as a new round with a fresh counter
                                    // and error list. Only a round with no mismatches raises
                                    // AllTasksCompleted.
                                    Run(errorParameters, sourcePath, host);
                                }
                                else
                                    FireAllTasksCompleted(listUpdated);
                            }
                        }, null);
                    });
            }
        }

        /// <summary>
        /// Отправляет соответствующий файл на клиент.
        /// Файл загружается во временную папку.
        /// </summary>
        /// <param name="param">Параметры обновления.</param>
        /// <param name="successCallback">Вызывается в случае успешной загрузки одного обновления.</param>
        /// <param name="callback">Вызывается по завершении обработки обновления.</param>
        /// <exception cref="System.ArgumentNullException">param</exception>
        private void DownloadParameterAsync(Parameter param,
            Action<Parameter> successCallback, Action<Parameter> callback) {
            if (param == null)
                throw new ArgumentNullException("param");
            // Файлы типа Delete не загружаем, т. к. такие файлы не имеют двоичного представления.
            if ((param.Flags & Flags.Delete) != 0) {
                // Delete entries invoke both callbacks synchronously on the calling thread, and
                // nothing is downloaded.
                if (successCallback != null)
                    successCallback(param);
                if (callback != null)
                    callback(param);
                return;
            }
            try {
                // Copies the remote file to FileLoaded in 4096-byte chunks; File.Create overwrites
                // any earlier partial download.
                MethodInvoker method = delegate {
                    Byte[] buffer = new Byte[4096];
                    using (Stream output = File.Create(param.FileLoaded))
                    using (Stream readStreamAsync = OpenFile(_baseAddress, param.Name)) {
                        Int32 count;
                        while ((count = readStreamAsync.Read(buffer, 0, buffer.Length)) > 0)
                            output.Write(buffer, 0, count);
                    }
                };
                // BeginInvoke runs the copy on a pool thread. EndInvoke rethrows any download
                // error, which is stored in Error and is not added to the retry list. The finally
                // block runs callback either way, so completion counting continues after a failed
                // download.
                method.BeginInvoke(delegate(IAsyncResult ar) {
                    try {
                        method.EndInvoke(ar);
                        if (successCallback != null)
                            successCallback(param);
                    }
                    catch (Exception ex) {
                        param.Error = String.Format(Properties.Resources.String3, param.Name)
                            + Environment.NewLine + Environment.NewLine + ex.GetBaseException().Message;
                    }
                    finally {
                        if (callback != null)
                            callback(param);
                    }
                }, null);
            }
            catch (Exception ex) {
                // В случае ошибки выводим сообщение.
                param.Error = ex.GetBaseException().Message;
            }
        }

        /// <exception cref="UpdaterException">Имя файла указывает за пределы папки.</exception>
        private static String CombineInside(String basePath, String name) {
            // An empty basePath means the current directory. Example: root C:\app with name
            // ..\x.dll gives C:\x.dll, which lacks the prefix C:\app\ and throws; an empty name
            // gives C:\app itself, which is also rejected.
            String root = Path.GetFullPath(String.IsNullOrEmpty(basePath) ? "." : basePath);
            String full = Path.GetFullPath(Path.Combine(root, name));
            String prefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ?
                root : root + Path.DirectorySeparatorChar;
            // The trailing separator in prefix stops a sibling folder such as C:\app2 from
            // passing; case is ignored as in Windows paths.
            if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new UpdaterException("Недопустимое имя файла: " + name);
            return full;
        }

        /// <summary>
        /// Возвращает список параметров, которые имеют флаг Flags.PostExecutable.
        /// </summary>
        /// <returns>Список параметров, которые имеют флаг Flags.PostExecutable.</returns>
        public IEnumerable<Parameter> GetExecutableParameters() {
            // The filter is lazy, so _parameters is read at enumeration time and reflects any
            // config loaded after the call.
            foreach (var item in _parameters) {
                if ((item.Flags & Flags.PostExecutable) == 0)
                    continue;
                yield return item;
            }
        }

        /// <summary>
        /// Backing delegate for AllTasksCompleted; subscription locks on _lockEvents, but raising
        /// reads it without the lock.
        /// </summary>
        private event EventHandler<ListEventArgs<Parameter>> allTasksCompleted;

        private void FireAllTasksCompleted(IList<Parameter> list) {
            // Copying the delegate first means an unsubscription between the null check and the
            // call cannot turn the call into a null invocation.
            EventHandler<ListEventArgs<Parameter>> temp = allTasksCompleted;
            if (temp != null)
                temp(this, new ListEventArgs<Parameter>(list));
        }

        #endregion
    }
}
