/*
 * Limits which types a binary deserializer may create: each requested type name is checked against
 * the types given to the constructor, and a name matching none of them throws, which stops the
 * load.
 */
using System;
using System.Runtime.Serialization;

namespace Pelvira.Architecture.Commands
{
	/// <summary>
	/// Ограничивает набор типов, допустимых при загрузке настроек
	/// </summary>
	internal sealed class SettingsSerializationBinder : SerializationBinder
	{
		private readonly Type[] _allowedTypes;

		public SettingsSerializationBinder(params Type[] allowedTypes)
		{
			_allowedTypes = allowedTypes ?? new Type[0];
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type type in _allowedTypes)
			{
				if (type.IsGenericType)
				{
					// For List<string> the prefix is
					// "System.Collections.Generic.List`1[[System.String,", so whatever assembly
					// text follows is accepted; only the first generic argument is compared.
					string prefix = type.GetGenericTypeDefinition().FullName + "[["
						+ type.GetGenericArguments()[0].FullName + ",";

					if (typeName != null && typeName.StartsWith(prefix, StringComparison.Ordinal))
					{
						return type;
					}
				}
				else if (typeName == type.FullName)
				{
					return type;
				}
			}

			throw new SerializationException("Type is not allowed: " + typeName);
		}
	}
}
