// Part of the stand-in for Visual Studio, which cannot run here: the one adapter between the EnvDTE
// interfaces the add-in calls and the plain objects of the stand-in.
using System;
using System.Linq;
using System.Reflection;

namespace VisualStudio
{
	/// <summary>Answers an EnvDTE interface for a plain object. Each call (a method, or a get_, set_, add_ or
	/// remove_ accessor) goes to the plain object's public method of the same name and number of parameters,
	/// a get_ accessor to its public field when it has no such method. Proxies passed in are handed on as their
	/// plain objects; what comes back, and what a ref parameter holds after the call, is wrapped in the
	/// interface the call declares.</summary>
	public class Dispatch : DispatchProxy
	{
		/// <summary>The plain object that answers.</summary>
		public object		Target;

		/// <summary>The plain object as the interface T.</summary>
		public static T Wrap<T>(object target)
		{
			return (T) Wrap(typeof(T), target);
		}

		/// <summary>The plain object as the given interface; itself when it already is one, or the type is no interface.</summary>
		public static object Wrap(Type type, object target)
		{
			if(target == null || !type.IsInterface || type.IsInstanceOfType(target))
				return target;
			Dispatch		proxy = (Dispatch) Create(type, typeof(Dispatch));
			proxy.Target = target;
			return proxy;
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			for(int i=0; i<args.Length; ++i)
			{
				if(args[i] is Dispatch d)
					args[i] = d.Target;
			}
			Type			type = Target.GetType();
			MethodInfo		answer = type.GetMethods().FirstOrDefault(m => m.Name == method.Name && m.GetParameters().Length == args.Length);
			object			result;
			if(answer != null)
				result = answer.Invoke(Target, args);
			else
				result = type.GetField(method.Name.Substring("get_".Length)).GetValue(Target);

			ParameterInfo[]	parameters = method.GetParameters();
			for(int i=0; i<parameters.Length; ++i)
			{
				if(parameters[i].ParameterType.IsByRef)
					args[i] = Wrap(parameters[i].ParameterType.GetElementType(), args[i]);
			}
			return Wrap(method.ReturnType, result);
		}
	}
}
