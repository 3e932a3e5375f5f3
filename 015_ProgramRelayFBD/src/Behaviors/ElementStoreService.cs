/*
 * Keeps track of which diagram element writes each variable descriptor, as a single shared
 * instance. CanChangeVariableDescriptor checks that the element's ports match the variable, then
 * decides whether another element already writes it. If one does, it asks the user whether to
 * replace that writer. LinkVariableDescriptorWithElement and RebindVariableDescriptorWithElement
 * both go through ApplyVariableDescriptorLink. That method detaches the earlier writers from the
 * variable's readers, clears or resets those writers, makes the given element the writer and sets
 * its ports floating or fixed.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ProgramRelayFBD.Behaviors
{
	internal sealed class ElementStoreService
	{
		public static ElementStoreService Instance
		{
			get { return _instance; }
		}

		#region Fields

		/// <summary>
		/// Created by the static initializer; the private constructor below keeps this the only
		/// instance.
		/// </summary>
		static readonly ElementStoreService _instance = new ElementStoreService();

		#endregion

		#region Constructors

		ElementStoreService()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Argument and port checks throw before any dialog appears. The result is true with no
		/// prompt when nothing conflicts; otherwise it is the user's Yes/No answer.
		/// </summary>
		internal bool CanChangeVariableDescriptor(Element element, BaseVariableInfo newVariable)
		{
			if (newVariable == null)
			{
				throw new ArgumentNullException(nameof(newVariable));
			}

			if (element == null)
			{
				throw new ArgumentNullException(nameof(element));
			}

			if (!element.ArePortsCompatible(newVariable.AcceptablePortType))
			{
				throw new InvalidOperationException(Resources.String198);
			}

			// Short-circuit: the confirmation dialog is shown only when the check returns false.
			return CheckWritingVariableDescriptor() || ConfirmReplaceWritingVariable();
			#region Local functions

			// For an array element, true when one of the parent's document references is this
			// element. For an array, true only when exactly one ElementVarSTORE references its
			// elements and it is this element. For example, two store elements give a count of 2,
			// so false. Any other variable that already has a writer gives false.
			bool CheckWritingVariableDescriptor()
			{
				if (!newVariable.HasWritingElement)
				{
					return true;
				}

				if (newVariable is IArrayElementVariableInfo arrayElementVariableInfo)
				{
					return arrayElementVariableInfo.GetParentReferences().OfType<VariableReferenceFromDocument>()
						.Any(reference => reference.Element.Equals(element));
				}

				if (!(newVariable is IArrayVariableInfo arrayVariableInfo))
				{
					return false;
				}

				List<ElementVarSTORE> elementArrays = arrayVariableInfo.GetElementsReferences()
					.OfType<VariableReferenceFromDocument>().Select(reference => reference.Element)
					.OfType<ElementVarSTORE>().ToList();

				return elementArrays.Count == 1 && elementArrays[0].Equals(element);
			}

			bool ConfirmReplaceWritingVariable()
			{
				// The dialog owner is the drawing's main view, or null when the element has no
				// drawing.
				return MessageBoxEx.Show(Resources.String587, Brand.Current.AppTitle, MessageBoxButtons.YesNo,
					JalmenexSystemImages.Exclamation, element.Drawing?.GetMainView()) == DialogResult.Yes;
			}

			#endregion
		}

		/// <summary>
		/// Drops the element as writer, then deselects each reader of the variable and removes its
		/// link to the element.
		/// </summary>
		internal void RemoveElementFromVariableDescriptor(Element element, BaseVariableInfo variableInfo)
		{
			variableInfo.RemoveWritingVariable(element);
			foreach (Element item in variableInfo.GetReadVariables())
			{
				item.Deselect(false);
				Element.Unlink(element, item);
			}
		}

		/// <summary>
		/// Displaced writers keep their links cleared, and only the property named propertyName is
		/// set to the empty descriptor.
		/// </summary>
		internal PortDataType LinkVariableDescriptorWithElement(BaseVariableInfo variableInfo, Element writeVariable, string propertyName)
		{
			return ApplyVariableDescriptorLink(variableInfo, writeVariable, propertyName, false);
		}

		/// <summary>
		/// Displaced writers are fully reset: unbound from their own variable and their reference
		/// or title cleared.
		/// </summary>
		internal PortDataType RebindVariableDescriptorWithElement(BaseVariableInfo variableInfo, Element writeVariable, string propertyName)
		{
			return ApplyVariableDescriptorLink(variableInfo, writeVariable, propertyName, true);
		}

		private PortDataType ApplyVariableDescriptorLink(BaseVariableInfo variableInfo, Element writeVariable, string propertyName, bool resetPreviousWritingElementsForRebind)
		{
			if (writeVariable == null)
			{
				throw new ArgumentNullException(nameof(writeVariable));
			}

			NPortCollection ports = writeVariable.Ports;
			// Collected before SetWritingElement below, which replaces WritingElement, so the list
			// holds the old writers.
			List<Element> previousWritingElements = FindPreviousWritingElements(variableInfo);
			writeVariable.Title = variableInfo.NameVariable;

			// The data type comes from the port at the far end of the element's first connector.
			// With no connector, it falls back to the variable's acceptable port type.
			PortDataType portDataType = FindOtherElementPort(writeVariable.GetConnectors().FirstOrDefault(), ports)?.TypeLine ?? variableInfo.AcceptablePortType;
			// The new writer is skipped, so linking an element that already writes the variable
			// keeps its own links.
			foreach (Element item in previousWritingElements.Where(item => item != writeVariable))
			{
				BaseVariableInfo boundVariable = GetBoundVariable(item);
				// Readers are taken from the variable the old writer is actually bound to, or from
				// the new variable when it has no non-empty descriptor.
				item.UnlinkFromElements((boundVariable ?? variableInfo).GetReadVariables());
				item.MakePortsAsFloating();

				if (resetPreviousWritingElementsForRebind)
				{
					ResetPreviousWritingElementForRebind(item, boundVariable);
				}
				else
				{
					var property = item.Property;
					// The property is found by name on the runtime type of item.Property; when no
					// such property exists, nothing is set.
					PropertyInfo propertyInfo = property.GetType().GetProperty(propertyName);
					if (propertyInfo != null)
					{
						propertyInfo.SetValue(property, EmptyVariableInfo.Instance);
					}
				}
			}

			variableInfo.SetWritingElement(writeVariable, propertyName);
			// An empty variable leaves the writer's ports floating; any other variable fixes them.
			if (variableInfo.IsEmpty)
			{
				writeVariable.MakePortsAsFloating();
			}
			else
			{
				writeVariable.MakePortsAsNonFloating();
			}

			return portDataType;

			#region Local function

			// The writer is removed from its previous variable only while that variable still
			// references it. Elements with their own reset logic use it; others get
			// VariableDescriptor emptied by reflection and an empty title.
			void ResetPreviousWritingElementForRebind(Element element, BaseVariableInfo previousBoundVariable)
			{
				if (previousBoundVariable != null && previousBoundVariable.GetReferences().Any(item => item.EqualsTarget(element)))
				{
					previousBoundVariable.RemoveWritingVariable(element);
				}

				if (element is IWritingVariableReferenceElement writingVariableReferenceElement)
				{
					writingVariableReferenceElement.ResetVariableReference();
				}
				else
				{
					var property = element.Property;
					PropertyInfo propertyInfo = property.GetType().GetProperty("VariableDescriptor");
					if (propertyInfo != null)
					{
						propertyInfo.SetValue(property, EmptyVariableInfo.Instance);
					}

					element.Title = string.Empty;
				}
			}


			#endregion
		}

		/// <summary>
		/// Null for elements that hold no descriptors. SingleOrDefault throws
		/// InvalidOperationException if more than one descriptor is non-empty.
		/// </summary>
		private static BaseVariableInfo GetBoundVariable(Element element)
		{
			return !(element is IVariableDescriptorContainer variableDescriptorContainer)
				? null
				: variableDescriptorContainer.GetVariableDescriptors().OfType<BaseVariableInfo>().SingleOrDefault(variable => !variable.IsEmpty);
		}

		/// <summary>
		/// Gathers the variable's own writer, the writer of an array element's parent array, and,
		/// for an array, the writers of its elements.
		/// </summary>
		private static List<Element> FindPreviousWritingElements(BaseVariableInfo variableInfo)
		{
			var previousWritingElements = new List<Element>();
			if (variableInfo.WritingElement != null)
			{
				previousWritingElements.Add(variableInfo.WritingElement);
			}

			if (variableInfo is ArrayElementVariableInfo && ((ArrayElementVariableInfo)variableInfo).Parent.WritingElement != null)
			{
				previousWritingElements.Add(((ArrayElementVariableInfo)variableInfo).Parent.WritingElement);
			}

			if (variableInfo is ArrayVariableInfo)
			{
				previousWritingElements.AddRange(((ArrayVariableInfo)variableInfo).WritingArrayElements);
			}

			return previousWritingElements;
		}

		/// <summary>
		/// The far-end port is the inward port of the first plug that is not attached to one of
		/// this element's ports. First throws when every plug is attached here.
		/// </summary>
		private static PortConnection FindOtherElementPort(NShape connector, INNodeContainer portCollection)
		{
			if (connector == null)
			{
				return null;
			}

			if (portCollection == null)
			{
				throw new ArgumentNullException(nameof(portCollection));
			}

			return (PortConnection)connector.Plugs.Nodes.Cast<NPlug>().First(item => portCollection.IndexOfChild(item.InwardPort) < 0).InwardPort;
		}

		#endregion
	}
}
