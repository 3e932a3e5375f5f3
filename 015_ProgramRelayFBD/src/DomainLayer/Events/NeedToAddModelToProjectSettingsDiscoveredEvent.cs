/*
 * Two domain events that ask for a model to be added to the project settings, given as its model
 * info, or removed from them, given only as its type.
 */
using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
	sealed class NeedToAddModelToProjectSettingsDiscoveredEvent : DomainEvent
	{
		public IModelInfo Model { get; }

		public NeedToAddModelToProjectSettingsDiscoveredEvent(IModelInfo model)
		{
			Model = model;
		}
	}

	sealed class NeedToRemoveModelFromProjectSettingsDiscoveredEvent : DomainEvent
	{
		public Type ModelType { get; }

		public NeedToRemoveModelFromProjectSettingsDiscoveredEvent(Type modelType)
		{
			ModelType = modelType;
		}
	}
}
