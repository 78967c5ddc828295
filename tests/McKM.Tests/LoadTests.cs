using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Runtime;
using Xunit;

namespace McKM.Tests
{
	[Collection("host")]
	public class LoadTests : Host
	{
		/// <summary>The classes of McKM that can load here (those whose members name WPF types cannot, under Mono).</summary>
		private static IEnumerable<Type> LoadableTypes()
		{
			try
			{
				return typeof(KmMain).Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		/// <summary>The static and instance methods of a class, or none where its members name WPF types.</summary>
		private static MethodInfo[] Methods(Type type, BindingFlags flags)
		{
			try
			{
				return type.GetMethods(flags | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			}
			catch (TypeLoadException)
			{
				return new MethodInfo[0];
			}
		}

		/// <summary>The command names of a method, or none where its signature names WPF types.</summary>
		private static object[] Attributes(MethodInfo method)
		{
			try
			{
				return method.GetCustomAttributes(typeof(CommandMethodAttribute), false);
			}
			catch (Exception)
			{
				return new object[0];
			}
		}

		[Fact]
		public void EveryCommandMethodIsRegisteredWithItsFlags()
		{
			int count = 0;
			foreach (Type type in LoadableTypes())
				foreach (MethodInfo method in Methods(type, BindingFlags.Instance | BindingFlags.Static))
					foreach (CommandMethodAttribute command in Attributes(method))
					{
						Assert.Equal(command.Flags, NativeHost.GetFlags(command.GlobalName));
						count++;
					}
			Assert.Equal(20, count);
			Assert.Equal(CommandFlags.Redraw | CommandFlags.DocExclusiveLock | CommandFlags.NoUndoMarker, NativeHost.GetFlags("stGlobalFlag"));
		}

		[Fact]
		public void KmMainRegistersEveryCmdMethodUnderTheNameTheCodeRunsItBy()
		{
			var names = (Dictionary<string, string>)typeof(KmMain).GetField("s_commandNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Assert.All(names.Values, name => Assert.Equal(CommandFlags.Modal, NativeHost.GetFlags(name)));
			Assert.Equal(CommandFlags.Modal, NativeHost.GetFlags("stRebuildJointInst"));
			Assert.Equal(CommandFlags.Modal, NativeHost.GetFlags("stColumn"));
			Assert.Equal(CommandFlags.Modal, NativeHost.GetFlags("stRemoveHole"));
		}
	}
}
