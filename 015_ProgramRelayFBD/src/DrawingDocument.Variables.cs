using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.Dom;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		[NonSerialized]
		private VariableInfoManager _managerInfoVariables = new VariableInfoManager();

		/// <summary>
		/// Variables of the document in the order of the table, with their catalog.
		/// </summary>
		public VariableInfoManager ManagerInfoVariables => _managerInfoVariables ??= new VariableInfoManager();

		/// <summary>
		/// A null filter gives every variable.
		/// </summary>
		public IEnumerable<BaseVariableInfo> GetVariableDescriptors(Func<BaseVariableInfo, bool> filter = null)
		{
			return ManagerInfoVariables.GetVariables(filter);
		}

		public IVariableDescriptor GetVariableDescriptor(Guid variableId)
		{
			return ManagerInfoVariables.GetVariableDescriptor(variableId);
		}

		public void AddVariableDescriptor(BaseVariableInfo variable)
		{
			ManagerInfoVariables.Add(variable);
		}

		public void AddVariableDescriptors(IEnumerable<BaseVariableInfo> variables)
		{
			ManagerInfoVariables.AddRange(variables);
		}

		public void RemoveVariableDescriptors(IEnumerable<BaseVariableInfo> variables)
		{
			foreach (var variable in variables.ToList())
			{
				ManagerInfoVariables.Remove(variable);
			}
		}

		/// <summary>
		/// State of the document without its nodes; a null specification keeps every variable.
		/// </summary>
		public DrawingDocumentSnapshot CreateSnapshot(ISpecification<BaseVariableInfo> variableSpecification)
		{
			return new DrawingDocumentSnapshot(
				UniqueId,
				Bounds,
				VersionApplication,
				ManagerInfoVariables.GetVariables(variableSpecification == null ? null : new Func<BaseVariableInfo, bool>(variableSpecification.IsSatisfied)),
				ManagerInfoVariables.Catalog.GetSections(),
				LastChangingApplicationVersion,
				DeviceDescription,
				WorkRectangle,
				ProtectKeyFileName);
		}

		public static DrawingDocument FromSnapshot(DrawingDocumentSnapshot snapshot)
		{
			var document = new DrawingDocument(snapshot.DeviceDescription);
			document.RestoreFromSnapshot(snapshot);
			return document;
		}

		/// <summary>
		/// A restored document counts as saved and unmodified.
		/// </summary>
		protected void RestoreFromSnapshot(DrawingDocumentSnapshot snapshot)
		{
			UniqueId = snapshot.UniqueId;
			Width = snapshot.Bounds.Width;
			Height = snapshot.Bounds.Height;
			VersionApplication = snapshot.ApplicationVersionCreated;
			LastChangingApplicationVersion = snapshot.LastChangingApplicationVersion;
			WorkRectangle = snapshot.WorkRectangle;
			ProtectKeyFileName = snapshot.KeyFileName;
			ManagerInfoVariables.AddRange(snapshot.VariableInfos);
			ManagerInfoVariables.Catalog.AddRange(snapshot.VariableCatalogSections);
			IsNewDocument = false;
			IsModified = false;
		}

		/// <summary>
		/// Blocks of the document that write its variables; they are analysed at the end of the
		/// cycle.
		/// </summary>
		public IEnumerable<Element> GetVariableWritingElements()
		{
			var nodes = new HashSet<INNode>(ActiveLayer.Nodes);
			return GetVariableDescriptors()
				.Select(variable => variable.WritingElement)
				.Where(element => element != null && nodes.Contains(element))
				.Distinct()
				.ToList();
		}

		/// <summary>
		/// The document's variables and those of a compiled program that stand for them.
		/// </summary>
		public IVariableSource GetVariablesSource()
		{
			return ManagerInfoVariables;
		}

		public sealed partial class Builder<T>
		{
			/// <summary>
			/// Adds the service variables that the device has.
			/// </summary>
			public Builder<T> AddServiceVariableDescriptors()
			{
				_document.AddVariableDescriptors(_document.DeviceDescription
					.GetServiceVariableDescriptions(Brand.Current.GetTargetsSource())
					.Select(description => new ServiceVariableInfo(description, _document.UniqueId))
					.ToList());
				return this;
			}
		}
	}
}
