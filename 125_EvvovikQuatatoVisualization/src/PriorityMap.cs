using System.Collections.Generic;
using QuikGraph.Algorithms;
using QuikGraph;
using System;

namespace Evvovik.Quatato.Visualization
{
	/// <summary>
	/// Provides methods to establish priority relationships between individual types. Call <see cref="GenerateDictionary"/> to 
	/// sort the values.
	/// </summary>
	public class PriorityMap
	{
		private Dictionary<Type, PriorityInfo> _mPriorities;
		private readonly AdjacencyGraph<Type, SEdge<Type>> _mPriorityGraph;

		/// <summary>
		/// Initializes a new instance of the <see cref="PriorityMap"/> class.
		/// </summary>
		public PriorityMap()
		{
			_mPriorities = new Dictionary<Type, PriorityInfo>();
			_mPriorityGraph = new AdjacencyGraph<Type, SEdge<Type>>();
		}

		/// <summary>
		/// Gets the priority of a type.
		/// </summary>
		/// <value>
		/// The priority.
		/// </value>
		///	<param name="type">The type to evaluate.</param>
		public PriorityInfo this[Type type]
		{
			get { return _mPriorities[type]; }
		}

		/// <summary>
		/// Sorts the elements stored in <see cref="_mPriorities"/> topologically starting at 0.
		/// </summary>
		public void GenerateDictionary()
		{
			// TopologicalSort throws if the rules form a cycle, and then nothing below runs, so
			// the previous priorities stay in place. Only types in the graph survive, which means
			// removed types drop out of the indexer.
			var sorted = _mPriorityGraph.TopologicalSort();
			// Current values
			Dictionary<Type, PriorityInfo> newPrios = new Dictionary<Type, PriorityInfo>();
			// Priorities count 0, 1, 2, … in sorted order: three types in the order A, B, C get
			// 0.0, 1.0 and 2.0.
			double val = 0.0;
			foreach (var type in sorted)
			{
				PriorityInfo prio;
				if (_mPriorities.TryGetValue(type, out prio))
				{
					// PriorityInfo is reused as the same instance, so holders of an earlier
					// reference see the new value.
					prio.Value = val;
					newPrios[type] = prio;
					++val;
				}
				else
				{
					newPrios[type] = new PriorityInfo(val);
					++val;
				}
			}
			_mPriorities = newPrios;
			// Copying the handler first keeps a listener that unsubscribes on another thread from
			// causing a null call.
			var handler = PrioritiesUpdatedEvent;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Inserts the new type after the given predecessor.
		/// </summary>
		/// <param name="newType">New type.</param>
		/// <param name="predecessor">The predecessor.</param>
		public void InsertAfter(Type newType, Type predecessor)
		{
			_mPriorityGraph.AddVertex(newType);
			// AddEdge needs both ends to be vertices already, so the predecessor must have been
			// inserted before this call.
			_mPriorityGraph.AddEdge(new SEdge<Type>(predecessor, newType));
		}

		/// <summary>
		/// Inserts the new type before the given successor.
		/// </summary>
		/// <param name="newType">New type.</param>
		/// <param name="successor">The successor.</param>
		public void InsertBefore(Type newType, Type successor)
		{
			_mPriorityGraph.AddVertex(newType);
			_mPriorityGraph.AddEdge(new SEdge<Type>(newType, successor));
		}

		/// <summary>
		/// Inserts the new type between the given predecessor and the successor.
		/// </summary>
		/// <param name="predecessor">The predecessor.</param>
		/// <param name="successor">The successor.</param>
		/// <param name="newType">New type.</param>
		public void InsertBetween(Type predecessor, Type successor, Type newType)
		{
			_mPriorityGraph.AddVertex(newType);
			_mPriorityGraph.AddEdge(new SEdge<Type>(predecessor, newType));
			_mPriorityGraph.AddEdge(new SEdge<Type>(newType, successor));
		}

		/// <summary>
		/// Inserts the new type independently. Each type inserted with this
		/// is considered a source in the graph and will appear first.
		/// </summary>
		/// <param name="newType">New type.</param>
		public void InsertNew(params Type[] newType)
		{
			if (newType.Length < 1)
				throw new ArgumentException("newType");

			if (newType.Length == 1)
			{
				_mPriorityGraph.AddVertex(newType[0]);
				return;
			}

			for (int i = 0; i < newType.Length - 1; ++i)
			{
				// Several types are chained in the given order: (A, B, C) adds A→B and B→C, so A
				// ranks before B and B before C.
				_mPriorityGraph.AddVerticesAndEdge(new SEdge<Type>(newType[i], newType[i + 1]));
			}
		}

		/// <summary>
		/// Removes the vertex from priority map.
		/// </summary>
		/// <param name="type">Element to remove.</param>
		public void Remove(Type type)
		{
			// This also drops every rule that touches the type.
			_mPriorityGraph.RemoveVertex(type);
		}

		public event EventHandler PrioritiesUpdatedEvent;
	}
}
