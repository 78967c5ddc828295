using System;
using System.Collections.Generic;

namespace Pelvira.Architecture.Tools
{
	/// <summary>
	/// Возвращает переданное значение если по ключу в переданном словаре ничего не хранилось или null.
	/// </summary>
	internal class RegeneratingDictionaryProxy
	{
		private readonly IDictionary<string, object> _dictionary;
		public RegeneratingDictionaryProxy(IDictionary<string, object> dictionary)
		{
			if (dictionary == null)
				throw new ArgumentNullException(nameof(dictionary));
			_dictionary = dictionary;
		}

		/// <summary>
		/// A missing key or a stored null makes the default the new stored value, so later calls
		/// return it even with another default.
		/// </summary>
		public object GetValue(string key, object defaultValue)
		{
			if (_dictionary.ContainsKey(key))
			{
				var stranieOut = _dictionary[key];
				if (stranieOut != null) return stranieOut;
			}
			
			_dictionary[key] = defaultValue;
			return defaultValue;
		}
	}
}
