// NGUI replacement: EventDelegate, a serializable call to a method (named on a MonoBehaviour, or a
// plain callback), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>One argument: the object itself (empty field), one of its fields or properties,
	/// or a value set directly.</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		object mValue;

		public Parameter() { }
		public Parameter(object obj, string field)
		{
			if (obj is UnityEngine.Object uo) this.obj = uo; else mValue = obj;
			this.field = field;
		}

		public object value
		{
			get
			{
				if (mValue != null) return mValue;
				if (obj == null || string.IsNullOrEmpty(this.field)) return obj;
				for (Type t = obj.GetType(); t != null; t = t.BaseType)
				{
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					FieldInfo f = t.GetField(this.field, flags);
					if (f != null) return f.GetValue(obj);
					PropertyInfo p = t.GetProperty(this.field, flags);
					if (p != null) return p.GetValue(obj);
				}
				return null;
			}
			set { mValue = value; }
		}
	}

	MonoBehaviour mTarget;
	string mMethodName;
	Parameter[] mParameters;
	public bool oneShot;

	[NonSerialized] Callback mCallback;
	[NonSerialized] MethodInfo mMethod;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>A method of a MonoBehaviour is kept by target and name, so a cloned object calls its
	/// own copy; anything else (lambdas) is kept as the delegate.</summary>
	public EventDelegate(Callback call)
	{
		if (call.Target is MonoBehaviour mb && !call.Method.Name.Contains("<"))
		{
			mTarget = mb;
			mMethodName = call.Method.Name;
			mMethod = call.Method;
			mParameters = new Parameter[0];
		}
		else mCallback = call;
	}

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mMethod = null; mParameters = null; } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; mMethod = null; mParameters = null; } }

	/// <summary>The arguments, sized to the method's parameter count on first access.</summary>
	public Parameter[] parameters
	{
		get
		{
			Resolve();
			return mParameters ?? (mParameters = new Parameter[0]);
		}
	}

	void Resolve()
	{
		if (mMethod != null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == mMethodName) { mMethod = m; break; }
		if (mMethod == null) return;
		int count = mMethod.GetParameters().Length;
		if (mParameters == null || mParameters.Length != count)
		{
			var ps = new Parameter[count];
			for (int i = 0; i < count; ++i) ps[i] = mParameters != null && i < mParameters.Length ? mParameters[i] : new Parameter();
			mParameters = ps;
		}
	}

	/// <summary>Calls the method; false when there is nothing to call.</summary>
	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		Resolve();
		if (mMethod == null || mTarget == null) return false;
		ParameterInfo[] infos = mMethod.GetParameters();
		var args = new object[infos.Length];
		for (int i = 0; i < args.Length; ++i)
		{
			object v = mParameters[i] != null ? mParameters[i].value : null;
			if (v == null)
				v = infos[i].HasDefaultValue ? infos[i].DefaultValue
					: infos[i].ParameterType.IsValueType ? Activator.CreateInstance(infos[i].ParameterType) : null;
			args[i] = v;
		}
		try { mMethod.Invoke(mTarget, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	/// <summary>Runs each delegate present when the call starts; one-shot ones are removed after
	/// they run. Delegates added meanwhile wait for the next call.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d == null || !list.Contains(d)) continue;
			if (d.oneShot) list.Remove(d);
			d.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) => Add(list, callback, false);
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot) =>
		Add(list, new EventDelegate(callback), oneShot);
	public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev) => Add(list, ev, ev.oneShot);
	public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		ev.oneShot = oneShot;
		list.Add(ev);
		return ev;
	}
}
