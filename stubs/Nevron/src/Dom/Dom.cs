// Stands in for Nevron.Dom: the node tree that a diagram document is made of (INNode, NNode,
// NNodeList), the child node and node property events, services and transaction results.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nevron.Filters;

namespace Nevron.Dom
{
	public interface INUniquelyIdentifiable
	{
		Guid UniqueId { get; set; }
	}

	public interface INIdentifiable
	{
		int Id { get; set; }
	}

	public interface INNode : INUniquelyIdentifiable
	{
		string Name { get; set; }
		INNode ParentNode { get; }
	}

	public interface INElement : INNode
	{
	}

	/// <summary>
	/// A node that holds child nodes in order.
	/// </summary>
	public interface INNodeContainer : INNode
	{
		int IndexOfChild(INNode node);
	}

	/// <summary>
	/// A container that finds any node below it by its id.
	/// </summary>
	public interface INElementContainer : INNodeContainer
	{
		INNode GetChildFromUniqueId(Guid id);
	}

	public interface INReferenceProvider
	{
		object ProvideReference(Type referenceType);
	}

	public enum ServiceStatus
	{
		Unknown,
		Active,
		Activated,
		Running,
		Paused,
		Stopped
	}

	/// <summary>
	/// A service of a document or a view: started, stopped, paused and resumed by its owner.
	/// </summary>
	public interface INService
	{
		string Name { get; set; }
		ServiceStatus Status { get; }
		void Start();
		void Stop();
		void Pause();
		void Resume();
		void Restart();
	}

	/// <summary>
	/// Pausing a service for a while and bringing it back to the status it had.
	/// </summary>
	public static class NServiceExtensions
	{
		public static ServiceStatus PauseEx(this INService service)
		{
			var status = service.Status;
			service.Pause();
			return status;
		}

		public static void ResumeEx(this INService service, ServiceStatus status)
		{
			switch (status)
			{
				case ServiceStatus.Running:
					service.Resume();
					break;
				case ServiceStatus.Stopped:
					service.Stop();
					break;
			}
		}
	}

	/// <summary>
	/// A document service that runs from its creation and can be paused and resumed.
	/// </summary>
	public abstract class NService : INService
	{
		public string Name { get; set; }
		public ServiceStatus Status { get; private set; } = ServiceStatus.Running;
		public bool IsPaused => Status == ServiceStatus.Paused;

		public void Start() => Status = ServiceStatus.Running;
		public void Stop() => Status = ServiceStatus.Stopped;
		public void Restart() => Start();

		public void Pause()
		{
			if (Status == ServiceStatus.Running)
			{
				Status = ServiceStatus.Paused;
			}
		}

		public void Resume()
		{
			if (Status == ServiceStatus.Paused)
			{
				Status = ServiceStatus.Running;
			}
		}

		/// <summary>
		/// Pauses the service and gives the status it had, for ResumeEx to restore.
		/// </summary>
		public ServiceStatus PauseEx()
		{
			var status = Status;
			Pause();
			return status;
		}

		public void ResumeEx(ServiceStatus status) => Status = status;
	}

	/// <summary>
	/// The services added to a document or a view.
	/// </summary>
	public class NServiceManager
	{
		private readonly List<INService> _services = new List<INService>();

		public void AddService(INService service)
		{
			if (service != null && !_services.Contains(service))
			{
				_services.Add(service);
			}
		}

		public INService GetServiceOfType(Type type) => _services.FirstOrDefault(type.IsInstanceOfType);
	}

	[Serializable]
	public abstract class NAttribute : ICloneable
	{
		public virtual object Clone() => MemberwiseClone();
	}

	public interface INServiceProvider
	{
		INService GetServiceOfType(Type type);
	}

	[Serializable]
	public abstract class NNode : INNode, ICloneable
	{
		public string Name { get; set; }
		public object Tag { get; set; }
		public Guid UniqueId { get; set; } = Guid.NewGuid();

		[NonSerialized]
		private INNode _parentNode;

		public INNode ParentNode
		{
			get => _parentNode;
			internal set => _parentNode = value;
		}

		public NNode RootNode
		{
			get
			{
				INNode node = this;
				while (node.ParentNode != null)
				{
					node = node.ParentNode;
				}
				return node as NNode;
			}
		}

		/// <summary>
		/// The node's own children, enumerated by finders and batches.
		/// </summary>
		public virtual IEnumerable<NNode> ChildNodes => Enumerable.Empty<NNode>();

		public IEnumerable<NNode> Descendants() =>
			ChildNodes.SelectMany(child => new[] { child }.Concat(child.Descendants()));

		public virtual object Clone()
		{
			var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using (var stream = new System.IO.MemoryStream())
			{
				formatter.Serialize(stream, this);
				stream.Position = 0;
				var clone = (NNode)formatter.Deserialize(stream);
				clone.ParentNode = null;
				return clone;
			}
		}

		/// <summary>
		/// Clones the node and gives the clone and every node below it a new id; the map takes the
		/// old id to the new one. The ids by which the clone's nodes name one another (a port its
		/// anchor) follow the nodes they name.
		/// </summary>
		public object CloneWithNewUniqueId(System.Collections.IDictionary map)
		{
			var clone = (NNode)Clone();
			var nodes = new[] { clone }.Concat(clone.Descendants()).ToList();
			foreach (var node in nodes)
			{
				var id = Guid.NewGuid();
				map[node.UniqueId] = id;
				node.UniqueId = id;
			}
			foreach (var node in nodes)
			{
				for (var type = node.GetType(); type != null; type = type.BaseType)
				{
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(field => field.FieldType == typeof(Guid)))
					{
						var id = (Guid)field.GetValue(node);
						if (map.Contains(id))
						{
							field.SetValue(node, map[id]);
						}
					}
				}
			}
			return clone;
		}
	}

	[Serializable]
	public class NNodeList : IList<INNode>, IList
	{
		private readonly List<INNode> _items = new List<INNode>();

		public NNodeList()
		{
		}

		public NNodeList(IEnumerable<INNode> nodes)
		{
			_items.AddRange(nodes);
		}

		public NNodeList(IEnumerable nodes)
		{
			_items.AddRange(nodes.Cast<INNode>());
		}

		public int Count => _items.Count;
		public bool IsReadOnly => false;

		public INNode this[int index]
		{
			get => _items[index];
			set => _items[index] = value;
		}

		public void Add(INNode node) => _items.Add(node);
		public void AddRange(IEnumerable<INNode> nodes) => _items.AddRange(nodes);
		public bool Remove(INNode node) => _items.Remove(node);
		public void RemoveAt(int index) => _items.RemoveAt(index);
		public void Insert(int index, INNode node) => _items.Insert(index, node);
		public int IndexOf(INNode node) => _items.IndexOf(node);
		public void Clear() => _items.Clear();
		public bool Contains(INNode node) => _items.Contains(node);
		public void CopyTo(INNode[] array, int index) => _items.CopyTo(array, index);
		public void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
		public void Sort(IComparer comparer) => _items.Sort((a, b) => comparer.Compare(a, b));
		public void Sort(IComparer<INNode> comparer) => _items.Sort(comparer);
		public NNodeList Filter(INFilter filter) => new NNodeList(_items.Where(filter.Filter));
		public IEnumerator<INNode> GetEnumerator() => _items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// The nodes as a plain list of objects, as the Nevron collections take them.
		/// </summary>
		public static explicit operator Nevron.Collections.NList(NNodeList nodes)
		{
			var list = new Nevron.Collections.NList();
			list.AddRange(nodes._items);
			return list;
		}

		bool IList.IsFixedSize => false;
		bool ICollection.IsSynchronized => false;
		object ICollection.SyncRoot => this;

		object IList.this[int index]
		{
			get => _items[index];
			set => _items[index] = (INNode)value;
		}

		int IList.Add(object value)
		{
			_items.Add((INNode)value);
			return _items.Count - 1;
		}

		bool IList.Contains(object value) => value is INNode node && _items.Contains(node);
		int IList.IndexOf(object value) => value is INNode node ? _items.IndexOf(node) : -1;
		void IList.Insert(int index, object value) => _items.Insert(index, (INNode)value);

		void IList.Remove(object value)
		{
			if (value is INNode node)
			{
				_items.Remove(node);
			}
		}
	}

	public class NChildNodeEventArgs : EventArgs
	{
		public NChildNodeEventArgs(INNode node, INNode child)
		{
			Node = node;
			Child = child;
		}

		public INNode Node { get; }
		public INNode Child { get; }
	}

	public class NChildNodeCancelEventArgs : System.ComponentModel.CancelEventArgs
	{
		public NChildNodeCancelEventArgs(INNode node, INNode child)
		{
			Node = node;
			Child = child;
		}

		public INNode Node { get; }
		public INNode Child { get; }
	}

	/// <summary>
	/// A property of a node changed; OldValue is the value that it had before.
	/// </summary>
	public class NNodePropertyEventArgs : EventArgs
	{
		public NNodePropertyEventArgs(INNode node, string propertyName, object oldValue)
		{
			Node = node;
			PropertyName = propertyName;
			OldValue = oldValue;
		}

		public INNode Node { get; }
		public string PropertyName { get; }
		public object OldValue { get; }
	}

	public delegate void ChildNodeEventHandler(NChildNodeEventArgs args);
	public delegate void NodePropertyEventHandler(NNodePropertyEventArgs args);
	public delegate void ChildNodeCancelEventHandler(NChildNodeCancelEventArgs args);

	public enum TransactionResultStatus
	{
		Succeeded,
		Failed,
		Error
	}

	public class NTransactionResult
	{
		public NTransactionResult(TransactionResultStatus status = TransactionResultStatus.Succeeded)
		{
			Status = status;
		}

		public NTransactionResult(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public TransactionResultStatus Status { get; set; }
		public List<string> ErrorLog { get; } = new List<string>();
		public bool Succeeded => Status == TransactionResultStatus.Succeeded;

		public void LogError(Exception ex) => ErrorLog.Add(ex.Message);

		public void Combine(NTransactionResult other, bool keepStatus)
		{
			ErrorLog.AddRange(other.ErrorLog);
			if (!keepStatus && !other.Succeeded)
			{
				Status = other.Status;
			}
		}
	}
}

namespace Nevron.Filters
{
	public interface INFilter
	{
		bool Filter(object obj);
	}

	public abstract class NFilter : INFilter
	{
		public abstract bool Filter(object obj);
	}

	public class NInstanceOfTypeFilter : NFilter
	{
		private readonly Type _type;

		public NInstanceOfTypeFilter(Type type)
		{
			_type = type;
		}

		public override bool Filter(object obj) => obj != null && _type.IsInstanceOfType(obj);
	}

	public class NNotFilter : NFilter
	{
		private readonly INFilter _filter;

		public NNotFilter(INFilter filter)
		{
			_filter = filter;
		}

		public override bool Filter(object obj) => !_filter.Filter(obj);
	}

	public class NOrFilter : NFilter
	{
		private readonly INFilter[] _filters;

		public NOrFilter(params INFilter[] filters)
		{
			_filters = filters;
		}

		public override bool Filter(object obj) => _filters.Any(f => f.Filter(obj));
	}

	public class NAndFilter : NFilter
	{
		private readonly INFilter[] _filters;

		public NAndFilter(params INFilter[] filters)
		{
			_filters = filters;
		}

		public override bool Filter(object obj) => _filters.All(f => f.Filter(obj));
	}
}
