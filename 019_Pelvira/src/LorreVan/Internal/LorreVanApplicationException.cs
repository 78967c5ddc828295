/*
 * Defines the program's exception types under one abstract base, so callers can catch them
 * together. Each concrete type puts a fixed Russian text in front of the caller's message.
 */
using System;

namespace LorreVan.Internal
{
	[Serializable]
	public abstract class LorreVanApplicationException : Exception
	{
		protected LorreVanApplicationException()
		{
		}

		protected LorreVanApplicationException(string message) : base(message)
		{
		}

		protected LorreVanApplicationException(string message, Exception innerException) : base(message, innerException)
		{
		}

	}

	[Serializable]
	public class ClassMapCheckException : LorreVanApplicationException
	{
		private static string ErrorMessage()
		{
			return string.Format("Карта сопоставлений классов Base классам Ifc составлена с ошибками.");
		}

		public ClassMapCheckException() { }
		/// <summary>
		/// The caller's text is joined straight after the fixed prefix with no separator, so the
		/// caller must supply its own leading space or punctuation.
		/// </summary>
		public ClassMapCheckException(string message) : base(ErrorMessage() + message) { }
		public ClassMapCheckException(string message, Exception innerException) : base(ErrorMessage() + message, innerException) { }
	}

	[Serializable]
	public class ObjectCreationException : LorreVanApplicationException
	{
		private static string ErrorMessage(Type Type)
		{
			// Only the simple type name is used, so typeof(LineWall) gives a prefix ending in
			// "LineWall. ", whose trailing space separates it from the appended message.
			return string.Format("Произошла ошибка при создании экземпляра класса {0}. ", Type.Name);
		}

		public ObjectCreationException(Type baseType)
		{
		}

		public ObjectCreationException(Type baseType, string message) : base(ErrorMessage(baseType) + message) { }
		public ObjectCreationException(Type baseType, string message, Exception innerException) : base(ErrorMessage(baseType) + message, innerException) { }
	}
}
