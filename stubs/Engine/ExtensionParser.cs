// Stand-in for the engine's script parser behind McParser (ParserProvider): it runs scripts of
// assignments and expressions ("a = 2*(b + 1); q.width = max(a, 3)") over named values, with
// numbers, strings, + - * / ^, parentheses and functions, and raises McParser's events (a value
// found, a name not found, an assignment, a custom function, a syntax error); and the native
// interface of McScriptObject. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Pelvira.Geometry;

/// <summary>
/// Evaluates scripts by recursive descent over one script string and cursor that all the parsing
/// methods share. ExecuteScript saves and restores that pair around each run, so a script run from
/// an event handler does not disturb the one that called it. Operator precedence comes from the
/// call chain Expression, Term, Power, Unary and Primary. A ScriptError unwinds to ExecuteScript,
/// which returns false.
/// </summary>
internal struct ParserProvider { }

internal unsafe partial class Module1
{
	internal static void* DeleteParserProvider(ParserProvider* provider, uint flags)
	{
		return provider;
	}
}

namespace Pelvira.Objects
{
	public partial class McParser
	{
		private readonly Dictionary<string, object> m_variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private string m_script;
		private int m_pos;

		internal EventHandler<ParserVariableAssignEventArgs> m_pVariableAssignDelegate;
		internal EventHandler<ParserCalcCustomFunctionEventArgs> m_pCalcCustomFunctionDelegate;

		public event EventHandler<ParserVariableAssignEventArgs> VariableAssign
		{
			add { m_pVariableAssignDelegate += value; }
			remove { m_pVariableAssignDelegate -= value; }
		}

		public event EventHandler<ParserCalcCustomFunctionEventArgs> CalcCustomFunction
		{
			add { m_pCalcCustomFunctionDelegate += value; }
			remove { m_pCalcCustomFunctionDelegate -= value; }
		}

		public void SetVariableValue(string variableName, object value)
		{
			m_variables[variableName] = value;
		}

		public object GetVariableValue(string variableName)
		{
			object value;
			return m_variables.TryGetValue(variableName, out value) ? value : null;
		}

		public bool GetRealVariableValue(string variableName, out double value)
		{
			object v = GetVariableValue(variableName);
			if (v is double || v is int || v is float || v is long || v is decimal)
			{
				value = Convert.ToDouble(v, CultureInfo.InvariantCulture);
				return true;
			}
			value = 0.0;
			return false;
		}

		public bool GetPointVariableValue(string variableName, out Point3d value)
		{
			object v = GetVariableValue(variableName);
			value = v is Point3d ? (Point3d)v : default(Point3d);
			return v is Point3d;
		}

		public bool GetVectorVariableValue(string variableName, out Vector3d value)
		{
			object v = GetVariableValue(variableName);
			value = v is Vector3d ? (Vector3d)v : default(Vector3d);
			return v is Vector3d;
		}

		/// <summary>
		/// The script with every name oldName, or name qualified by it (oldName.x), renamed to
		/// newName; strings are left as they are.
		/// </summary>
		public string ReplaceName(string script, string oldName, string newName, bool ignoreCase)
		{
			if (string.IsNullOrEmpty(script) || string.IsNullOrEmpty(oldName))
				return script;
			StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < script.Length)
			{
				char c = script[i];
				if (c == '"')
				{
					int end = script.IndexOf('"', i + 1);
					end = end < 0 ? script.Length : end + 1;
					sb.Append(script, i, end - i);
					i = end;
				}
				else if (IsNameStart(c))
				{
					int start = i;
					while (i < script.Length && (IsNamePart(script[i]) || script[i] == '.'))
						i++;
					string name = script.Substring(start, i - start);
					if (string.Equals(name, oldName, cmp))
						name = newName;
					else if (name.Length > oldName.Length && name[oldName.Length] == '.' && name.StartsWith(oldName, cmp))
						name = newName + name.Substring(oldName.Length);
					sb.Append(name);
				}
				else
				{
					sb.Append(c);
					i++;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Runs the script: statements split by ';' or line ends, each an assignment "name = expr"
		/// or an expression. False on a syntax error or a name that nobody could give a value. A
		/// handler of a name not found may run another script meanwhile: the script being run is
		/// taken up again where it was.
		/// </summary>
		public bool ExecuteScript(string script)
		{
			string outerScript = m_script;
			int outerPos = m_pos;
			m_script = script ?? string.Empty;
			m_pos = 0;
			try
			{
				while (true)
				{
					SkipSeparators();
					if (m_pos >= m_script.Length)
						return true;
					RunStatement();
				}
			}
			catch (ScriptError e)
			{
				if (e.Message.Length != 0 && m_pSyntaxErrorDelegate != null)
					m_pSyntaxErrorDelegate(this, new ParserSyntaxErrorEventArgs(e.Message, e.Position));
				return false;
			}
			finally
			{
				m_script = outerScript;
				m_pos = outerPos;
			}
		}

		private sealed class ScriptError : Exception
		{
			internal readonly int Position;
			internal ScriptError(string message, int position) : base(message) { Position = position; }
		}

		private static bool IsNameStart(char c) { return char.IsLetter(c) || c == '_'; }
		private static bool IsNamePart(char c) { return char.IsLetterOrDigit(c) || c == '_'; }

		private void SkipSpaces()
		{
			while (m_pos < m_script.Length && (m_script[m_pos] == ' ' || m_script[m_pos] == '\t' || m_script[m_pos] == '\r'))
				m_pos++;
		}

		private void SkipSeparators()
		{
			while (m_pos < m_script.Length && (char.IsWhiteSpace(m_script[m_pos]) || m_script[m_pos] == ';'))
				m_pos++;
		}

		private bool Take(char c)
		{
			SkipSpaces();
			if (m_pos < m_script.Length && m_script[m_pos] == c)
			{
				m_pos++;
				return true;
			}
			return false;
		}

		private string ReadName()
		{
			int start = m_pos;
			while (m_pos < m_script.Length && (IsNamePart(m_script[m_pos]) || m_script[m_pos] == '.'))
				m_pos++;
			return m_script.Substring(start, m_pos - start);
		}

		private void RunStatement()
		{
			int start = m_pos;
			if (IsNameStart(m_script[m_pos]))
			{
				string name = ReadName();
				SkipSpaces();
				if (m_pos < m_script.Length && m_script[m_pos] == '=' && (m_pos + 1 >= m_script.Length || m_script[m_pos + 1] != '='))
				{
					m_pos++;
					object value = Expression();
					EndOfStatement();
					m_variables[name] = value;
					if (m_pVariableAssignDelegate != null)
						m_pVariableAssignDelegate(this, new ParserVariableAssignEventArgs(name, value));
					return;
				}
				m_pos = start;
			}
			Expression();
			EndOfStatement();
		}

		private void EndOfStatement()
		{
			SkipSpaces();
			if (m_pos < m_script.Length && m_script[m_pos] != ';' && m_script[m_pos] != '\n')
				throw new ScriptError("unexpected '" + m_script[m_pos] + "'", m_pos);
		}

		private object Expression()
		{
			object left = Term();
			while (true)
			{
				if (Take('+'))
				{
					object right = Term();
					left = left is string || right is string ? (object)(Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture)) : Number(left) + Number(right);
				}
				else if (Take('-'))
					left = Number(left) - Number(Term());
				else
					return left;
			}
		}

		private object Term()
		{
			object left = Power();
			while (true)
			{
				if (Take('*'))
					left = Number(left) * Number(Power());
				else if (Take('/'))
					left = Number(left) / Number(Power());
				else
					return left;
			}
		}

		private object Power()
		{
			object left = Unary();
			return Take('^') ? Math.Pow(Number(left), Number(Power())) : left;
		}

		private object Unary()
		{
			if (Take('-'))
				return -Number(Unary());
			if (Take('+'))
				return Number(Unary());
			return Primary();
		}

		private double Number(object value)
		{
			if (value is double)
				return (double)value;
			if (value is IConvertible && !(value is string))
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			throw new ScriptError("a number is expected", m_pos);
		}

		private object Primary()
		{
			SkipSpaces();
			if (m_pos >= m_script.Length)
				throw new ScriptError("an expression is expected", m_pos);
			int start = m_pos;
			char c = m_script[m_pos];
			if (Take('('))
			{
				object value = Expression();
				if (!Take(')'))
					throw new ScriptError("')' is expected", m_pos);
				return value;
			}
			if (c == '"')
			{
				int end = m_script.IndexOf('"', m_pos + 1);
				if (end < 0)
					throw new ScriptError("the string is not closed", m_pos);
				m_pos = end + 1;
				return m_script.Substring(start + 1, end - start - 1);
			}
			if (char.IsDigit(c) || c == '.')
			{
				while (m_pos < m_script.Length && (char.IsDigit(m_script[m_pos]) || m_script[m_pos] == '.'))
					m_pos++;
				if (m_pos < m_script.Length && (m_script[m_pos] == 'e' || m_script[m_pos] == 'E'))
				{
					m_pos++;
					if (m_pos < m_script.Length && (m_script[m_pos] == '+' || m_script[m_pos] == '-'))
						m_pos++;
					while (m_pos < m_script.Length && char.IsDigit(m_script[m_pos]))
						m_pos++;
				}
				double number;
				if (!double.TryParse(m_script.Substring(start, m_pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					throw new ScriptError("a wrong number", start);
				return number;
			}
			if (!IsNameStart(c))
				throw new ScriptError("unexpected '" + c + "'", m_pos);
			string name = ReadName();
			if (Take('('))
				return Call(name, start);
			return Variable(name, start);
		}

		private object Variable(string name, int position)
		{
			object value;
			if (m_variables.TryGetValue(name, out value))
			{
				if (m_pVariableFoundDelegate != null)
				{
					ParserVariableFoundEventArgs e = new ParserVariableFoundEventArgs(name, value, null);
					m_pVariableFoundDelegate(this, e);
					value = e.VariableValue;
				}
				return value;
			}
			if (m_pVariableNotFoundDelegate != null)
			{
				ParserVariableNotFoundEventArgs e = new ParserVariableNotFoundEventArgs(name, position);
				m_pVariableNotFoundDelegate(this, e);
				if (e.VariableValue != null)
					return e.VariableValue;
			}
			throw new ScriptError("unknown name " + name, position);
		}

		private object Call(string name, int position)
		{
			List<object> args = new List<object>();
			if (!Take(')'))
			{
				do
					args.Add(Expression());
				while (Take(','));
				if (!Take(')'))
					throw new ScriptError("')' is expected", m_pos);
			}
			switch (name.ToLowerInvariant())
			{
				case "sin": return Math.Sin(Number(args[0]));
				case "cos": return Math.Cos(Number(args[0]));
				case "tan": return Math.Tan(Number(args[0]));
				case "atan": return Math.Atan(Number(args[0]));
				case "sqrt": return Math.Sqrt(Number(args[0]));
				case "abs": return Math.Abs(Number(args[0]));
				case "round": return Math.Round(Number(args[0]));
				case "min": return Math.Min(Number(args[0]), Number(args[1]));
				case "max": return Math.Max(Number(args[0]), Number(args[1]));
			}
			if (m_pCalcCustomFunctionDelegate != null)
			{
				// The engine's custom functions take their arguments as ExValues; these have no
				// collection outside a parametric object, so the handler gets none.
				ParserCalcCustomFunctionEventArgs e = new ParserCalcCustomFunctionEventArgs(name, null, McObjectId.Null);
				m_pCalcCustomFunctionDelegate(this, e);
				if (e.Calculatable && e.Result != null)
					return e.Result.Value;
			}
			throw new ScriptError("unknown function " + name, position);
		}
	}
}

/// <summary>Native interface of a script object (a property source of the engine's scripts): in the stand-in, the object's own pointer.</summary>
internal struct IMcScriptObject { }

internal unsafe partial class ScriptObjectHandle
{
	internal ScriptObjectHandle(IUnknown* unknown) { Pointer = (IMcScriptObject*)unknown; }
	private void ReleaseHandle() { Pointer = null; }
}
