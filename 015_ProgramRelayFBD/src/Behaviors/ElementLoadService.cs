namespace ProgramRelayFBD.Behaviors
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Nevron.Diagram;
	using Jalmenex.ExternalInterfaces;
	using Jalmenex.ProgrammableRelay;
	using ProgramRelayFBD.Properties;
	using static ProgramRelayFBD.Connector;

	/// <summary>
	/// Сервис для соединительных линий
	/// </summary>
	internal sealed class ElementLoadService
	{
		#region Fields

		/// <summary>
		/// Экземпляр объекта
		/// </summary>
		private static readonly ElementLoadService _instance = new ElementLoadService();
		#endregion

		/// <summary>
		///	Возвращает экземпляр объекта <see cref="ElementLoadService"/>
		/// </summary>
		public static ElementLoadService Instance
		{
			// Single shared instance created once with the type; the constructor is private so no
			// other copy exists.
			get { return _instance; }
		}

		/// <summary>
		///	Создается экземпляр класса <see cref="ElementLoadService"/>
		/// </summary>
		private ElementLoadService()
		{
		}
		
		/// <summary>
		///	Проверка возможно ли применить изменения
		/// </summary>
		/// <param name="element">Элемент</param>
		/// <param name="newVariable">Новый дескриптор переменной</param>
		internal void CanChangeVariableDescriptor(
			Element element,
			BaseVariableInfo newVariable)
		{
			// Rejects a variable whose type the element's ports cannot accept, before any change
			// is applied.
			if (!element.ArePortsCompatible(newVariable.TypeVariable))
			{
				throw new InvalidOperationException(Resources.String198);
			}
		}

		/// <summary>
		///	Удаление элемента из соединения
		/// </summary>
		/// <param name="element">Элемент</param>
		/// <param name="variableInfo">Дескриптор переменной</param>
		internal void RemoveElementFromVariableDescriptor(
			Element element,
			BaseVariableInfo variableInfo)
		{
			// Отвязать переменную от элемента
			variableInfo.RemoveReadingElement(element);
			Element writingElement = variableInfo.WritingElement;

			// With no writing element there is no connection to break, so only the reading link is
			// removed.
			if (writingElement == null)
			{
				return;
			}
			// Дополнительно отвязать фигуру2, если она записывает в него
			Element.Disconnect(writingElement, element);
			// Clears the writer's selection after disconnecting so it does not stay highlighted.
			writingElement.Deselect(false);
		}
        
		/// <summary>
		///	Связать дескриптор переменной с элементом
		/// </summary>
		/// <param name="variableInfo">Дескриптор переменной</param>
		/// <param name="readingElement">Элемент, читающий из переменной</param>
		/// <param name="propertyName">Имя свойства </param>
		/// <returns>Тип переменной</returns>
		internal VariableType LinkVariableDescriptorWithElement(
			BaseVariableInfo variableInfo,
			Element readingElement,
			string propertyName)
		{
			// Если в дескрипторе переменной не задано ее имя,
			// то привязка невозможна
			NPortCollection ports = readingElement.Ports;

			// The element title is taken from the variable name, so a variable without a name
			// cannot be linked.
			if (variableInfo.NameVariable == null)
			{
				throw new InvalidOperationException();
			}

			// Задаем имя для привязываемого элемента, ...
			readingElement.Title = variableInfo.NameVariable;

			// и привязываем элемент к переменной
			variableInfo.AddReadingElement(readingElement, propertyName);

			// Конвертируем в список для дальнейших работ
			List<NRoutableConnector> connectors
				= readingElement.GetConnectors(true).ToList();
			// Defaults to the variable's type; it is returned unchanged when the element has no
			// connectors.
			VariableType blockInputType = variableInfo.TypeVariable;
			if (connectors.Count > 0)
			{
				// Входные соединения
				List<PortConnection> inwardPorts = connectors
					.SelectMany(item => item.Plugs.Nodes.Cast<NPlug>())
					.Select(plug => new
					{
						plug,
						port = plug.InwardPort as PortConnection
					})
					.Where(a => a.port != null && ports.IndexOfChild(a.port) < 0)
					.Select(a => a.port)
					.ToList();

				// Расскрепляем все типы порта из входных соединений
				List<PortConnection> variablePorts = inwardPorts
					.SelectMany(item => item.Shape.Ports.Nodes.OfType<PortConnection>())
					.Where(port => port.IsPortFloating).ToList();

				// Ports are retyped only when some floating port belongs to a shape beyond the
				// directly connected inward ports; otherwise the type is read from the first
				// inward port, if there is one.
				if (variablePorts.Count > 0 && variablePorts.Where(item => inwardPorts.IndexOf(item) < 0).IsAvailable())
				{
					// Установка типа плавающих портов по типу переменной
					foreach (PortConnection port in variablePorts.Union(inwardPorts.Where(item => item.IsPortFloating)))
					{
						// Floating ports take the variable's type so the connected blocks agree on
						// the line type.
						port.TypeLine = new PrimitivePortDataType(blockInputType);
					}

					// Окрашивание соединений по типу переменной
					connectors
						.Select(item => item.Style)
						.OfType<NMyStyle>()
						.SetStrokeColorFromVariableType(blockInputType);
				}
				else if (inwardPorts.Count > 0)
				{
					// Инициализация типа входной переменной входящими элементами
					blockInputType = inwardPorts[0].TypeLine.DataType;
				}
			}
			// Returns either the variable's type or the type inherited from the connected inputs.
			return blockInputType;
		}
	}
}
