// Stand-in for FairyGUI (a UI library no registry serves): event callbacks, contexts, listeners and dispatchers.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
	public delegate void EventCallback0();
	public delegate void EventCallback1(EventContext context);

	/// <summary>What a listener receives: who sent the event, what it carries, the input that caused it.</summary>
	public class EventContext
	{
		/// <summary>The UI object the event came from (for a controller its component, for a tree view its list, for a menu its pane).</summary>
		public GObject sender { get; internal set; }
		public object initiator { get; internal set; }
		public string type { get; internal set; }
		public object data;
		public InputEvent inputEvent { get; internal set; }
		internal bool stopped;

		public void StopPropagation() { stopped = true; }
	}

	/// <summary>The input (pointer or key) behind an event.</summary>
	public class InputEvent
	{
		public int button;
		public KeyCode keyCode;
		public bool isDoubleClick;
	}

	/// <summary>The listeners of one event type on one dispatcher (onClick, onChanged, ...).</summary>
	public class EventListener
	{
		readonly EventDispatcher _owner;
		readonly string _type;

		public EventListener(EventDispatcher owner, string type)
		{
			_owner = owner;
			_type = type;
		}

		public string type { get { return _type; } }
		internal EventDispatcher owner { get { return _owner; } }

		public void Add(EventCallback0 callback) { _owner.AddEventListener(_type, callback); }
		public void Remove(EventCallback0 callback) { _owner.RemoveEventListener(_type, callback); }
		public void Remove(EventCallback1 callback) { _owner.RemoveEventListener(_type, callback); }
		public void Clear() { _owner.RemoveEventListeners(_type); }
		public void Call() { _owner.DispatchEvent(_type, null); }
		public void Call(object data) { _owner.DispatchEvent(_type, data); }
	}

	/// <summary>Add for listeners that take the context. It is an extension so that a parameterless anonymous method
	/// (delegate { ... }) picks the EventCallback0 Add.</summary>
	public static class EventListenerExtensions
	{
		public static void Add(this EventListener listener, EventCallback1 callback)
		{
			listener.owner.AddEventListener(listener.type, callback);
		}
	}

	/// <summary>Keeps listeners by event type and calls them; GObjects bubble events up their parents.</summary>
	public class EventDispatcher
	{
		Dictionary<string, List<System.Delegate>> _listeners;
		Dictionary<string, EventListener> _bridges;

		protected EventListener GetListener(string type)
		{
			if (_bridges == null)
				_bridges = new Dictionary<string, EventListener>();
			EventListener l;
			if (!_bridges.TryGetValue(type, out l))
			{
				l = new EventListener(this, type);
				_bridges[type] = l;
			}
			return l;
		}

		void AddDelegate(string type, System.Delegate d)
		{
			if (d == null)
				return;
			if (_listeners == null)
				_listeners = new Dictionary<string, List<System.Delegate>>();
			List<System.Delegate> list;
			if (!_listeners.TryGetValue(type, out list))
			{
				list = new List<System.Delegate>();
				_listeners[type] = list;
			}
			if (!list.Contains(d))
				list.Add(d);
		}

		void RemoveDelegate(string type, System.Delegate d)
		{
			List<System.Delegate> list;
			if (_listeners != null && _listeners.TryGetValue(type, out list))
				list.Remove(d);
		}

		public void AddEventListener(string strType, EventCallback0 callback) { AddDelegate(strType, callback); }
		public void AddEventListener(string strType, EventCallback1 callback) { AddDelegate(strType, callback); }
		public void RemoveEventListener(string strType, EventCallback0 callback) { RemoveDelegate(strType, callback); }
		public void RemoveEventListener(string strType, EventCallback1 callback) { RemoveDelegate(strType, callback); }

		public void RemoveEventListeners(string strType)
		{
			if (_listeners != null)
				_listeners.Remove(strType);
		}

		public void RemoveEventListeners()
		{
			if (_listeners != null)
				_listeners.Clear();
		}

		public void DispatchEvent(string strType, object data)
		{
			DispatchEvent(strType, data, this, null);
		}

		internal void DispatchEvent(string strType, object data, object initiator, InputEvent inputEvent)
		{
			EventContext context = new EventContext();
			context.type = strType;
			context.data = data;
			context.initiator = initiator;
			context.inputEvent = inputEvent ?? new InputEvent();
			CallListeners(context);
			// a list hears its item's click however it comes (e.g. onClick.Call() on the item)
			if (!context.stopped)
				AfterBubble(context);
		}

		/// <summary>Calls the listeners here, then on each parent up to the root, until one stops it.</summary>
		internal void BubbleEvent(string strType, object data, InputEvent inputEvent)
		{
			EventContext context = new EventContext();
			context.type = strType;
			context.data = data;
			context.initiator = this;
			context.inputEvent = inputEvent ?? new InputEvent();
			EventDispatcher cur = this;
			while (cur != null && !context.stopped)
			{
				cur.CallListeners(context);
				cur.AfterBubble(context);
				cur = cur.BubbleParent;
			}
		}

		internal virtual EventDispatcher BubbleParent { get { return null; } }

		internal virtual GObject SenderObject { get { return this as GObject; } }

		internal virtual void AfterBubble(EventContext context)
		{
		}

		internal void CallListeners(EventContext context)
		{
			List<System.Delegate> list;
			if (_listeners == null || !_listeners.TryGetValue(context.type, out list) || list.Count == 0)
				return;
			context.sender = SenderObject;
			foreach (System.Delegate d in list.ToArray())
			{
				EventCallback1 cb1 = d as EventCallback1;
				if (cb1 != null)
					cb1(context);
				else
					((EventCallback0)d)();
			}
		}
	}
}
