/*
 * Parses one script expression from text into a tree of Operation nodes and evaluates that tree
 * against a Context. The parsing constructor reads one operand (a name, number, quoted string or
 * bracketed group), then any postfix calls, field accesses, indexing or range, then at most one
 * binary operator, and parses the rest of the text recursively as its right side, giving a
 * right-leaning chain of links. Only a parse started with root true hands that chain to deicstra,
 * which rebuilds it by operator precedence and turns the root into a None wrapper around the
 * result. Process walks the tree, unwrapping SObject values and applying loose typing rules where
 * bools count as 1 or 0. ToString writes the tree back as text.
 */
namespace Renlelia.Scripting.Expressions
{
	using System;
	using System.Text.RegularExpressions;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using Operations = Renlelia.StatementProcessor.Operations;
	using NiL.JS.Core.TypeProxing;
	using FuncObject = NiL.JS.BaseLibrary.Function;

	/// <summary>
	/// Expression node for one operator: First and Second are its operands, Type picks the branch
	/// in Process, and operation keeps the operator text for ToString. The same class also serves
	/// as a name lookup (GetField with null First), a call, an index access, a unary Not or minus,
	/// and the None wrapper the root becomes after reordering.
	/// </summary>
	public sealed class Operation : Expression
	{
		/// <summary>
		/// Matches one operand after optional whitespace. Group 1 is either an identifier or number
		/// (decimal point or comma, digits optional on one side) with an optional leading '!', '+'
		/// or '-', or a double-quoted string with \\ and \" escapes, which takes no sign.
		/// ECMAScript mode keeps \w and \d to ASCII characters.
		/// </summary>
		private static readonly Regex valueRegex = new Regex(@"\s*([\!\+\-]?(?:(?:[_\$a-zA-Z][_\$\w]*)|(?:(?:\d+(?:[\.,]\d*)?)|(?:[\.,]\d+)))|(?:""(?:[^""\\]|(?:\\\\)|(?:\\""))*""))", RegexOptions.ECMAScript);
		/// <summary>
		/// Matches the start of a bracketed group when valueRegex fails: an optional sign or '!'
		/// before '(', or a '(' followed by an optional sign.
		/// </summary>
		private static readonly Regex otherValueRegex = new Regex(@"\s*(?:(?:[\!\+\-]?\()|(?:\([\+\-]?))", RegexOptions.ECMAScript);
		/// <summary>
		/// Tells names from numbers and strings in an operand already matched by valueRegex; a
		/// match at position 0 means the operand is a name.
		/// </summary>
		private static readonly Regex nameRegex = new Regex(@"\s*[_\$a-zA-Z][_\$\w]*", RegexOptions.ECMAScript);
		/// <summary>
		/// Operator text as written, such as "+" or "&lt;="; deicstra carries it into the nodes it
		/// builds, and ToString prints it only when Second is also set.
		/// </summary>
		private string operation;
		/// <summary>
		/// Left operand, or the only operand for None and Not; null for a bare-name GetField and
		/// for unary minus.
		/// </summary>
		public Expression First { get; private set; }
		/// <summary>
		/// Right operand; for GetField it holds the name as an ImmediateValue, for Call the
		/// argument Train and for GetElement the index expression.
		/// </summary>
		public Expression Second { get; private set; }
		/// <summary>
		/// Selects the branch in Process; its high nibble (Type &amp; 0xF0) is the precedence group
		/// deicstra compares.
		/// </summary>
		public Operations Type { get; private set; }

		/// <summary>
		/// Used by the object initializers in this class to assemble nodes directly without
		/// parsing; it passes 0 to the base as the source index.
		/// </summary>
		private Operation()
			: base(0)
		{

		}

		/// <summary>
		/// Parses a whole expression from the start of code as a root, so its operator chain is
		/// reordered by precedence; '[' indexing also uses this to parse the index text.
		/// </summary>
		public Operation(string code)
			: this(code, false, true, 0)
		{

		}

		/// <summary>
		/// Same as the public constructor but starts reading at index, so an expression inside a
		/// larger text is parsed in place and Code covers only the part consumed.
		/// </summary>
		internal Operation(string code, int index)
			: this(code, false, true, index)
		{

		}

		/// <summary>
		/// Rebuilds the chain made by the constructor, where each link holds an operand in First,
		/// an operator in Type and the rest of the chain in Second, into a tree ordered by
		/// precedence, using an operand stack and an operator stack. When Multiplication's group is
		/// above Addition's and both are above None's, a + b * c becomes a + (b * c): a and b are
		/// pushed, + stays pending while * arrives, c comes with the None link, and the reductions
		/// build b * c and then the sum.
		/// </summary>
		private static Expression deicstra(Operation op)
		{
			// Operand stack; operations and operatoins are always pushed and popped together so
			// each operator keeps its own text.
			var stack = new Stack<Expression>();
			var operations = new Stack<Operations>();
			var operatoins = new Stack<string>();
			var node = op.Second as Operation;
			// With one operator only (the next link is a None link) or no link at all there is
			// nothing to reorder, and returning op itself tells the caller to keep the node as it
			// is.
			if (node == null || node.Type == Operations.None)
				return op;
			operations.Push(op.Type);
			operatoins.Push(op.operation);
			stack.Push(op.First);
			while (node != null)
			{
				// Each link's operand is pushed before its operator is compared, so a reduction
				// can take it as the right-hand side.
				stack.Push(node.First);
				// Reduce the pending operator when it binds tighter than the incoming one, or when
				// both share a group and the incoming one carries a GetField bit, as long as the
				// pending operators allow it.
				while (operations.Count > 0 && (((int)operations.Peek() & 0xF0) > ((int)node.Type & 0xF0) ||
					(((int)operations.Peek() & 0xF0) == ((int)node.Type & 0xF0)) &&
						((node.Type & Operations.GetField) != 0)))
					stack.Push(new Operation { Type = operations.Pop(), operation = operatoins.Pop(), Second = stack.Pop(), First = stack.Pop() });
				// The None link ends the chain once its operand is pushed and the pending
				// operators that bind tighter are reduced.
				if (node.Type == Operations.None)
					break;
				operations.Push(node.Type);
				operatoins.Push(node.operation);
				// A right side that is not another link is the last operand; node then becomes
				// null and the loop ends.
				if (!(node.Second is Operation))
					stack.Push(node.Second);
				node = node.Second as Operation;
			}
			// Applies whatever is still pending until a single tree is left on the stack, which is
			// the result.
			while (stack.Count > 1)
				stack.Push(new Operation { Type = operations.Pop(), operation = operatoins.Pop(), Second = stack.Pop(), First = stack.Pop() });
			return stack.Peek();
		}

		/// <summary>
		/// Reads one operand at index, then its postfix calls, field accesses, indexing and range,
		/// then at most one binary operator whose right side is parsed recursively. onlyFirst skips
		/// everything after the operand, and root makes this call reorder the chain with deicstra.
		/// Text it cannot read throws ArgumentException; otherwise Code ends up as the consumed
		/// text from SourceCodeIndex.
		/// </summary>
		private Operation(string code, bool onlyFirst, bool root, int index)
			: base(index)
		{
			// The match must start exactly at index; leading whitespace is part of the match
			// because the pattern begins with \s*.
			Match m1 = valueRegex.Match(code, index);
			char modif = '\0';
			bool op = false;
			bool hasSecond = false;
			if (m1.Success && m1.Index == index)
			{
				string value = m1.Groups[1].Value;
				// A leading sign or '!' is stripped here and applied after the postfix loop, so
				// -a.b negates the field value and !f(x) negates the call result.
				if (value[0] == '-' || value[0] == '+' || value [0] == '!')
				{
					modif = value[0];
					value = value.Substring(1);
				}
				// Group 0 includes the leading whitespace, so index lands just past the operand.
				index += m1.Groups[0].Length;
				Match m2 = nameRegex.Match(value);
				// A name becomes a GetField with null First, which Process looks up in the
				// context; its Code is the bare name without sign or whitespace.
				if (m2.Success && m2.Index == 0)
					First = new Operation { First = null, Second = new ImmediateValue(value, m1.Groups[1].Index), Type = Operations.GetField, SourceCodeIndex = m1.Index, Code = value };
				else
				{
					double val = 0;
					// Three attempts: invariant culture, current culture, then with commas turned
					// into points. For "2,5" the invariant parse fails because NumberStyles.Float
					// allows no group separator, and the last attempt reads 2.5 if the current
					// culture did not.
					if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out val) ||
						double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out val) ||
						double.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out val))
					{
						First = new ImmediateValue(val, m1.Groups[1].Index);
					}
					else if (value[0] == '"')
					{
						// The quotes are dropped and \\ then \" are unescaped, in that order.
						First = new ImmediateValue(value.Substring(1, value.Length - 2).Replace(@"\\", @"\").Replace(@"\""", "\""), m1.Groups[1].Index);
					}
					else
						throw new ArgumentException("Invalid value format \"" + value + "\"");
				}
			}
			else
			{
				// Not a plain operand, so the only other start allowed is a bracketed group.
				m1 = otherValueRegex.Match(code, index);
				if (m1.Success && m1.Index == index)
				{
					string value = m1.Groups[0].Value;
					if (value[0] == '-' || value[0] == '+' || value[0] == '!')
					{
						modif = value[0];
						value = value.Substring(1);
						// The stripped sign occupies one character that value no longer counts, so
						// index moves past it here.
						index++;
					}
					// The group's expression starts after the opening bracket.
					int start = index + value.Length;
					// The inner expression is parsed with root false and stops at its ')' or ';',
					// and its Code length tells how far it reached. For "!(a+b)" at 0: start is 2,
					// the inner Code is "a+b", index becomes 5 and the ')' check below moves it to
					// 6, so Code is "!(a+b)".
					Expression expr = new Operation(code, false, false, start);
					index = start + expr.Code.Length;
					// A ';' straight after the inner expression marks a parenthesised sequence,
					// which is re-parsed as a Train from the bracket; index is then its closing one.
					if (index < code.Length && code[index] == ';')
					{
						expr = new Train(code, start - 1);
						index = start + expr.Code.Length - 2;
					}
					First = expr;
					// Skips whitespace after the group and consumes its ')' when one is there.
					if (code.Length > index)
					{
						while (char.IsWhiteSpace(code[index]))
							index++;
						if (code[index] == ')')
							index++;
					}
					Code = code.Substring(SourceCodeIndex, index - SourceCodeIndex);
				}
				else
					throw new ArgumentException("Invalid value format");
			}
			// Repeats while a postfix form (call, field, index, range) was read; a binary operator
			// or a terminator leaves op false and ends the loop.
			if (!onlyFirst)
				do
				{
					while (index < code.Length && char.IsWhiteSpace(code[index]))
						index++;
					op = false;
					// End of text, ';', ')' and ']' end this expression without consuming the
					// character, so an enclosing group, index or sequence can check it.
					if (index >= code.Length || code[index] == ';' || code[index] == ')' || code[index] == ']')
						break;
					// operation starts as the single character and is extended for two-character
					// comparisons.
					operation = code[index].ToString();
					switch (code[index])
					{
						// Binary operator cases leave index on the operator's last character; the
						// ++index after the loop steps past it before the right side is parsed.
						case '+':
							hasSecond = true;
							Type = Operations.Addition;
							break;
						case '-':
							hasSecond = true;
							Type = Operations.Subtraction;
							break;
						case '*':
							hasSecond = true;
							Type = Operations.Multiplication;
							break;
						case '/':
							hasSecond = true;
							Type = Operations.Division;
							break;
						case '^':
							hasSecond = true;
							Type = Operations.Degree;
							break;
						// Both & and && give And, and | and || give Or; operation keeps the single
						// character.
						case '&':
							if (code[index + 1] == '&')
								index++;
							hasSecond = true;
							Type = Operations.And;
							break;
						case '|':
							if (code[index + 1] == '|')
								index++;
							hasSecond = true;
							Type = Operations.Or;
							break;
						case '%':
							hasSecond = true;
							Type = Operations.Module;
							break;
						// For "x <= 3", index moves from '<' to '=', operation becomes "<=", and
						// the later ++index and whitespace skip land on '3'.
						case '<':
							hasSecond = true;
							if (code[index + 1] == '=')
							{
								index++;
								Type = Operations.LessOrEqual;
								operation += '=';
							}
							else
								Type = Operations.Less;
							break;
						case '>':
							hasSecond = true;
							if (code[index + 1] == '=')
							{
								index++;
								Type = Operations.MoreOrEqual;
								operation += '=';
							}
							else
								Type = Operations.More;
							break;
						// Here '!' must be followed by '='; any other character throws, since a
						// prefix '!' is only taken at the start of an operand.
						case '!':
							index++;
							operation += code[index];
							if (code[index] == '=')
								Type = Operations.NotEqual;
							else throw new ArgumentException("invalid operator \"" + operation + '\"');
							hasSecond = true;
							break;
						// Only '==' gives Equal; a single '=' throws with the two characters in
						// the message.
						case '=':
							hasSecond = true;
							if (code[index + 1] == '=')
							{
								index++;
								Type = Operations.Equal;
							}
							else
								throw new ArgumentException("invalid operator \"=" + code[index + 1] + '\"');
							break;
						// A call wraps the current First with the argument Train read from the '('
						// on, and index skips the Train's text; op stays true so a further call,
						// field or operator can follow, as in f(x).y.
						case '(':
							First = new Operation { First = First, Type = Operations.Call, Second = new Train(code, index) };
							op = true;
							index += (First as Operation).Second.Code.Length;
							(First as Operation).Code = (First as Operation).First.Code + (First as Operation).Second.Code;
							(First as Operation).SourceCodeIndex = First.SourceCodeIndex;
							operation = "";
							break;
						// The name after '.' may be an identifier or a quoted string, so names
						// that are not identifiers can be reached. continue in a do-while jumps to
						// the condition, and op is true, so the loop goes on.
						case '.':
							{
								index++;
								m1 = valueRegex.Match(code, index);
								var name = m1.Groups[0].Value.Trim();
								// The name must start with a letter or a quote; a signed or
								// numeric match throws here.
								if (!(char.IsLetter(name[0]) || name[0] == '"'))
									throw new ArgumentException("invalid field name " + name);
								if (name[0] == '"')
									name = name.Substring(1, name.Length - 2).Replace(@"\\", @"\").Replace(@"\""", "\"");
								First = new Operation { First = First, operation = ".", Second = new ImmediateValue(name, index), Type = Operations.GetField };
								index += m1.Groups[0].Value.Length;
								op = true;
								continue;
							}
						// The index text is parsed as a separate root expression from a substring,
						// which stops at ']' (or ';' or ')'); ']' must follow, or the index access
						// throws.
						case '[':
							index++;
							First = new Operation { First = First, Type = Operations.GetElement, Second = new Operation(code.Substring(index)) };
							op = true;
							index += (First as Operation).Second.Code.Length;
							operation = "";
							if (code[index] != ']')
								throw new ArgumentException("invalid last char of index operator");
							index++;
							break;
						// A range rewinds to where its left operand began, stepping back over
						// whitespace before ':' and then over the left operand's Code, and lets
						// Range reparse both ends; the left operand must already be an Operation.
						case ':':
							{
								if (!(First is Operation))
									throw new ArgumentException("Invalid range description");
								while (char.IsWhiteSpace(code[index - 1]))
									index--;
								index -= First.Code.Length;
								op = true;
								First = new Range(code, index);
								index += ((Range)First).Code.Length;
								continue;
							}
						// Any other character is rejected, with the rest of the text as the
						// message.
						default:
							throw new ArgumentException(code.Substring(index));
					}
				} while (op);
			// Unary minus becomes 0 - operand, since Subtraction treats a null First as 0; '+' is
			// dropped and '!' wraps a Not node. This runs before the binary operator's right side
			// is attached, so -a + b means (-a) + b.
			switch (modif)
			{
				case '-':
					First = new Operation { First = null, Second = First, Type = Operations.Subtraction, operation = "-" };
					break;
				case '!':
					First = new Operation { First = First, Type = Operations.Not };
					break;
				default:
					break;
			}
			if (hasSecond)
			{
				while (++index < code.Length && char.IsWhiteSpace(code[index]));
				if (index == code.Length)
					throw new ArgumentException("unexpected end of line");
				// The right side is parsed with root false, so it stays a chain of links for the
				// root's deicstra to reorder in one pass.
				Second = new Operation(code, false, false, index);
				index += Second.Code.Length;
				// When deicstra returns a new tree, this node turns into a None wrapper around it,
				// so Process on the root evaluates the reordered tree and Code still covers the
				// whole text.
				if (root)
				{
					var t = deicstra(this);
					if (!ReferenceEquals(t, this))
					{
						First = t;
						Second = null;
						Type = Operations.None;
					}
				}
			}
			// Code is the exact text consumed, from SourceCodeIndex up to index, including the
			// right side.
			Code = code.Substring(SourceCodeIndex, index - SourceCodeIndex);
		}

		/// <summary>
		/// Evaluates the node recursively against context. Branches first strip nested SObject
		/// values and take the first element of SObject arrays; where a branch returns a bool, int,
		/// float, double or string it relies on SObject's implicit conversion from that type.
		/// </summary>
		public override SObject Process(Context context)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			switch (Type)
			{
				case Operations.None:
					// A None node only forwards to First, which is how the reordered root is
					// evaluated.
					return First.Process(context);

				// First yields the callee; Second, the argument Train, is expected to evaluate to
				// an SObject array.
				case Operations.Call:
					{
						var tmp = First.Process(context);
						// Script functions receive that SObject array as it is, or null when there
						// is no argument node.
						if (tmp.Value is Function)
							return (tmp.Value as Function).Invoke(Second == null ? null : Second.Process(context).Value as SObject[]);
						else if (tmp.Value is FuncObject)
						{
							// Functions from NiL.JS get a JS Arguments object: each value is
							// proxied with TypeProxy.Proxy, an argument holding a .NET array is
							// spread into one entry per element, and length is set from the
							// counter.
							var args = new NiL.JS.Core.Arguments();
							if (Second != null)
							{
								var scargs = Second.Process(context).Value as SObject[];
								int j = 0;
								for (int i = 0; i < scargs.Length; i++)
								{
									object tval = scargs[i].Value;
									if (tval is Array)
									{
										var arr = tval as SObject[];
										for (int ii = 0; ii < arr.Length; ii++)
										{
											args[j] = TypeProxy.Proxy(arr[ii].Value);
											j++;
										}
									}
									else
										args[j] = TypeProxy.Proxy(tval);
									j++;
								}
								args["length"] = j;
							}
							// The JS result's Value is wrapped in a new SObject for the script.
							return new SObject((tmp.Value as FuncObject).Invoke(args).Value);
						}
						else
							throw new InvalidOperationException("Can't call instance of \"" + tmp.Value.GetType() + '\"');
					}

				// Indexing works on strings and object arrays; any other value throws
				// ArgumentException.
				case Operations.GetElement:
					{
						if (First == null)
							throw new ArgumentException("Can't get array element from null");
						var pval = First.Process(context).Value;
						// Strips nested SObject wrappers so the checks below see the underlying
						// string or array.
						while (pval is SObject)
							pval = (pval as SObject).Value;
						string ps;
						// String indexing reads the index's text as a double and truncates it, so
						// "abc"[1.7] gives "b" as a one-character string; an index out of range
						// throws from the string indexer.
						if (pval is string)
							return (ps = (string)pval)[(int)double.Parse(Second.Process(context).Value.ToString())].ToString();
						// SObject[] also passes this check through array covariance, so script
						// arrays are indexed here.
						if (pval is object[])
						{
							// Index conversion: true gives 1, false 0, a double such as 2.9
							// truncates to 2, an int is used as is, and anything else is parsed
							// from its text, with 0 when that fails.
							int index = 0;
							var ev = Second.Process(context);
							if (ev.Value is bool)
								index = (bool)ev.Value ? 1 : 0;
							else if (ev.Value is double)
								index = (int)(double)ev.Value;
							else if (ev.Value is int)
								index = (int)ev.Value;
							else
							{
								double val = 0;
								double.TryParse(ev.Value.ToString(), out val);
								index = (int)val;
							}
							// The element is wrapped in a new SObject whatever its type.
							return new SObject((pval as object[])[index]);
						}
                        throw new ArgumentException(pval + " is not array");
					}

				// A bare name is looked up in the context; a name after '.' is looked up on the
				// evaluated left side. A missing entity yields an empty SObject instead of null.
				case Operations.GetField:
					{
						if (First == null)
							return context.GetEntity((string)Second.Process(context).Value, false) ?? new SObject();
						var field = First.Process(context).GetEntity((string)Second.Process(context).Value);
						return field ?? new SObject();
					}

				// Numbers add with C# promotion, bools counting as 1 or 0: true + 2 gives int 3
				// and 1 + 2.5 gives double 3.5. Any pair the numeric branches do not cover, such
				// as a string on either side, falls through to the text rules below.
				case Operations.Addition:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						// Unwrapping alternates between an SObject's Value and an SObject array's
						// first element until neither is left; every binary branch opens with the
						// same loops.
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return ((bool)val1 ? 1 : 0) + ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return ((bool)val1 ? 1 : 0) + (int)val2;
							if (val2 is float)
								return ((bool)val1 ? 1 : 0) + (float)val2;
							if (val2 is double)
								return ((bool)val1 ? 1 : 0) + (double)val2;
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return (int)val1 + ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (int)val1 + (int)val2;
							if (val2 is float)
								return (int)val1 + (float)val2;
							if (val2 is double)
								return (int)val1 + (double)val2;
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return (float)val1 + ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (float)val1 + (int)val2;
							if (val2 is float)
								return (float)val1 + (float)val2;
							if (val2 is double)
								return (float)val1 + (double)val2;
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return (double)val1 + ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (double)val1 + (int)val2;
							if (val2 is float)
								return (double)val1 + (float)val2;
							if (val2 is double)
								return (double)val1 + (double)val2;
						}
						// The text rules work on the operands' SObject text; if either parses as
						// RTF, the other is made plain RTF, the two are joined and the RTF text is
						// returned.
						var v1 = (e1 ?? "undefined").ToString();
						var node1 = Pelvira.Text.RTF.Node.Parse(v1, true);
						var v2 = (e2 ?? "undefined").ToString();
						var node2 = Pelvira.Text.RTF.Node.Parse(v2, true);
						if (!(node1 == null && node2 == null))
						{
							if (node1 == null)
								node1 = Pelvira.Text.RTF.Node.ParsePlain(v1);
							if (node2 == null)
								node2 = Pelvira.Text.RTF.Node.ParsePlain(v2);
							node1.Append(node2);
							return node1.ToString();
						}
						var d1 = Pelvira.Util.ToDoubleEx(v1, double.NaN);
						if (!double.IsNaN(d1))
						{
							var d2 = Pelvira.Util.ToDoubleEx(v2, double.NaN);
							if (!double.IsNaN(d2))
								return d1 + d2;
						}
						// The last resort is plain concatenation of the two texts.
						return v1 + v2;
					}

				// A null First counts as 0, which is how unary minus is built: -x with x = 5 gives
				// int -5. The numeric rules match Addition's; any other pair gives NaN.
				case Operations.Subtraction:
					{
						var e1 = First == null ? new SObject() { Value = 0 }: First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return ((bool)val1 ? 1 : 0) - ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return ((bool)val1 ? 1 : 0) - (int)val2;
							if (val2 is float)
								return ((bool)val1 ? 1 : 0) - (float)val2;
							if (val2 is double)
								return ((bool)val1 ? 1 : 0) - (double)val2;
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return (int)val1 - ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (int)val1 - (int)val2;
							if (val2 is float)
								return (int)val1 - (float)val2;
							if (val2 is double)
								return (int)val1 - (double)val2;
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return (float)val1 - ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (float)val1 - (int)val2;
							if (val2 is float)
								return (float)val1 - (float)val2;
							if (val2 is double)
								return (float)val1 - (double)val2;
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return (double)val1 - ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (double)val1 - (int)val2;
							if (val2 is float)
								return (double)val1 - (float)val2;
							if (val2 is double)
								return (double)val1 - (double)val2;
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return double.NaN;
							if (val2 is int)
								return double.NaN;
							if (val2 is float)
								return double.NaN;
						}
						return double.NaN;
					}

				// Same typing as Subtraction: true * 4.5 gives 4.5, and any non-numeric pair gives
				// NaN.
				case Operations.Multiplication:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return ((bool)val1 ? 1 : 0) * ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return ((bool)val1 ? 1 : 0) * (int)val2;
							if (val2 is float)
								return ((bool)val1 ? 1 : 0) * (float)val2;
							if (val2 is double)
								return ((bool)val1 ? 1 : 0) * (double)val2;
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return (int)val1 * ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (int)val1 * (int)val2;
							if (val2 is float)
								return (int)val1 * (float)val2;
							if (val2 is double)
								return (int)val1 * (double)val2;
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return (float)val1 * ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (float)val1 * (int)val2;
							if (val2 is float)
								return (float)val1 * (float)val2;
							if (val2 is double)
								return (float)val1 * (double)val2;
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return (double)val1 * ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (double)val1 * (int)val2;
							if (val2 is float)
								return (double)val1 * (float)val2;
							if (val2 is double)
								return (double)val1 * (double)val2;
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return double.NaN;
							if (val2 is int)
								return double.NaN;
							if (val2 is float)
								return double.NaN;
						}
						return double.NaN;
					}

				// Two ints, or an int and a bool, divide as integers, so 7 / 2 gives 3 and a zero
				// int divisor throws DivideByZeroException; with a float or double involved 7 /
				// 2.0 gives 3.5 and a zero divisor gives infinity or NaN.
				case Operations.Division:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return ((bool)val1 ? 1 : 0) / ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return ((bool)val1 ? 1 : 0) / (int)val2;
							if (val2 is float)
								return ((bool)val1 ? 1 : 0) / (float)val2;
							if (val2 is double)
								return ((bool)val1 ? 1 : 0) / (double)val2;
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return (int)val1 / ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (int)val1 / (int)val2;
							if (val2 is float)
								return (int)val1 / (float)val2;
							if (val2 is double)
								return (int)val1 / (double)val2;
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return (float)val1 / ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (float)val1 / (int)val2;
							if (val2 is float)
								return (float)val1 / (float)val2;
							if (val2 is double)
								return (float)val1 / (double)val2;
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return (double)val1 / ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (double)val1 / (int)val2;
							if (val2 is float)
								return (double)val1 / (float)val2;
							if (val2 is double)
								return (double)val1 / (double)val2;
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return double.NaN;
							if (val2 is int)
								return double.NaN;
							if (val2 is float)
								return double.NaN;
						}
						return double.NaN;
					}

				// Math.Pow always returns a double: 2 ^ 10 gives 1024.0 and true ^ 0 gives 1.0;
				// non-numeric pairs give NaN.
				case Operations.Degree:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return Math.Pow((bool)val1 ? 1 : 0, (bool)val2 ? 1 : 0);
							if (val2 is int)
								return Math.Pow((bool)val1 ? 1 : 0, (int)val2);
							if (val2 is float)
								return Math.Pow((bool)val1 ? 1 : 0, (float)val2);
							if (val2 is double)
								return Math.Pow((bool)val1 ? 1 : 0, (double)val2);
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return Math.Pow((int)val1, (bool)val2 ? 1 : 0);
							if (val2 is int)
								return Math.Pow((int)val1, (int)val2);
							if (val2 is float)
								return Math.Pow((int)val1, (float)val2);
							if (val2 is double)
								return Math.Pow((int)val1, (double)val2);
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return Math.Pow((float)val1, (bool)val2 ? 1 : 0);
							if (val2 is int)
								return Math.Pow((float)val1, (int)val2);
							if (val2 is float)
								return Math.Pow((float)val1, (float)val2);
							if (val2 is double)
								return Math.Pow((float)val1, (double)val2);
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return Math.Pow((double)val1, (bool)val2 ? 1 : 0);
							if (val2 is int)
								return Math.Pow((double)val1, (int)val2);
							if (val2 is float)
								return Math.Pow((double)val1, (float)val2);
							if (val2 is double)
								return Math.Pow((double)val1, (double)val2);
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return double.NaN;
							if (val2 is int)
								return double.NaN;
							if (val2 is float)
								return double.NaN;
						}
						return double.NaN;
					}
				// Numeric pairs compare as numbers with bools as 1 or 0; a string against a number
				// is false; other pairs, such as two strings, compare their text, so "apple" <
				// "banana" is true.
				case Operations.Less:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return ((bool)val1 ? 1 : 0) < ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return ((bool)val1 ? 1 : 0) < (int)val2;
							if (val2 is float)
								return ((bool)val1 ? 1 : 0) < (float)val2;
							if (val2 is double)
								return ((bool)val1 ? 1 : 0) < (double)val2;
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return (int)val1 < ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (int)val1 < (int)val2;
							if (val2 is float)
								return (int)val1 < (float)val2;
							if (val2 is double)
								return (int)val1 < (double)val2;
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return (float)val1 < ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (float)val1 < (int)val2;
							if (val2 is float)
								return (float)val1 < (float)val2;
							if (val2 is double)
								return (float)val1 < (double)val2;
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return (double)val1 < ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (double)val1 < (int)val2;
							if (val2 is float)
								return (double)val1 < (float)val2;
							if (val2 is double)
								return (double)val1 < (double)val2;
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return false;
							if (val2 is int)
								return false;
							if (val2 is float)
								return false;
							if (val2 is double)
								return false;
						}
						// string.Compare with two arguments orders by the current culture.
						return string.Compare(val1.ToString(), val2.ToString()) < 0;
					}
				// Mirror of Less: numbers by value, a string against a number false, other pairs
				// by text order.
				case Operations.More:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return ((bool)val1 ? 1 : 0) > ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return ((bool)val1 ? 1 : 0) > (int)val2;
							if (val2 is float)
								return ((bool)val1 ? 1 : 0) > (float)val2;
							if (val2 is double)
								return ((bool)val1 ? 1 : 0) > (double)val2;
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return (int)val1 > ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (int)val1 > (int)val2;
							if (val2 is float)
								return (int)val1 > (float)val2;
							if (val2 is double)
								return (int)val1 > (double)val2;
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return (float)val1 > ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (float)val1 > (int)val2;
							if (val2 is float)
								return (float)val1 > (float)val2;
							if (val2 is double)
								return (float)val1 > (double)val2;
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return (double)val1 > ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (double)val1 > (int)val2;
							if (val2 is float)
								return (double)val1 > (float)val2;
							if (val2 is double)
								return (double)val1 > (double)val2;
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return false;
							if (val2 is int)
								return false;
							if (val2 is float)
								return false;
							if (val2 is double)
								return false;
						}
						return string.Compare(val1.ToString(), val2.ToString()) > 0;
					}
				// Numbers compare across types, so 1 != 1.0 is false and true != 1 is false; a
				// string against a number is always unequal; other pairs, such as two strings,
				// differ when their text differs.
				case Operations.NotEqual:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return !(((bool)val1 ? 1 : 0) == ((bool)val2 ? 1 : 0));
							if (val2 is int)
								return !(((bool)val1 ? 1 : 0) == (int)val2);
							if (val2 is float)
								return !(((bool)val1 ? 1 : 0) == (float)val2);
							if (val2 is double)
								return !(((bool)val1 ? 1 : 0) == (double)val2);
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return !((int)val1 == ((bool)val2 ? 1 : 0));
							if (val2 is int)
								return !((int)val1 == (int)val2);
							if (val2 is float)
								return !((int)val1 == (float)val2);
							if (val2 is double)
								return !((int)val1 == (double)val2);
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return !((float)val1 == ((bool)val2 ? 1 : 0));
							if (val2 is int)
								return !((float)val1 == (int)val2);
							if (val2 is float)
								return !((float)val1 == (float)val2);
							if (val2 is double)
								return !((float)val1 == (double)val2);
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return !((double)val1 == ((bool)val2 ? 1 : 0));
							if (val2 is int)
								return !((double)val1 == (int)val2);
							if (val2 is float)
								return !((double)val1 == (float)val2);
							if (val2 is double)
								return !((double)val1 == (double)val2);
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return true;
							if (val2 is int)
								return true;
							if (val2 is float)
								return true;
							if (val2 is double)
								return true;
						}
						return string.Compare(val1.ToString(), val2.ToString()) != 0;
					}
				// Numbers compare as in Less; a string against a number is false, and other pairs
				// fall back to their text.
				case Operations.LessOrEqual:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return ((bool)val1 ? 1 : 0) <= ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return ((bool)val1 ? 1 : 0) <= (int)val2;
							if (val2 is float)
								return ((bool)val1 ? 1 : 0) <= (float)val2;
							if (val2 is double)
								return ((bool)val1 ? 1 : 0) <= (double)val2;
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return (int)val1 <= ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (int)val1 <= (int)val2;
							if (val2 is float)
								return (int)val1 <= (float)val2;
							if (val2 is double)
								return (int)val1 <= (double)val2;
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return (float)val1 <= ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (float)val1 <= (int)val2;
							if (val2 is float)
								return (float)val1 <= (float)val2;
							if (val2 is double)
								return (float)val1 <= (double)val2;
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return (double)val1 <= ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (double)val1 <= (int)val2;
							if (val2 is float)
								return (double)val1 <= (float)val2;
							if (val2 is double)
								return (double)val1 <= (double)val2;
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return false;
							if (val2 is int)
								return false;
							if (val2 is float)
								return false;
							if (val2 is double)
								return false;
						}
						return !(string.Compare(val1.ToString(), val2.ToString()) == 1);
					}
				// Same pattern as LessOrEqual; the text fallback accepts equal texts, so "b" >=
				// "b" is true.
				case Operations.MoreOrEqual:
					{
						var e1 = First.Process(context);
						var e2 = Second.Process(context);
						var val1 = e1.Value;
						var val2 = e2.Value;
						while (val1 is SObject || val1 is SObject[])
						{
							if (val1 is SObject)
								val1 = (val1 as SObject).Value;
							else
								val1 = (val1 as SObject[])[0];
						}
						while (val2 is SObject || val2 is SObject[])
						{
							if (val2 is SObject)
								val2 = (val2 as SObject).Value;
							else
								val2 = (val2 as SObject[])[0];
						}
						if (val1 is bool)
						{
							if (val2 is bool)
								return ((bool)val1 ? 1 : 0) >= ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return ((bool)val1 ? 1 : 0) >= (int)val2;
							if (val2 is float)
								return ((bool)val1 ? 1 : 0) >= (float)val2;
							if (val2 is double)
								return ((bool)val1 ? 1 : 0) >= (double)val2;
						}
						else if (val1 is int)
						{
							if (val2 is bool)
								return (int)val1 >= ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (int)val1 >= (int)val2;
							if (val2 is float)
								return (int)val1 >= (float)val2;
							if (val2 is double)
								return (int)val1 >= (double)val2;
						}
						else if (val1 is float)
						{
							if (val2 is bool)
								return (float)val1 >= ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (float)val1 >= (int)val2;
							if (val2 is float)
								return (float)val1 >= (float)val2;
							if (val2 is double)
								return (float)val1 >= (double)val2;
						}
						else if (val1 is double)
						{
							if (val2 is bool)
								return (double)val1 >= ((bool)val2 ? 1 : 0);
							if (val2 is int)
								return (double)val1 >= (int)val2;
							if (val2 is float)
								return (double)val1 >= (float)val2;
							if (val2 is double)
								return (double)val1 >= (double)val2;
						}
						else if (val1 is string)
						{
							if (val2 is bool)
								return false;
							if (val2 is int)
								return false;
							if (val2 is float)
								return false;
							if (val2 is double)
								return false;
						}
						return string.Compare(val1.ToString(), val2.ToString()) >= 0;
					}

				// Uses only First, which the parser sets for a '!' prefix and which And and Or
				// reuse to turn each operand into a truth value.
				case Operations.Not:
					{
						var val = First.Process(context).Value;
						while (val is SObject || val is SObject[])
						{
							if (val is SObject)
								val = (val as SObject).Value;
							else
								val = (val as SObject[])[0];
						}
						// Numbers are falsy when zero and null is falsy, and so is an empty string.
						if (val is bool)
							return !(bool)val;
						if (val is int)
							return (int)val == 0;
						if (val is float)
							return (float)val == 0;
						if (val is double)
							return (double)val == 0;
						if (val is string)
							return string.IsNullOrEmpty((string)val);
						// Any other non-null value counts as true, so Not returns false for it.
						return val == null;
					}
				// Equality is NotEqual negated; And and Or take each operand as true or false by
				// the rules of Not; the remainder takes numbers (true as 1) and gives NaN for others.
				case Operations.Equal:
					return !(bool)new Operation { Type = Operations.NotEqual, First = First, Second = Second }.Process(context).Value;
				case Operations.And:
					// C# && skips the second Not when the first operand is falsy, so Second is
					// then not evaluated; the result is a plain bool, not an operand value.
					return !(bool)new Operation { Type = Operations.Not, First = First }.Process(context).Value && !(bool)new Operation { Type = Operations.Not, First = Second }.Process(context).Value;
				case Operations.Or:
					// || likewise leaves Second unevaluated when First is truthy.
					return !(bool)new Operation { Type = Operations.Not, First = First }.Process(context).Value || !(bool)new Operation { Type = Operations.Not, First = Second }.Process(context).Value;
				// Bools, ints, floats and doubles all become double before %, so 7 % 3 gives 1.0
				// and -7 % 3 gives -1.0, keeping the dividend's sign.
				case Operations.Module:
					{
						var val1 = First.Process(context).Value;
						var val2 = Second.Process(context).Value;
						while (val1 is SObject || val1 is SObject[])
							val1 = val1 is SObject ? (val1 as SObject).Value : (val1 as SObject[])[0];
						while (val2 is SObject || val2 is SObject[])
							val2 = val2 is SObject ? (val2 as SObject).Value : (val2 as SObject[])[0];
						if ((val1 is bool || val1 is int || val1 is float || val1 is double) && (val2 is bool || val2 is int || val2 is float || val2 is double))
							return Convert.ToDouble(val1) % Convert.ToDouble(val2);
						return double.NaN;
					}
				// Any Type without a branch above throws InvalidOperationException.
				default:
					throw new InvalidOperationException();

			}
		}

		/// <summary>
		/// Writes the node back as text close to the source syntax; nested Operation operands are
		/// appended through StringBuilder.Append(object), which calls their ToString recursively.
		/// </summary>
		public override string ToString()
		{
			// Quotes an operand's text when it is a field name after '.', or when it is empty or
			// contains a space; a quoted name after '.' is a form the '.' parsing accepts.
			Func<string, string> replacer = x =>
				Type == Operations.GetField && First != null || x == "" || x.IndexOf(' ') != -1 ? "\"" + x + "\"" : x;
			// A None node prints First bare when it is a literal, name, field, index or call, and
			// otherwise in parentheses, so a reordered root such as a + b * c is printed within
			// one pair of brackets.
			if (Type == Operations.None)
				return First is ImmediateValue ||
					First is Operation && ((First as Operation).Type == Operations.GetField || (First as Operation).Type == Operations.GetElement || (First as Operation).Type == Operations.Call) ?
					First.ToString() : '(' + First.ToString() + ')';
			var sb = new StringBuilder();
			// Not prints as a '!' prefix before its operand.
			if (Type == Operations.Not)
				sb.Append('!');
			if (First != null)
				if (!(First is Operation))
					sb.Append(replacer(First.ToString()));
				else
					sb.Append(First);
			// Binary operators are spaced, as in "a + b"; unary minus, having no First, prints as
			// " - x".
			if (operation != null && Second != null)
				sb.Append(" " + operation + " ");
			// Index access prints its index in square brackets right after First.
			if (Type == Operations.GetElement)
				sb.Append('[');
			if (Second != null)
				if (!(Second is Operation))
					sb.Append(replacer(Second.ToString()));
				else
					sb.Append(Second);
			if (Type == Operations.GetElement)
				sb.Append(']');
			// Text that is exactly "()" is returned as an empty string.
			if (sb.ToString() == "()")
				return "";
			return sb.ToString();
		}
	}
}
