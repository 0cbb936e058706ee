/*
 * Routes message objects to handler methods by the message's runtime type. On Awake the dispatcher
 * reflects over the concrete subclass TDispatcher and registers each method that carries
 * MessageDispatchAttribute. The key is the attribute's Type or, when none is given, the type of
 * the method's first parameter. ProcessMessage looks up the message's exact runtime type and
 * invokes the registered method on this instance with the message as its only argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
	/// <summary>
	/// Marks a handler method; an explicit Type takes the place of the type read from the handler's
	/// first parameter.
	/// </summary>
	public class MessageDispatchAttribute : Attribute
	{
		public Type Type;

		public MessageDispatchAttribute()
		{
			this.Type = null;
		}
		public MessageDispatchAttribute(Type type)
		{
			this.Type = type;
		}
	}

	public abstract class MessageDispatcher<TDispatcher> : MonoSingleton<TDispatcher>
		where TDispatcher: MessageDispatcher<TDispatcher>
	{
		private Dictionary<Type, MethodInfo> m_dicMethods = new Dictionary<Type, MethodInfo>();

		protected MessageDispatcher()
		{
		}
		private void InitDispatcher()
		{
			m_dicMethods.Clear();

			// Scanning typeof(TDispatcher) with NonPublic included lets the subclass's private
			// handler methods be found.
			MethodInfo[] methods = typeof(TDispatcher).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (methods == null)
				return;

			for (int i = 0, count = methods.Length; i < count; i++)
			{
				AddDispatcher(methods[i]);
			}
		}

		private void AddDispatcher(MethodInfo argMethodInfo)
		{
			if (argMethodInfo == null)
				return;

			object[] attributes = argMethodInfo.GetCustomAttributes(typeof(MessageDispatchAttribute), true);
			if (attributes == null)
				return;

			for (int i = 0, count = attributes.Length; i < count; i++)
			{
				MessageDispatchAttribute att = attributes[i] as MessageDispatchAttribute;
				if (att == null)
					continue;

				Type type = att.Type;
				// A parameterless method with no explicit Type is skipped, because there is no
				// type to key it on.
				if (type == null)
				{
					ParameterInfo[] pams = argMethodInfo.GetParameters();
					if (pams == null || pams.Length <= 0)
						continue;

					type = pams[0].ParameterType;
				}

				if (type == null)
				{
					DebugEmpty.LogErrorFormat("MessageDispatcher<{0}>.AddDispatcher({1}) is failed! no message to add", typeof(TDispatcher).Name, argMethodInfo.Name);
					continue;
				}

				// A later registration for the same type replaces an earlier one, and GetMethods
				// gives no guaranteed order.
				m_dicMethods[type] = argMethodInfo;
			}
		}

		private MethodInfo GetMethod(Type type)
		{
			MethodInfo method = null;
			return m_dicMethods.TryGetValue(type, out method) ? method : null;
		}

		public bool ProcessMessage<TMessage>(TMessage argMessage)
		{
			if (argMessage == null)
				return false;

			// The exact runtime type is looked up, so a subclass of a registered message type
			// finds no handler and the call returns false; the static type TMessage plays no part.
			MethodInfo method = this.GetMethod(argMessage.GetType());
			if (method == null)
				return false;

			method.Invoke(this, new object[] { argMessage });
			return true;
		}

		/// <summary>
		/// Subclasses that override Awake must call base.Awake, or the table stays empty and every
		/// ProcessMessage returns false.
		/// </summary>
		protected virtual void Awake()
		{
			this.InitDispatcher();
		}
	}
}
