/*
 * Writes a project's configuration to a device through an IDeviceCommunication and reports
 * progress to a programming view. Load runs a fixed sequence: it validates every parameter
 * container, writes "plc.l" as 0 and erases retain storage when the architecture has any. It then
 * optionally writes the protection key, writes every configuration parameter and finally writes
 * "plc.l" as 1. The caller's valueProgress counter advances once per container and once per
 * parameter, matching GetConfigurationParametersCount. Progress updates are posted to the
 * synchronization context captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{
	public sealed class ProjectDeviceLoader : IDeviceLoader
	{
		private readonly IProgrammingView _programmingView;
		private readonly IProjectSettingsFacade _projectSettingsFacade;
		private readonly List<IConfigurationParameters> _parameterContainers;
		/// <summary>
		/// Captured from the thread that constructs the loader, so progress updates posted from a
		/// worker thread run on that thread.
		/// </summary>
		private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

		public ProjectDeviceLoader(IProgrammingView programmingView, IEnumerable<IConfigurationParameters> parameterContainers, IProjectSettingsFacade projectSettingsFacade)
		{
			if (programmingView == null) throw new ArgumentNullException("programmingView");
			if (projectSettingsFacade == null) throw new ArgumentNullException("projectSettingsFacade");

			_programmingView = programmingView;
			_projectSettingsFacade = projectSettingsFacade;
			// The containers are copied once, so later enumerations all see the same set.
			_parameterContainers = parameterContainers.ToList();
		}

		public int GetConfigurationParametersCount()
		{
			// Each container counts its parameters plus one for its validation step; containers
			// with 3 and 5 parameters give (3+1)+(5+1) = 10 progress steps.
			return _parameterContainers.Sum(item => item.GetConfigurationParameters().Count() + 1);
		}

		public void SetProgressMaxValue(int value)
		{
			_programmingView.SetMaximumProgress(value);
		}

		internal void ValidateConfigurationParameters(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
		{
			foreach (var container in _parameterContainers)
			{
				// Cancellation is checked before each container, so a cancelled run stops between
				// validations with an OperationCanceledException.
				cancellationToken.ThrowIfCancellationRequested();

				SetProgressValue(++valueProgress, Properties.Resources.String462);

				container.ValidateParameters(deviceCommunication);
			}
		}

		private void StoreConfigurationParameters(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
		{
			// Every configuration parameter must be a Parameter for the cast to succeed;
			// parameters are written in container order, and a failed write throws with the
			// formatted message.
			foreach (var parameter in _parameterContainers.SelectMany(item => item.GetConfigurationParameters()).Cast<Parameter>())
			{
				cancellationToken.ThrowIfCancellationRequested();

				SetProgressValue(++valueProgress, Properties.Resources.String463);

				deviceCommunication.WriteParameter(parameter, string.Format
					(Properties.Resources.String258, parameter.Description, parameter.Name, parameter.Error));
			}
		}

		public void WriteConfigurationWithoutProtectionParameter(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
		{
			Load(ref valueProgress, false, deviceCommunication, cancellationToken);
		}

		private void Load(ref int valueProgress,
			bool useProtectionParameter, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
		{
			ValidateConfigurationParameters(ref valueProgress, deviceCommunication, cancellationToken);

			// The same instance is reused for the final write, so both writes target one
			// parameter, first with 0 and then with 1.
			var parameter = new Parameter("plc.l", typeof (byte)) {Value = "0"};
			
			deviceCommunication.WriteParameter(parameter, string.Format(
				Properties.Resources.String266, Properties.Resources.String316));

			EraseRetain(deviceCommunication);

			// The key is written only when the device can set one and the project names a key
			// file; a null or empty file name skips it.
			if (useProtectionParameter)
			{
				var programKeyFilename = _projectSettingsFacade.GetProgramKeyFileName();
				if (!string.IsNullOrEmpty(programKeyFilename))
					WriteProtectionParameter(_projectSettingsFacade.GetProgramKeyValueFromFile(programKeyFilename), deviceCommunication);
			}

			StoreConfigurationParameters(ref valueProgress, deviceCommunication, cancellationToken);
			
			// This step is reached only after every earlier step succeeded, because each failure
			// throws.
			parameter.Value = "1";

			deviceCommunication.WriteParameter(parameter, Properties.Resources.String267);
		}

		public void WriteConfiguration(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
		{
			// CanSetKey decides whether the protection step runs;
			// WriteConfigurationWithoutProtectionParameter always skips that step.
			Load(ref valueProgress,
				_projectSettingsFacade.GetDeviceDescription().CanSetKey, deviceCommunication, cancellationToken);
		}

		public void SetProgressValue(int value, string message = null)
		{
			// Posting is asynchronous, so the view may update after this call returns; value and
			// message are captured for each call.
			_syncContext.Post(
				delegate { _programmingView.SetProgressValue(value, message); }, null);
		}

		public void StartMarqueeProgress()
		{
			_programmingView.StartMarqueeProgress();
		}

		private void EraseRetain(IDeviceCommunication deviceCommunication)
		{
			var deviceDescription = _projectSettingsFacade.GetDeviceDescription();

			// Returns without writing when no storage description has type Retain, including when
			// the list is empty.
			if (deviceDescription.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.Retain))
				return;

			var parameter = new Parameter("ret.e", typeof (void), Properties.Resources.String287);

			deviceCommunication.WriteParameter(parameter, string.Format(
				Properties.Resources.String258, parameter.Description, parameter.Name, parameter.Error));
		}

		internal void WriteProtectionParameter(uint keyValue, IDeviceCommunication deviceCommunication)
		{
			// The key is written in invariant-culture decimal form, so 1234 becomes "1234" with no
			// group separators.
			var parameter = new Parameter("EdS", typeof(uint),
				Properties.Resources.KeyParameterDescription)
			{
				Value = keyValue.ToString(CultureInfo.InvariantCulture)
			};

			deviceCommunication.WriteParameter(parameter, string.Format(
				Properties.Resources.String258, parameter.Description, parameter.Name, parameter.Error));

		}

		public void WriteStreamToDevice(System.IO.Stream framesStream, IDeviceCommunication deviceCommunication)
		{
			// The presenter receives this loader, the device link and the frames stream, and
			// storing the data is left to the settings facade.
			_projectSettingsFacade.StoreToDevice(new ProgrammingPresenter(_programmingView, this, 
				deviceCommunication, framesStream));
		}
	}
}
