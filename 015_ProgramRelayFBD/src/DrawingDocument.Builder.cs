using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		private InputsOutputsBaseFactory _inputsOutputsFactory;

		public void SetInputsOutputsFactory(InputsOutputsBaseFactory factory)
		{
			_inputsOutputsFactory = factory;
		}

		/// <summary>
		/// Places the input and output blocks by the document's factory; a document without one
		/// gets none.
		/// </summary>
		public void CreateInputsOutputs()
		{
			_inputsOutputsFactory?.CreateInputsOutputs(this);
		}

		/// <summary>
		/// Creates a new document of the kind T for a device: T needs a public constructor that
		/// takes the device description.
		/// </summary>
		public sealed partial class Builder<T> where T : DrawingDocument
		{
			private readonly T _document;

			public Builder(DeviceDescription description)
			{
				_document = DrawingDocumentFactory.Create<T>(description);
			}

			public Builder<T> SetInputsOutputsFactory(InputsOutputsBaseFactory factory)
			{
				_document.SetInputsOutputsFactory(factory);
				return this;
			}

			public T GetResult()
			{
				return _document;
			}
		}
	}
}
