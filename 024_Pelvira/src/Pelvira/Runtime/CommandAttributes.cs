using System;

namespace Pelvira.Runtime
{
	/// <summary>
	/// Метод - команда, вызываемая по имени из командной строки
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class CommandMethodAttribute : Attribute, ICommandLineCallable
	{
		public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

		public CommandMethodAttribute(string globalName, CommandFlags flags)
		{
			GlobalName = globalName;
			Flags = flags;
		}

		public Type ContextMenuExtensionType { get; set; }
		public CommandFlags Flags { get; private set; }
		public string GlobalName { get; private set; }
		public string GroupName { get; set; }
		public string HelpFileName { get; set; }
		public string HelpTopic { get; set; }
		public string LocalizedNameId { get; set; }
	}

	/// <summary>
	/// Класс, методы которого отмечены CommandMethodAttribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ContainsCommandsAttribute : Attribute
	{
	}

	/// <summary>
	/// Класс сборки с командами
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class CommandClassAttribute : Attribute
	{
		public CommandClassAttribute(Type type)
		{
			Type = type;
		}

		public Type Type { get; private set; }
	}

	/// <summary>
	/// Пользовательский объект: идентификатор класса, имя и название
	/// </summary>
	public class CustomEntityAttribute : McImplementationAttribute
	{
		public CustomEntityAttribute(string classId, string uiName, string caption)
			: base(classId, uiName, caption)
		{
		}

		public CustomEntityAttribute(int majorVersion, string classId, string uiName, string caption)
			: this(classId, uiName, caption)
		{
			_MajorVersion = majorVersion;
		}

		/// <summary>The class id alone: the name and the caption are given as HandleName and RegisteredName.</summary>
		public CustomEntityAttribute(string classId)
			: base(classId, null, null)
		{
		}

		/// <summary>The name of the class in the drawing (the database name).</summary>
		public string HandleName { get { return _databaseName; } set { _databaseName = value; } }

		/// <summary>The localized name of the class, or the resource that gives it.</summary>
		public string RegisteredName { get { return _localName; } set { _localName = value; } }
	}

	/// <summary>
	/// Устаревший пользовательский объект, оставленный для чтения старых документов
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ObsoleteEntityAttribute : Attribute
	{
	}

	/// <summary>
	/// An obsolete object that turns itself into the object of the current version as it is read;
	/// null when it cannot.
	/// </summary>
	public interface IMcConvertableToNewVersion
	{
		Pelvira.DatabaseServices.McEntity ConvertToNewVersion();
	}

	public delegate void CommandDelegate();

	public delegate bool IsCmdEnabledDelegate();
}
