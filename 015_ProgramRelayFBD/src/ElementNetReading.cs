/*
 * Implements a diagram block that reads a network variable, used both in the scheme editor and
 * when compiling and simulating. The nested PropertyElementNet stores only the variable's Guid and
 * looks up the variable descriptor in the owning DrawingDocument on every access. Changing that
 * Guid runs a veto step first and then a linking step; both go through the load or store service
 * and record undo history. For compilation, GetLinkedElementsForAnalise must be enumerated before
 * BuildToProgram, because it sets the GetRealVariable delegate that BuildToProgram calls through
 * GetVariable. During simulation, the value on top of the program stack is posted to the block's
 * first output shape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Attributes;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using MVP;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using Simulator;

namespace ProgramRelayFBD
{
	/// <summary>
	/// The block keeps its settings in a PropertyElementNet held in the inherited property field.
	/// Several members branch on ElementNetWriting, so the same code also serves the writing block.
	/// </summary>
	[Serializable]
	public class ElementNetReading : Element, ISimulationIO, IExclusiveElement, IVariableDescriptorContainer, IVariableStorage
	{
		/// <summary>
		/// Holds only the variable's Guid, not the descriptor itself. Any value that depends on the
		/// variable is computed from VariableDescriptor each time it is read.
		/// </summary>
		[Serializable]
		internal class PropertyElementNet : PropertyElement, IElementVariableProperty, IDisposable
		{
			/// <summary>
			/// Name under which the block is registered as a reading element in
			/// LinkToVariableDescriptor. It must match the VariableDescriptor property name.
			/// </summary>
			internal const string VariableDescriptorPropertyName = "VariableDescriptor";

			[Obsolete("Устаревшее!")]
			private AddressOutside dataForAccess;

			private ValuePropertyEx defaultValue;

			[NonSerialized]
			private bool _disposed;

			/// <summary>
			/// This Guid is the block's only link to its variable. It becomes Guid.Empty when
			/// insertion into a document is refused (see OnVariableInsertedToDocument).
			/// </summary>
			private Guid _variableId;

			/// <summary>
			/// OptionalField lets streams that lack this field still deserialize; OnDeserialized
			/// then fills in a missing tolerance.
			/// </summary>
			[OptionalField]
			private StoreMode _storeMode;

			[OptionalField]
			private ValuePropertyEx _tolerance;

			[Obsolete("Устаревшее. Не удалено для поддержки старых проектов.")]
			private event EventHandler<EventArgs> AddressFromOutsideChanged;

			[MyCategory("String55")]
			[MyDisplayName("String538")]
#pragma warning disable 0618
			[Editor(typeof(NetworkVariableEditor), typeof(UITypeEditor))]
			[NoMacro]
			public BaseVariableInfo VariableDescriptor
			{
				get
				{
					// An element that is not in a DrawingDocument cannot resolve its Guid, so it
					// reports the shared empty instance.
					if (!(element.Drawing is DrawingDocument drawingDocument))
						return EmptyVariableInfo.Instance;
					// Callers test for EmptyVariableInfo.Instance rather than null, because this
					// getter never returns null.
					return (BaseVariableInfo)drawingDocument.GetVariableDescriptor(_variableId) ?? EmptyVariableInfo.Instance;
				}
				set
				{
					// Assigning the same id does nothing: no history entry and no relinking. The
					// veto hook runs before the id changes, so it still sees the previous variable
					// through the getter.
					if (_variableId == value.UniqueId || !OnVariableDescriptorChanging(value))
						return;
					_variableId = value.UniqueId;
					// Runs after the new id is stored, so VariableDescriptor already returns the
					// new variable here.
					OnVariableDescriptorChanged();
				}
			}

			private bool ShouldSerializeVariableDescriptor()
			{
				// The designer persists the property only while the block is linked to a real
				// variable.
				return VariableDescriptor != EmptyVariableInfo.Instance;
			}

			[Browsable(false)]
			[Obsolete("Устаревшее.")]
			public AddressOutside AddressFromOutside => dataForAccess;

			[MyCategory("String55")]
			[MyDisplayName("String260")]
			[MyDescription("String261")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[BrowsableOfRetain]
			[ExternalProperty("Value")]
			public ValuePropertyEx DefaultValue => VariableDescriptor?.DefaultValue;

			private bool ShouldSerializeDefaultValue()
			{
				return false;
			}

			[MyCategory("VariableType")]
			[MyDisplayName("VariableType")]
#pragma warning disable 0618
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			[RefreshProperties(RefreshProperties.All)]
			[DependentBrowsable(NameProperty = "VariableDescriptor.TypeVariable", Value = VariableType.Default, IsNegative = true)]
			public VariableType ValueType => VariableDescriptor.TypeVariable;

			private bool ShouldSerializeValueType()
			{
				return false;
			}

			[MyCategory("String55")]
			[MyDisplayName("String299")]
			[MyDescription("String300")]
#pragma warning disable 0618
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			[DependentBrowsable(NameProperty = "ValueType", Value = VariableType.Float)]
			public EnumOrderFloat OrderRegister
			{
				get
				{
					BaseVariableInfo variableInfo = VariableDescriptor;
					// Finds the RS-485 device whose variable list contains this variable's model.
					// With no such device the order is Default; otherwise IsElderRegForward
					// selects Reverse.
					if (Program.MainForm.Presenter.GetDeviceOptions<IRs485DeviceInfo>()
							.FirstOrDefault(item => item.GetDeviceVariables().ToList().IndexOf(((INetworkVariableInfo)variableInfo).VariableModel) >= 0) is not IRs485DeviceInfo rs485DeviceInfo)
						return EnumOrderFloat.Default;
					if (!rs485DeviceInfo.IsElderRegForward)
						return EnumOrderFloat.Default;
					return EnumOrderFloat.Reverse;
				}
			}

			private bool ShouldSerializeOrderRegister()
			{
				return false;
			}

			[MyCategory("String55")]
			[MyDisplayName("String301")]
			[MyDescription("String302")]
#pragma warning disable 0618
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			[DependentBrowsable(NameProperty = "ValueType", Value = VariableType.Float)]
			public EnumOrderFloat OrderByte
			{
				get
				{
					BaseVariableInfo variableInfo = VariableDescriptor;
					// Same lookup as OrderRegister, but it reads the device's IsElderByteForward
					// flag instead.
					if (Program.MainForm.Presenter.GetDeviceOptions<IRs485DeviceInfo>()
							.FirstOrDefault(item => item.GetDeviceVariables().ToList().IndexOf(((INetworkVariableInfo)variableInfo).VariableModel) >= 0) is not IRs485DeviceInfo rs485DeviceInfo)
						return EnumOrderFloat.Default;
					if (!rs485DeviceInfo.IsElderByteForward)
						return EnumOrderFloat.Default;
					return EnumOrderFloat.Reverse;
				}
			}

			private bool ShouldSerializeOrderByte()
			{
				return false;
			}

			[MyCategory("AdvancedSettings")]
			[MyDisplayName("String661")]
			[MyDescription("String660")]
#pragma warning disable 0618
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			[Browsable(false)]
			public StoreMode StoreMode => StoreMode.AfterLoading;

			private bool ShouldSerializeStoreMode()
			{
				return false;
			}

			[MyCategory("AdvancedSettings")]
			[MyDisplayName("Tolerance")]
#pragma warning disable 0618
			[TypeConverter(typeof(ValueTypeConverter))]
			[DependentBrowsable(NameProperty = "ParentElement.TypeFB", Value = FB.AverageWriteRead)]
			[DependentBrowsable(NameProperty = "VariableDescriptor.TypeVariable", Value = VariableType.Float)]
			[DependentBrowsable(NameProperty = "VariableDescriptor.WritingElement", IsNegative = true)]
			[Jalmenex.ProgrammableRelay.Attributes.DeviceBrowsable(ContainersVersion = 2)]
			public ValuePropertyEx Tolerance
			{
				// The value comes from construction: 0.00001 by default, or the tolerance stored
				// in a writing snapshot. The setter stores nothing.
				get => _tolerance;
				set { }
			}

			[Browsable(false)]
			public Guid VariableUniqueId => _variableId;


			private bool ShouldSerializeTolerance()
			{
				return false;
			}

			/// <summary>
			/// Compares the exact type, so any derived element, including the writing block, gives
			/// false.
			/// </summary>
			internal bool IsElementForReading => typeof(ElementNetReading) == element.GetType();

#pragma warning restore 0618

			public PropertyElementNet()
			{
			}

			internal PropertyElementNet(Element element)
				: base(element)
			{
				// Same starting default value as in FromWritingElement and OnDeserialized.
				defaultValue = new ValuePropertyEx(0L, 0L, 65535L);
				_tolerance = CreateToleranceProperty();
			}

			private PropertyElementNet(Element element, ElementSnapshot elementSnapshot)
				: base(element, elementSnapshot)
			{
			}

			/// <summary>
			/// Restores the default value and variable id from a reading snapshot. Tolerance gets
			/// the fresh default because this snapshot carries none.
			/// </summary>
			internal static PropertyElementNet FromReadingElement(Element element, ElementNetReadingSnapshot elementSnapshot)
			{
				return new PropertyElementNet(element, elementSnapshot.ElementSnapshot)
				{
					defaultValue = new ValuePropertyEx(elementSnapshot.DefaultValue, 0L, 65535L),
					_variableId = elementSnapshot.VariableInfoUId,
					_tolerance = CreateToleranceProperty()
				};
			}

			/// <summary>
			/// A writing snapshot supplies the store mode and tolerance, but not a default value,
			/// so the default starts from the fixed initial value.
			/// </summary>
			internal static PropertyElementNet FromWritingElement(Element element, ElementNetWritingSnapshot elementSnapshot)
			{
				return new PropertyElementNet(element, elementSnapshot.ElementSnapshot)
				{
					defaultValue = new ValuePropertyEx(0L, 0L, 65535L),
					_variableId = elementSnapshot.VariableInfoUId,
					_storeMode = elementSnapshot.StoreMode,
					_tolerance = CreateToleranceProperty(elementSnapshot.Tolerance)
				};
			}

			/// <summary>
			/// Default tolerance is 0.00001 when no value is passed.
			/// </summary>
			private static ValuePropertyEx CreateToleranceProperty(float value = 0.00001f)
			{
				return new ValuePropertyEx(value);
			}

			public sealed override void AttachToEvents()
			{
				// Base handlers are attached first, then the comment handler. DetachFromEvents
				// reverses this order.
				base.AttachToEvents();
				comment.Event.ValueChanged += Comment_ValueChanged;
			}

			[Obsolete("Устаревшее. Не удалено для поддержки старых проектов.")]
			private void PropertyElementNet_AddressFromOutsideChanged(object sender, EventArgs e)
			{
			}

			[Obsolete("Устаревшее. Не удалено для поддержки старых проектов.")]
			private void Name_ValueChanged(object source, EventArgs args)
			{
			}

			public sealed override void DetachFromEvents()
			{
				comment.Event.ValueChanged -= Comment_ValueChanged;
				base.DetachFromEvents();
			}



			private void Comment_ValueChanged(object source, EventArgs args)
			{
				// Copies the block's comment text onto the linked variable. When the block is
				// unlinked it does nothing, so the shared empty instance is never modified.
				BaseVariableInfo variableInfo = VariableDescriptor;
				if (variableInfo != EmptyVariableInfo.Instance)
					variableInfo.Comment = comment.Value.ToString();
			}

			/// <summary>
			/// Returns false to veto the change. For the writing block the store service
			/// can refuse. For the reading block the load service's answer is ignored, but an exception
			/// from it still stops the change. The element is unlinked from the previous variable
			/// before the new id is stored.
			/// </summary>
			bool OnVariableDescriptorChanging(BaseVariableInfo newVariable)
			{
				// Captured before the id changes so it can be unlinked and stored for undo.
				BaseVariableInfo prevVariable = VariableDescriptor;
				if (element is ElementNetWriting)
				{
					ElementStoreService behaviors = ElementStoreService.Instance;
					// The writing block can be refused here, and in that case nothing is unlinked.
					if (!behaviors.CanChangeVariableDescriptor(element, newVariable))
						return false;
					behaviors.RemoveElementFromVariableDescriptor(element, prevVariable);
				}
				else
				{
					ElementLoadService behaviors = ElementLoadService.Instance;
					// The result is not used. An exception thrown by the service still propagates
					// and stops the change before anything is unlinked.
					behaviors.CanChangeVariableDescriptor(element, newVariable);
					behaviors.RemoveElementFromVariableDescriptor(element, prevVariable);
				}
				NDrawingDocument document = element.Drawing;
				HistoryManager history = document?.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
				// Outside a document, or without a HistoryManager, the change goes ahead without
				// an undo record.
				if (history is null) return true;
				if (!history.StartedGroup)
					history.StartTransaction(() => new GroupAction("VariableDescriptor Changed", document));
				// Records the previous variable under the property name, so undo can restore it
				// through the setter.
				history.Record(() => new PropertyChangedAction(this, new StateProperty(BaseViewModel.GetPropertyName<BaseVariableInfo>(() => VariableDescriptor), prevVariable), document, true));
				return true;
			}

			void OnVariableDescriptorChanged()
			{
				BaseVariableInfo variableInfo = VariableDescriptor;

				string descriptorName = BaseViewModel.GetPropertyName<BaseVariableInfo>(() => VariableDescriptor);

				PortDataType portDataType;
				if (element is ElementNetWriting)
				{
					// For the writing block, the store service returns the port type. The block is
					// then linked to every reader of the variable, and each newly linked reader is
					// selected.
					portDataType = ElementStoreService.Instance.LinkVariableDescriptorWithElement(variableInfo, element, descriptorName);
					foreach (var readingElements in variableInfo.GetReadVariables())
						if (element.LinkWithElement(readingElements))
							readingElements.Select(true);
				}
				else
				{
					// For the reading block, the load service's result is wrapped as a primitive
					// port type. The block is then linked to the variable's single writer, which
					// is selected if the link is new.
					portDataType = new PrimitivePortDataType(ElementLoadService.Instance.LinkVariableDescriptorWithElement(variableInfo, element, descriptorName));
					Element writingElement = variableInfo.WritingElement;
					if (element.LinkWithElement(writingElement))
						writingElement.Select(true);
				}
				// установка места занятого линией связи
				foreach (PortConnection port in element.Ports ?? new NPortCollection())
					port.TypeLine = portDataType;

				//изменение типа данных на подвязываемый (занесенный в таблицу)
				if (portDataType.DataType != VariableType.Default)
					defaultValue.ConvertToNewType(portDataType.DataType);

				//комментарий
				string comment = variableInfo.Comment;
				// An empty variable comment keeps the block's own comment. Setting a non-empty one
				// raises Comment_ValueChanged, which writes the same text back to the variable.
				if (!string.IsNullOrEmpty(comment))
					this.comment.Value = comment;

				// Notifies the enclosing form view, if there is one, so that property displays
				// refresh.
				IFormView formView = element.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
				if (formView != null)
					OnPropertyChanged(formView);
			}

			internal void SetVariableId(Guid variableId)
			{
				// Bypasses the veto and linking hooks: no history entry and no relinking.
				_variableId = variableId;
			}

			[Obsolete]
			protected override void OnDeserialized(StreamingContext sc)
			{
				// Fills in fields that are absent from older streams before the base class
				// finishes deserialization.
				if (defaultValue == null)
					defaultValue = new ValuePropertyEx(0L, 0L, 65535L);
				if (_tolerance == null)
					_tolerance = CreateToleranceProperty();
				base.OnDeserialized(sc);
			}

			/// <summary>
			/// Creates a new object that is a copy of the current instance.
			/// </summary>
			/// <returns>
			/// A new object that is a copy of this instance.
			/// </returns>
			public override object Clone()
			{
				PropertyElementNet clone = (PropertyElementNet)base.Clone();
				// Deep-copies both value objects so the clone does not share mutable state with
				// the original. The clone keeps the same variable id.
				clone.defaultValue = (ValuePropertyEx)defaultValue.Clone();
				clone._tolerance = (ValuePropertyEx)_tolerance.Clone();
				clone._variableId = _variableId;
				return clone;
			}

			void Dispose(bool disposing)
			{
				// Guards against a second call. _disposed is NonSerialized, so a deserialized
				// instance starts as not disposed.
				if (_disposed) return;

				if (disposing)
				{
					DetachFromEvents();
				}

				_disposed = true;
			}

			public void Dispose()
			{
				Dispose(true);
				// GC.SuppressFinalize is called although the class declares no finalizer.
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Ширина элемента по умолчанию
		/// </summary>
		internal const float DefaultElementWidth = 10;
		/// <summary>
		/// Set by both factory methods and used in OnTitleChanged, which checks it for null.
		/// </summary>
		protected TextPrimitiveAutoSizeBehavior _textAutoSizeBehavior;
		[NonSerialized]
		private Func<ProgramCode, IRealVariable> GetRealVariable;
		[NonSerialized]
		private BaseDisconnectBehavior _disconnectBehavior;

		#region Construct/deconstruct

		[OptionalField]
		uint _version = 2;

		public ElementNetReading()
		{

		}

		protected ElementNetReading(string title, ElementBaseDirector buildDirector)
			: base(title, buildDirector, new NPointF(), false)
		{
			// Default size is 10 by 5; the width also seeds the text auto-size behaviour.
			sizeElement = new NSizeF(DefaultElementWidth, 5);
		}

		protected ElementNetReading(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
			: base(snapshot, buildDirector)
		{
			sizeElement = new NSizeF(DefaultElementWidth, 5);
		}

		internal static ElementNetReading CreateNetReading(string title, ElementBaseDirector buildDirector)
		{
			// The property is created after the element because PropertyElementNet keeps a
			// reference back to it.
			var element = new ElementNetReading(title, buildDirector);
			element._textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(new NSizeF(DefaultElementWidth, element.sizeElement.Height), System.Windows.Forms.HorizontalAlignment.Right);
			element.property = new PropertyElementNet(element);
			element.descriptor = Resources.String227;
			element.TypeFB = FB.NetworkRead;
			return element;
		}

		internal static ElementNetReading FromSnapshot(ElementNetReadingSnapshot snapshot)
		{
			// Built through NetVariableLoadDirector, then initialized from the base snapshot, and
			// only after that given its property from the reading snapshot.
			var element = new ElementNetReading(snapshot: snapshot.ElementSnapshot, buildDirector: new NetVariableLoadDirector(ElementBuilder.Instance));

			element.InitializeBySnapshot(snapshot: snapshot.ElementSnapshot);

			element._textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(new NSizeF(DefaultElementWidth, element.sizeElement.Height), System.Windows.Forms.HorizontalAlignment.Right);
			element.property = PropertyElementNet.FromReadingElement(element, elementSnapshot: snapshot);

			return element;
		}

		/// <summary>
		/// Captures the variable id, the UniqueIds of all linked elements, and the default value
		/// taken from the linked variable.
		/// </summary>
		public ElementNetReadingSnapshot CreateSnapshot()
		{
			PropertyElementNet propertyElementNet = (PropertyElementNet)property;
			return new ElementNetReadingSnapshot(
				elementSnapshot: CreateElementSnapshot(),
				variableInfoUId: propertyElementNet.VariableUniqueId,
				connectedElements: this.GetLinkedElements().Select(item => item.UniqueId),
				defaultValue: propertyElementNet.DefaultValue.Value);
		}

		#endregion

		#region Override
		internal override string GetStyleName()
		{
			return "WHITE";
		}

		/// <summary>
		/// Обработка клонирования элемента с сохранением ссылки на переменную нетируемую
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// A clone starts with an empty title and refreshes its text primitive. Through the
			// property clone it stays bound to the same variable.
			ElementNetReading element = (ElementNetReading)base.Clone();
			element.title = string.Empty;
			element.OnTitleChanged();
			return element;
		}

		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			// Uses the delegate set during analysis. If no variable is found, compilation fails
			// with an error that points at this block.
			IRealVariable variable = GetVariable(program);
			if (variable is null)
				throw new CompilerException(Resources.VariableNotFound, new INNode[] { this }, ClassError.Error);

			// Emits a constant that carries the variable id and then invokes the block method
			// registered for TypeFB with the variable. This order is what the block method
			// receives.
			Jalmenex.Compiling.Export.ConstantElement<int>.Create(TypeFB, variable.Id).Build(program, compiler, context);
			Methods.Blocks[TypeFB].Invoke(program, new object[] { variable });
		}


		/// <summary>
		/// Действия, выполняемые при вставке элемента в рисунок
		/// </summary>
		public async override Task OnInsertedElement(IInitializeElementService initializeElementService)
		{
			// The stroke style is cleared before base insertion runs.
			if (Style != null && Style.StrokeStyle != null)
				Style.StrokeStyle = null;

			// The variable is linked only after base insertion has completed.
			await TaskExtensions.WithAggregatedExceptions(base.OnInsertedElement(initializeElementService));
			OnVariableInsertedToDocument();
		}

		/// <summary>
		/// If the load service refuses the variable by throwing InvalidOperationException, the id
		/// is cleared and no link is made; otherwise the block is registered with the variable.
		/// </summary>
		protected virtual void OnVariableInsertedToDocument()
		{
			PropertyElementNet property = (PropertyElementNet)this.property;
			BaseVariableInfo variableDescriptor = property.VariableDescriptor;
			if (variableDescriptor == null)
				return;
			ElementLoadService behaviors = ElementLoadService.Instance;
			try
			{
				behaviors.CanChangeVariableDescriptor(this, variableDescriptor);
			}
			catch (InvalidOperationException)
			{
				property.SetVariableId(Guid.Empty);
				return;
			}

			behaviors.LinkVariableDescriptorWithElement(variableDescriptor, this, BaseViewModel.GetPropertyName<BaseVariableInfo>(() => property.VariableDescriptor));
		}

		internal override void OnPastedToDocument()
		{
			OnVariablePastedToDocument();
		}

		protected virtual void OnVariablePastedToDocument()
		{
			// Links copied along with the pasted block are discarded. The block is then relinked
			// to the writer of its variable in the destination.
			BaseVariableInfo variableDescriptor = ((PropertyElementNet)Property).VariableDescriptor;
			if (variableDescriptor == null)
				return;
			// удаляем линки с подвязанными переменными
			UnlinkFromAllElements();
			// добавляем новые линки
			LinkWithElement(variableDescriptor.WritingElement);
		}

		protected virtual void LinkToVariableDescriptor(BaseVariableInfo variableDescriptor)
		{
			// Registers this block as a reader under the fixed property name.
			variableDescriptor.AddReadingElement(this, PropertyElementNet.VariableDescriptorPropertyName);
		}

		/// <summary>
		/// Removing the element detaches it from its variable in the role it holds: writer for
		/// the writing block, reader otherwise.
		/// </summary>
		internal override void OnRemovingElement()
		{
			// Detaches the block from its variable in the role it holds: writer for the writing
			// block, reader otherwise.
			BaseVariableInfo descriptor = ((PropertyElementNet)Property).VariableDescriptor;
			if (this is ElementNetWriting)
				descriptor.RemoveWritingVariable(this);
			else
				descriptor.RemoveReadingElement(this);
		}

		public override void OnFontChanged()
		{
			OnTitleChanged();
		}

		protected override void OnTitleChanged()
		{
			// Single() throws unless there is exactly one text primitive, so the element's build
			// must create exactly one.
			NTextPrimitive textPrimitive = Primitives.Nodes.OfType<NTextPrimitive>().Single();
			textPrimitive.Text = title;
			_textAutoSizeBehavior?.RefreshTextPrimitive(textPrimitive);
		}

		protected override void OnAfterDeserialized()
		{
			base.OnAfterDeserialized();
			// A version of 0 marks a block loaded from a stream without _version, and a domain
			// event is raised for it.
			if (_version == 0)
				DomainEvents.Raise(new OldElementNetReadingDiscoveredEvent(0, this));
			RestoreVariableReference();
		}

		protected internal virtual void RestoreVariableReference()
		{
			// Registers as a reader only if the variable has no reference to this block yet, so
			// repeated restores do not add duplicates.
			PropertyElementNet property = (PropertyElementNet)this.property;
			BaseVariableInfo variableInfo = property.VariableDescriptor;
			if (variableInfo.FindReferenceByTarget(this) != null)
				return;
			variableInfo.AddReadingElement(this, BaseViewModel.GetPropertyName<BaseVariableInfo>(() => property.VariableDescriptor));
		}

		#endregion

		#region Methods
		protected virtual int GetStartingRegister()
		{
			// Parses the first modbus address register of the Network storage. Find returns null
			// without such a storage, and Int32.Parse throws on text that is not numeric.
			return Int32.Parse(((DrawingDocument)Drawing).DeviceDescription.Architecture.StorageDescriptions
				.Find(item => item.StorageType == StorageType.Network).modbusValues[0].AddressRegister);
		}
		#endregion

		#region Simulation

		/// <summary>
		/// Переопределенная функция симуляции
		/// </summary>
		/// <param name="program">Псевдопрограмма компилируемого проекта</param>
		/// <param name="compiler">Компилятор проекта</param>
		public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			// Only the first output shape is updated; a block without shapes is skipped.
			if (OutputValueShapes.Count <= 0)
				return;

			ShapeValue valueShape = OutputValueShapes[0];
			// Peek leaves the stack unchanged. The value is captured before Post, so the UI shows
			// the value as it was at this step.
			StackCell stackCell = program.Stack.Peek();
			var value = stackCell.Value;
			context.Post(() =>
			{
				valueShape.SetNewValue(value);
				valueShape.Visible = true;
			});
		}

		#endregion

		#region BuildInMenu
		public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
		{
			// Просмотр\редактирование
			NCommand command = new NCommand(new NCommandProperties() { Text = Resources.String641, BeginGroup = true });
			// First item: opens view or edit, the same as a double click.
			command.Click += (sender, args) => MouseActionService.HandleDoubleClick(this, view);
			yield return command;
			// GetVariableDescriptors yields exactly one descriptor, so Single() succeeds. It may
			// be the empty instance.
			IVariableDescriptor variableDescriptor = GetVariableDescriptors().Single();
			// The find-in-panel item is visible only while the variables view is visible.
			command = new NCommand(new NCommandProperties() { Text = Resources.ElementVariable_FindInPanel, Visible = Program.MainForm.Presenter.VariablesPanelPresenter.View.VariablesView.Visible });
			command.Click += (sender, args) => Program.MainForm.Presenter.VariablesPanelPresenter.SelectVariableNode(variableDescriptor);
			yield return command;
			//Перейти к переменной
			if (CreateScrollToElementCommands(variableDescriptor.GetReferences(), view).ToArray() is NCommand[] commands and { Length: > 0 })
			{
				command = new NCommand(new NCommandProperties() { BeginGroup = true, Text = Resources.ShowReferences });
				command.Commands.AddRange(commands);
				yield return command;
			}
			// Base commands follow the block-specific ones.
			foreach (var standrartCommand in base.GetContextMenuCommands(view, contextMenuCommandFactory))
				yield return standrartCommand;
		}


		private IEnumerable<NCommand> CreateScrollToElementCommands(IEnumerable<BaseReferenceToVariableDescriptor> references, NDrawingView drawingView)
		{
			// Only references from documents are kept, excluding this block. Each command scrolls
			// to and selects the referring element by its UniqueId.
			return references.OfType<VariableReferenceFromDocument>()
				.Where(r => r.Element != this)
				.Select(r =>
				{
					NCommand command = new NCommand(new NCommandProperties() { Text = r.GetPath() });
					command.Click += (s, a) => drawingView.ScrollClientAndSelectNode(r.Element.UniqueId);
					return command;
				});
		}
		#endregion

		#region ISimulationIO Interface

		/// <summary>
		/// Начальное заполнение данных
		/// </summary>
		/// <param name="compiler">Компилятор</param>
		public void InitializeIO(BaseCompiler compiler)
		{

		}

		/// <summary>
		/// Очищение данных
		/// </summary>
		public void DeinitializeIO()
		{
			// Returns the block to its default state when simulation ends.
			SetDefaultState();
		}

		/// <summary>
		/// Выполнение необходимых действий с входными данными перед новым циклом симуляции
		/// </summary>
		/// <param name="compiler">Компилятор</param>		
		public void ResetIO(BaseCompiler compiler)
		{

		}

		#endregion Simulation

		#region Helpers

		public override bool CanPasteToDocument(DrawingDocument destination)
		{
			// Pasting is allowed into any document; compatibility is checked separately in
			// CheckCompatibility.
			return true;

		}
		internal override bool CanEditElementProperty()
		{
			// Properties cannot be edited while the block is inside a Macro.
			return !(Drawing is Macro);
		}

		internal override BaseDisconnectBehavior GetDisconnectBehavior()
		{
			if(_disconnectBehavior != null)
            {
				return _disconnectBehavior;
            }
			var property = (PropertyElementNet)this.property;
			// Built once on first use and bound to the VariableDescriptor property name.
			return _disconnectBehavior = new VariableDisconnectBehavior(this, BaseViewModel.GetPropertyName<BaseVariableInfo>(() =>
				property.VariableDescriptor));
		}

		protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data, PortConnection port)
		{
			// This is an iterator, so none of its body, including the GetRealVariable assignment,
			// runs until the caller enumerates it.
			PropertyElementNet property = GetProperty<PropertyElementNet>(this);
			BaseVariableInfo variableInfo = property.VariableDescriptor;
			Element writingElement = property.VariableDescriptor.WritingElement;
			// Variables that satisfy the slave-device uint16 specification are read through an
			// intermediate memory variable.
			if (ShouldUseIntermediateVariable(variableInfo))
			{
				// Reuses an intermediate variable already created for the same variable by another
				// reader, so each original variable gets exactly one.
				if (!data.TryGetIntermediateVariableIndexByOriginalVariableUId(variableInfo.UniqueId, out int tempVariableIndex))
					tempVariableIndex = CreateLinkWithTemporaryVariable(variableInfo, data);
				GetRealVariable = (program) =>
				{
					// Returns the existing program variable at that index, or creates a memory
					// variable of the descriptor's type.
					return program.GetVariable(tempVariableIndex) ??
						program.CreateVariable(tempVariableIndex, variableInfo.TypeVariable, StorageType.Memory);
				};
			}
			else
			{
				// Otherwise the variable comes from the descriptor's own storage.
				GetRealVariable = program => ((IVariableStorage)GetVariableDescriptors().Single()).GetVariable(program);
			}

			// Nothing is returned unless the writer exists, is still in the end-of-cycle list, the
			// variable is not retained, and the writer's store mode is not AfterLoading.
			if (writingElement is null || data.GetElementsFromEndOfCycle().ToList().IndexOf(writingElement) < 0
				|| variableInfo.IsRetain || ((PropertyElementNet)writingElement.Property).StoreMode == StoreMode.AfterLoading)
				yield break;

			// Moves the writer out of the end-of-cycle list and returns it as a linked element, so
			// it is analysed as part of this block's dependencies.
			data.RemoveFromEndOfCycle(writingElement);
			// записали переменную в другой цикл
			yield return writingElement;

		}

		protected override string GetToolTipContent()
		{
			// Starts with the comment as HTML. During active simulation an italic blue note is
			// appended, separated by two line breaks only when a comment is present.
			StringBuilder toolTipBuilder = new StringBuilder((((PropertyElement)GetProperties()).Comment?.ToString()).ToHtml());
			ApplicationLayer.SchemeEditor.DrawingSimulationService simulationService =
				(Drawing?.GetMainView()?.GetServiceOfType(typeof(ApplicationLayer.SchemeEditor.DrawingSimulationService))) as ApplicationLayer.SchemeEditor.DrawingSimulationService;
			if (simulationService != null && simulationService.Enabled)
			{
				if (toolTipBuilder.Length > 0)
					toolTipBuilder.Append("<br/><br/>");
				toolTipBuilder.Append("<font color='MediumBlue'><i>" + Resources.String644 + "</i></font>");
			}
			return toolTipBuilder.ToString();
		}

		public virtual bool CheckCompatibility(DeviceDescription description, out string error)
		{
			error = null;

			// Without a device description the block is considered compatible.
			if (description == null)
				return true;

			if (Drawing is Macro)
			{
				// Network blocks are always rejected inside a Macro. The message names the
				// descriptor when the block has a parent.
				error = Parent != null ? string.Format(Resources.String324, Descriptor) : Resources.NetworkElementNotSupportedInMacro;
				return false;
			}
			else if (DeviceDescription.ExistTypeStorage(description, StorageType.Network))
				return true;

			error = Parent != null ? string.Format(Resources.String324, Descriptor) : string.Format(Resources.String430, this);
			return false;
		}

		protected bool ShouldUseIntermediateVariable(BaseVariableInfo variableDescriptor)
		{
			// Decides whether this variable is read through an intermediate memory variable.
			return SlaveDeviceUint16NetworkVariableSpecification.Instance.IsSatisfied(variableDescriptor);
		}

		protected int CreateLinkWithTemporaryVariable(BaseVariableInfo variableDescriptor, DataCompiler data)
		{
			// Creates a temporary variable of the port type the descriptor accepts. An element
			// placed at the start of the program refreshes it from the network variable, and the
			// mapping is recorded so later readers can reuse it.
			int tempVariableIndex = data.CreateTemporaryVariableElement(variableDescriptor.AcceptablePortType).IndexVariable;
			var newElement = new ElementThatUpdateFromNetVariableValue(variableDescriptor, tempVariableIndex, variableDescriptor.TypeVariable);
			data.AddElementToProgramBegin(newElement);
			data.AddLinkBetweenOriginalAndIntermediateVariables(variableDescriptor.UniqueId, tempVariableIndex);

			return tempVariableIndex;
		}

		public override string ToString()
		{
			return Resources.InputNetworkVariable + " " + title;
		}

		#endregion

		#region IVariableStorage
		public virtual IRealVariable GetVariable(ProgramCode program)
		{
			// Valid only after GetLinkedElementsForAnalise has been enumerated; before that the
			// delegate is null.
			return GetRealVariable(program);
		}

		public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
		{
			yield return ((PropertyElementNet)property).VariableDescriptor;
		}

		/// <summary>
		/// propertyName is not used. Assignment goes through the VariableDescriptor setter, so the
		/// veto, history and linking steps all apply.
		/// </summary>
		public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
		{
			((PropertyElementNet)property).VariableDescriptor = (BaseVariableInfo)variableDescriptor;
		}
		#endregion
	}
}
