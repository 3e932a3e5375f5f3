using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Document of an FBD scheme (the project's or a macro's): its layers of elements and
	/// connectors, the device it is written for and the variables that belong to it.
	/// </summary>
	[Serializable]
	public partial class DrawingDocument : NDrawingDocument, IDocument, IUpdateUserProgramService, IDisposable
	{
		/// <summary>
		/// Size of a new page; ResizeDocument never makes the page smaller.
		/// </summary>
		private static readonly NSizeF MinimumSize = new NSizeF(800, 600);

		private static readonly NMargins ContentMargins = new NMargins(40);

		private IUpdateUserProgramService _updateProgramService;

		private int _compilingPauses;

		private bool _updateRequestedWhilePaused;

		private bool _disposed;

		public DrawingDocument()
			: this(new DeviceDescription())
		{
		}

		public DrawingDocument(DeviceDescription description)
		{
			DeviceDescription = description ?? throw new ArgumentNullException(nameof(description));
			VersionApplication = typeof(DrawingDocument).Assembly.GetName().Version.ToString();
			LastChangingApplicationVersion = VersionApplication;
			WorkRectangle = NRectangleF.Empty;
			IsNewDocument = true;
			ServiceManager.AddService(new HistoryManager(this));
			ServiceManager.AddService(new WarningElementService(this));
		}

		protected DrawingDocument(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			DeviceDescription = new DeviceDescription();
			ServiceManager.AddService(new HistoryManager(this));
			ServiceManager.AddService(new WarningElementService(this));
		}

		/// <summary>
		/// Description of the device that the scheme is written for.
		/// </summary>
		public DeviceDescription DeviceDescription { get; set; }

		/// <summary>
		/// Version of the program in which the document was created.
		/// </summary>
		public string VersionApplication { get; private set; }

		/// <summary>
		/// Highest version of the program in which the document was saved.
		/// </summary>
		public string LastChangingApplicationVersion { get; private set; }

		/// <summary>
		/// Rectangle within which the shapes may be moved; empty while it is not set.
		/// </summary>
		public NRectangleF WorkRectangle { get; private set; }

		/// <summary>
		/// File of the access key that protects the project; null while it has none.
		/// </summary>
		public string ProtectKeyFileName { get; private set; }

		/// <summary>
		/// Caption of the document's tab.
		/// </summary>
		public string Title
		{
			get => Info.Title;
			set => Info.Title = value;
		}

		/// <summary>
		/// True until the document has been saved once.
		/// </summary>
		public bool IsNewDocument { get; protected set; }

		public void MarkAsSaved()
		{
			IsNewDocument = false;
			IsModified = false;
		}

		public void SetUpdateProgramService(IUpdateUserProgramService updateProgramService)
		{
			_updateProgramService = updateProgramService;
		}

		/// <summary>
		/// Marks the user program as out of date: the document is modified and the program is
		/// compiled again.
		/// </summary>
		public void SetNeedUpdateProgram()
		{
			IsModified = true;
			if (_compilingPauses > 0)
			{
				_updateRequestedWhilePaused = true;
				return;
			}

			_updateProgramService?.SetNeedUpdateProgram();
		}

		/// <summary>
		/// Runs the action with the compiling stopped: a build under way is cancelled, and the
		/// rebuilds asked for meanwhile become one, when the action ends.
		/// </summary>
		public async Task PauseCompilingServiceAsync(Func<Task> action)
		{
			await CancelUpdateProgram();
			_compilingPauses++;
			try
			{
				await action();
			}
			finally
			{
				if (--_compilingPauses == 0 && _updateRequestedWhilePaused)
				{
					_updateRequestedWhilePaused = false;
					_updateProgramService?.SetNeedUpdateProgram();
				}
			}
		}

		public Task CancelUpdateProgram()
		{
			return _updateProgramService?.CancelUpdateProgram() ?? Task.FromResult(true);
		}

		/// <summary>
		/// Nodes of the active layer of the given kind.
		/// </summary>
		public IEnumerable<T> GetNodes<T>()
		{
			return ActiveLayer.Nodes.OfType<T>();
		}

		public IHistoryService GetHistoryService()
		{
			return (IHistoryService)GetServiceOfType(typeof(HistoryManager));
		}

		/// <summary>
		/// Tip of the document's tab.
		/// </summary>
		public virtual string GetTooltipDocument()
		{
			return Title;
		}

		/// <summary>
		/// Runs the action with the history paused, so what it changes cannot be undone step by
		/// step.
		/// </summary>
		public void RunUnrecordedAction(Action action)
		{
			var history = GetServiceOfType(typeof(HistoryManager));
			if (history == null || history.Status != ServiceStatus.Running)
			{
				action();
				return;
			}

			history.Pause();
			try
			{
				action();
			}
			finally
			{
				history.Resume();
			}
		}

		/// <summary>
		/// Fits the page to the shapes with a margin. With shrink the page may become smaller than
		/// it is, though never smaller than a new page; without it the page only grows.
		/// </summary>
		public void ResizeDocument(bool shrink)
		{
			SizeToContent(shrink ? MinimumSize : new NSizeF(Math.Max(Width, MinimumSize.Width), Math.Max(Height, MinimumSize.Height)),
				ContentMargins);
		}

		public void SetBackgroundColor(Color color)
		{
			foreach (var view in Views)
			{
				view.WindowBackColor = color;
				view.Refresh();
			}
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			_disposed = true;
			_updateProgramService = null;
			foreach (var service in new[] { GetServiceOfType(typeof(HistoryManager)), GetServiceOfType(typeof(ModifiedService)) })
			{
				service?.Stop();
			}
		}
	}
}
