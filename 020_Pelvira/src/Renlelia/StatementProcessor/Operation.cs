/*
 * Parses an expression string into a binary tree of Operation nodes and evaluates that tree
 * against a Context. The constructor reads one operand (an identifier, a number or a parenthesised
 * group), then any call, member, index or range suffixes, then an optional binary operator whose
 * right side is parsed recursively, so a flat chain comes out right-nested. The outermost parse
 * then hands that chain to deicstra, which rebuilds it by operator precedence. Process walks the
 * finished tree, unwrapping nested Object values and mixing bool, int, float, double and string by
 * fixed rules, and ToString prints a node back as text. The Code each node stores is the prefix of
 * input it consumed, and enclosing parsers advance by its length.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlelia.StatementProcessor {
	public sealed class Operation:Statement {
		/// <summary>
		/// Operator text as read from the source, used by ToString and carried along when deicstra
		/// rebuilds nodes.
		/// </summary>
		string operation;
		/// <summary>
		/// Left and right operands; first is null for a bare name and for unary minus, and second
		/// is null for Not and for nodes without a binary operator.
		/// </summary>
		Statement first,second;
		/// <summary>
		/// Operation kind; its high four bits form the precedence group that deicstra compares.
		/// </summary>
		Operations type;
		public Statement First { get { return first; } }
		public Statement Second { get { return second; } }
		public Operations Type { get { return type; } }
		/// <summary>
		/// Creates an empty node for internal assembly. It inspects the calling frame and throws
		/// FieldAccessException unless the caller is declared in Operation, so outside code can
		/// only get nodes by parsing text.
		/// </summary>
		Operation() {
			StackTrace s=new StackTrace();
			if(s.GetFrame(1).GetMethod().DeclaringType!=typeof(Operation))
				throw new FieldAccessException();
        }
		/// <summary>
		/// Parses code as a root expression: operators and suffixes are read, and the resulting
		/// chain is reordered by precedence.
		/// </summary>
		public Operation(string code):this(code,false,true) { }
		/// <summary>
		/// Rebuilds a right-nested chain of binary nodes by precedence in shunting-yard fashion. s
		/// holds operands, p holds operator kinds and o holds the matching operator texts, kept in
		/// step with p. The input itself is returned when its right side is not an Operation or
		/// carries no operator.
		/// </summary>
		static Statement deicstra(Operation statement) {
			Stack<Statement> s=new Stack<Statement>();
			Stack<Operations> p=new Stack<Operations>();
			Stack<string> o=new Stack<string>();
			Operation z=statement.Second as Operation;
			if(z==null||z.Type==Operations.None)
				return statement;
			// The root's operator and left operand seed the stacks, and the right side supplies
			// the rest of the chain.
			p.Push(statement.Type);
			o.Push(statement.operation);
			s.Push(statement.First);
			// Example: for a+b*c the parser yields a + (b * (c)). With a and b stacked, * arrives
			// and pops + only if the group of + is higher; otherwise * waits, and the closing loop
			// builds b*c before a+(b*c).
			for(;z!=null;z=z.Second as Operation) {
				s.Push(z.First);
				// Pops while the top operator's group is above that of the incoming z.Type, or
				// equal to it when z.Type shares a bit with Operations.GetField. Each pop takes
				// the later operand as second, so the left-to-right order of operands is kept.
				while(p.Count>0&&(((int) p.Peek()&0xF0)>((int) z.Type&0xF0)||((int) p.Peek()&0xF0)==((int) z.Type&0xF0)&&(z.Type&Operations.GetField)!=0)) {
					Operation x=new Operation();
					x.type=p.Pop();
					x.operation=o.Pop();
					x.second=s.Pop();
					x.first=s.Pop();
					s.Push(x);
                }
				// A node whose type is None has no operator; its operand is already pushed, so
				// only the final reduction is left.
				if(z.Type==Operations.None)
					break;
				p.Push(z.Type);
				o.Push(z.operation);
				// A right side that is not an Operation is the chain's last operand; the cast in
				// the loop header then ends the loop.
				if(!(z.Second is Operation))
					s.Push(z.Second);
            }
			// Combines what remains from the stack top down until a single tree is left, and that
			// tree replaces the chain.
			while(s.Count>1) {
				Operation x=new Operation();
				x.type=p.Pop();
				x.operation=o.Pop();
				x.second=s.Pop();
				x.first=s.Pop();
				s.Push(x);
            }
			return s.Peek();
        }
		/// <summary>
		/// onlyFirst skips reading operators and suffixes, and root turns on the precedence pass at
		/// the end. n is the offset into code of the next unread character.
		/// </summary>
		Operation(string code,bool onlyFirst,bool root) {
			int n=0;
			// Matches optional leading whitespace, an optional '!', '+' or '-', then an identifier
			// or a number. In a number the decimal mark may be '.' or ',' and the integer part may
			// be left out, as in ".5".
			Regex r=new Regex(@"^\s*([\!\+-]?(?:(?:[_\$a-zA-Z][_\$a-zA-Z\d]*)|(?:(?:\d+(?:[\.,]\d*)?)|(?:[\.,]\d+)))|(?:""(?:[^""\\]|(?:\\\\)|(?:\\""))*""))");
			Match m=r.Match(code);
			char unaryOperator='\0';
			// With no plain operand, the text must start with a parenthesised group, possibly
			// signed; otherwise it is invalid.
			if(!m.Success) {
				m=new Regex(@"^\s*(?:(?:[\!\+-]?\()|(?:\([\+-]?))").Match(code);
				if(m.Success) {
					string v=m.Groups[0].Value;
					if(v[0]=='-'||v[0]=='+'||v[0]=='!') {
						unaryOperator=v[0];
						v=v.Substring(1);
                    }
					// For "(a+b)", v is "(" and the inner parse reads "a+b)", stopping at the ')'
					// with Code "a+b". With a sign, as in "-(a+b)", v shrinks to "(", so the
					// substring starts at the '(' and the inner parse consumes the whole group
					// "(a+b)".
					Statement u=new Operation(code.Substring(v.Length),false,false);
					// If the group content is followed by ';', the whole text is parsed again as a
					// Train and v is cleared, so the offset below counts only the Train's Code.
					if(u.Code.Length+v.Length<code.Length&&code[u.Code.Length+v.Length]==';') {
						u=new Train(code);
						v="";
						n--;
                    }
					first=new Operation();
					(first as Operation).first=u;
					(first as Operation).Code=u.Code;
					// Offset past the group: for "(a+b) * c" it is 3 + 1 = 4; then whitespace is
					// skipped and the ')' at index 4 is consumed, giving n = 5.
					n=first.Code.Length+v.Length;
					if(code.Length>n) {
						while(char.IsWhiteSpace(code[n]))
							n++;
						if(code[n]==')')
							n++;
                    }
					Code=code.Substring(0,n);
				} else
					throw new ArgumentException("Invalid value format");
			} else {
				// Group 1 holds the sign and token without the leading whitespace.
				string v=m.Groups[1].Value;
				if(v[0]=='-'||v[0]=='+'||v[0]=='!') {
					unaryOperator=v[0];
					v=v.Substring(1);
					// The offset covers the leading whitespace and the sign as well as v.
					n=m.Groups[0].Length;
				} else
					n=m.Groups[0].Length;
				// A bare name becomes a GetField node with no object, which Process looks up
				// through the Context.
				if((new Regex(@"^\s*[_\$a-zA-Z][_\$a-zA-Z\d]*")).Match(v).Success) {//В этом месте нам не нужны ни функции (они ссылаются на поля), ни методы объектов (но и то, и другое обrабатывается ниже)
					first=new Operation();
					(first as Operation).first=null;
					(first as Operation).second=new ImmediateStatement(v);
					(first as Operation).type=Operations.GetField;
				} else {
					double nn=0;
					// Tries the invariant culture, then the current one, then the text with ','
					// turned into '.'. So "3,5" becomes 3.5 even where the current culture does
					// not use a decimal comma, and numbers read here are stored as double.
					if(double.TryParse(v,NumberStyles.Float,CultureInfo.InvariantCulture,out nn)
						||double.TryParse(v,NumberStyles.Float,CultureInfo.CurrentCulture,out nn)
						||double.TryParse(v.Replace(',','.'),NumberStyles.Float,CultureInfo.InvariantCulture,out nn))
						first=new ImmediateStatement(nn);
					else if(v[0]=='"')
						first=new ImmediateStatement(v.Substring(1,v.Length-2).Replace(@"\\",@"\").Replace("\\\"","\""));
					else
						throw new ArgumentException(@"Invalid value format """+v+@"""");
				}
			}
			bool next;
			bool binary=false;
			//Перед присвоением значения проверяем текущий символ кода на неоднозначность
			if(!onlyFirst) {
				// Reads suffixes and at most one binary operator. Suffixes set next and loop
				// again, so chains such as f(x).y[0] are consumed.
				while(true) {
					while(n<code.Length&&char.IsWhiteSpace(code[n]))
						n++;
					next=false;
					// Stops at the end of the text or at ';', ')' or ']', which belong to an
					// enclosing parse.
					if(n<code.Length&&code[n]!=';'&&code[n]!=')'&&code[n]!=']') {
						// Only the first character is stored for '&&', '||' and '=='; for '<=',
						// '>=' and '!=' both characters are stored.
						operation=code[n].ToString();
						switch(code[n]) {
							case '+':
								binary=true;
								type=Operations.Addition;
								break;
							case '-':
								binary=true;
								type=Operations.Subtraction;
								break;
							case '*':
								binary=true;
								type=Operations.Multiplication;
								break;
							case '/':
								binary=true;
								type=Operations.Division;
								break;
							case '^':
								binary=true;
								type=Operations.Degree;
								break;
							case '&':
								// '&' and '&&' both mean And, and the second '&' is skipped.
								if(code[n+1]=='&')
									n++;
								binary=true;
								type=Operations.And;
								break;
							case '|':
								if(code[n+1]=='|')
									n++;
								binary=true;
								type=Operations.Or;
								break;
							case '%':
								binary=true;
								type=Operations.Module;
								break;
							case '<':
								binary=true;
								if(code[n+1]=='=') {
									n++;
									type=Operations.LessOrEqual;
									operation+='=';
								} else
									type=Operations.Less;
								break;
							case '>':
								binary=true;
								if(code[n+1]=='=') {
									n++;
									type=Operations.MoreOrEqual;
									operation+='=';
								} else
									type=Operations.More;
								break;
							case '!':
								// '!' at this point can only start '!='; any other following
								// character throws.
								n++;
								operation+=code[n];
								if(code[n]=='=') {
									type=Operations.NotEqual;
								} else
									throw new ArgumentException(@"invalid operator """+operation+@"""");
								binary=true;
								break;
							case '=':
								binary=true;
								// A single '=' is refused; only '==' means Equal.
								if(code[n+1]=='=') {
									n++;
									type=Operations.Equal;
								} else
									throw new ArgumentException(@"invalid operator ""="+code[n+1]+@"""");
								break;
							// A '(' after an operand is a call. The argument list is parsed as a
							// Train from the '(' onward, n advances by that Train's Code length,
							// and the call node replaces first.
							case '(':
								Operation x=new Operation();
								x.first=First;
								x.type=Operations.Call;
								x.second=new Train(code.Substring(n));
								first=x;
								next=true;
								n+=(First as Operation).Second.Code.Length;
								operation="";
								break;
							// Member access: the token after '.' is matched with the operand regex
							// and must start with a letter or a quote, so a leading '_' or '$' is
							// refused. A quoted name is unescaped, which lets a member name
							// contain spaces.
							case '.':
								n++;
								m=r.Match(code.Substring(n));
								string s=m.Groups[0].Value;
								if(!char.IsLetter(s[0])&&s[0]!='"')
									throw new ArgumentException("invalid field name "+s);
								if(s[0]=='"')
									s=s.Substring(1,s.Length-2).Replace(@"\\",@"\").Replace("\\\"","\"");
								Operation qq=new Operation();
								qq.first=First;
								qq.operation=".";
								qq.second=new ImmediateStatement(s);
								qq.type=Operations.GetField;
								first=qq;
								n+=m.Groups[0].Value.Length;
								next=true;
								break;
							// Index: the text after '[' is parsed with the public constructor, so
							// precedence applies inside the brackets, and its Code must be
							// followed by ']'.
							case '[':
								n++;
								Operation q=new Operation();
								q.first=First;
								q.type=Operations.GetElement;
								q.second=new Operation(code.Substring(n));
								first=q;
								next=true;
								n+=(First as Operation).Second.Code.Length;
								operation="";
								if(code[n]!=']')
									throw new ArgumentException("invalid last char of index operator");
								n++;
								break;
							// ':' turns the expression into a Range parsed from the whole text.
							// The operand read so far must be an Operation, which rules out
							// numeric literals, and n jumps to the Range's Code length.
							case ':':
								if(!(First is Operation))
									throw new ArgumentException("Invalid range description");
								next=true;
								first=new Range(code);
								n=(First as Range).Code.Length;
								break;
							default:
								throw new ArgumentException(code.Substring(n));
						}
					}
					// Binary operators leave next false and end the loop with n on the operator's
					// last character.
					if(!next)
						break;
				}
			}
			//Теперь обrабатываем все унарные операторы
			if(unaryOperator!='\0')
				switch(unaryOperator) {
					case '+': break;
					case ',': break;
					// Unary signs are applied after the suffixes but before the right operand is
					// read, so -a.b negates a.b and -a+b is (-a)+b. Minus becomes a Subtraction
					// with no first operand, which Process takes as 0 minus the value.
					case '-': {
						Operation q=new Operation();
						q.first=null;
						q.second=First;
						q.type=Operations.Subtraction;
						q.operation="-";
						first=q;
						break;
                    }
					// '!' wraps the operand read so far in a Not node.
					case '!': {
						Operation q=new Operation();
						q.first=First;
						q.type=Operations.Not;
						first=q;
						break;
                    }
				}
			//Если был бинарный оператор, то присваиваем второй операнд
			if(binary) {
				// Steps over the operator's last character and any whitespace; text that ends
				// right after an operator, as in "a+", is an error.
				do {
					n++;
				} while(n<code.Length&&char.IsWhiteSpace(code[n]));
				if(n==code.Length)
					throw new ArgumentException("unexpected end of line");
				// The right side is parsed as a non-root node, so it stays a right-nested chain;
				// only the outermost call reorders it.
				second=new Operation(code.Substring(n),false,false);
				n+=Second.Code.Length;
				{
					// When deicstra builds a new tree, this node turns into a None wrapper around
					// it, so Process and ToString pass straight through to the reordered tree.
					if(root) {
						Statement s=deicstra(this);
						if(s!=this) {
							first=s;
							second=null;
							type=Operations.None;
                        }
                    }
                }
            }
			// Code is the consumed prefix, and enclosing parsers add its length to their offsets.
			Code=code.Substring(0,n);
		}
		/// <summary>
		/// Evaluates the node recursively against context. Types without a case in the first switch
		/// fall to the second, and a type in neither throws.
		/// </summary>
		public override Object Process(Context context) {
			if(context==null)
				throw new ArgumentNullException("context");
			switch(Type) {
				// First must evaluate to a StatementFunction. The argument value is passed as an
				// Object array, which becomes null if the value is not one.
				case Operations.Call: {
						Object left=First.Process(context);
						if(!(left.Value is StatementFunction))
							throw new InvalidOperationException($"{left} not callable");
						if(Second!=null)
							return (left.Value as StatementFunction).Invoke(Second.Process(context).Value as Object[]);
						else
							return (left.Value as StatementFunction).Invoke(null);
					}
				case Operations.GetElement: {
						if(First==null)
							throw new ArgumentException("Can't get array element from null");
						object e=First.Process(context).Value;
						// Strips nested Object wrappers to reach the raw value.
						while(e is Object)
							e=(e as Object).Value;
						// Strings are indexed by character: the index text goes through
						// double.Parse and is truncated, so "abc"[1.9] gives "b", returned as a
						// one-character string.
						if(e is string)
							return (e as string)[(int) double.Parse(Second.Process(context).Value+"")]+"";
						// Array index: true counts as 1 and false as 0, doubles are truncated, and
						// any other value is parsed from its text, becoming 0 when parsing fails.
						if(e is object[]) {
							int n=0;
							Object s=Second.Process(context);
							if(s.Value is bool)
								n=(bool) s.Value ? 1 : 0;
							else if(s.Value is double)
								n=(int) (double) s.Value;
							else if(s.Value is int)
								n=(int) s.Value;
							else {
								double nn=0;
								double.TryParse(s.Value+"",out nn);
								n=(int) nn;
							}
							return new Object((e as object[])[n]);
						}
						throw new ArgumentException(e+" is not array");
					}
				// With no object, the name is looked up through context.GetEntity; otherwise it is
				// looked up through GetEntity on the evaluated left side. Second must yield a
				// string.
				case Operations.GetField:
					if(First==null)
						return context.GetEntity((string) Second.Process(context).Value,true);
					else
						return First.Process(context).GetEntity((string) Second.Process(context).Value);
				// Each arithmetic case evaluates both sides, unwraps them, then picks a typed
				// operation. bool counts as 0 or 1, and C# promotion sets the result type, so
				// int*int stays int while int*double is double.
				case Operations.Multiplication: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						// Unwrapping follows Object values and takes element 0 of an Object array,
						// repeating until a plain value remains; an empty array throws
						// IndexOutOfRangeException.
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
                        }
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return ((bool) x ? 1 : 0)*((bool) y ? 1 : 0);
							else if(y is int)
								return ((bool) x ? 1 : 0)*(int) y;
							else if(y is float)
								return ((bool) x ? 1 : 0)*(float) y;
							else if(y is double)
								return ((bool) x ? 1 : 0)*(double) y;
						} else if(x is int) {
							if(y is bool)
								return (int) x*((bool) y ? 1 : 0);
							else if(y is int)
								return (int) x*(int) y;
							else if(y is float)
								return (int) x*(float) y;
							else if(y is double)
								return (int) x*(double) y;
						} else if(x is float) {
							if(y is bool)
								return (float) x*((bool) y ? 1 : 0);
							else if(y is int)
								return (float) x*(int) y;
							else if(y is float)
								return (float) x*(float) y;
							else if(y is double)
								return (float) x*(double) y;
						} else if(x is double) {
							if(y is bool)
								return (double) x*((bool) y ? 1 : 0);
							else if(y is int)
								return (double) x*(int) y;
							else if(y is float)
								return (double) x*(float) y;
							else if(y is double)
								return (double) x*(double) y;
						} else if(x is string) {
							if(y is bool)
								return double.NaN;
							else if(y is int)
								return double.NaN;
							else if(y is float)
								return double.NaN;
							else if(y is double)
								return double.NaN;
						}
						// Strings, and any pairing not matched above, give NaN.
						return double.NaN;
					}
				case Operations.Division: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return ((bool) x ? 1 : 0)/((bool) y ? 1 : 0);
							else if(y is int)
								return ((bool) x ? 1 : 0)/(int) y;
							else if(y is float)
								return ((bool) x ? 1 : 0)/(float) y;
							else if(y is double)
								return ((bool) x ? 1 : 0)/(double) y;
						} else if(x is int) {
							// int by int is integer division, so 7/2 gives 3 when both values are
							// ints. Parsed literals are doubles, so 7/2 written as text gives 3.5.
							// An int or bool divided by false or by int 0 throws
							// DivideByZeroException.
							if(y is bool)
								return (int) x/((bool) y ? 1 : 0);
							else if(y is int)
								return (int) x/(int) y;
							else if(y is float)
								return (int) x/(float) y;
							else if(y is double)
								return (int) x/(double) y;
						} else if(x is float) {
							if(y is bool)
								return (float) x/((bool) y ? 1 : 0);
							else if(y is int)
								return (float) x/(int) y;
							else if(y is float)
								return (float) x/(float) y;
							else if(y is double)
								return (float) x/(double) y;
						} else if(x is double) {
							if(y is bool)
								return (double) x/((bool) y ? 1 : 0);
							else if(y is int)
								return (double) x/(int) y;
							else if(y is float)
								return (double) x/(float) y;
							else if(y is double)
								return (double) x/(double) y;
						} else if(x is string) {
							if(y is bool)
								return double.NaN;
							else if(y is int)
								return double.NaN;
							else if(y is float)
								return double.NaN;
							else if(y is double)
								return double.NaN;
						}
						return double.NaN;
					}
				// Numeric powers go through Math.Pow and give a double, so true^2 is 1.0; other
				// pairings give NaN.
				case Operations.Degree: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return Math.Pow((bool) x ? 1 : 0,((bool) y ? 1 : 0));
							else if(y is int)
								return Math.Pow((bool) x ? 1 : 0,(int) y);
							else if(y is float)
								return Math.Pow((bool) x ? 1 : 0,(float) y);
							else if(y is double)
								return Math.Pow((bool) x ? 1 : 0,(double) y);
						} else if(x is int) {
							if(y is bool)
								return Math.Pow((int) x,((bool) y ? 1 : 0));
							else if(y is int)
								return Math.Pow((int) x,(int) y);
							else if(y is float)
								return Math.Pow((int) x,(float) y);
							else if(y is double)
								return Math.Pow((int) x,(double) y);
						} else if(x is float) {
							if(y is bool)
								return Math.Pow((float) x,((bool) y ? 1 : 0));
							else if(y is int)
								return Math.Pow((float) x,(int) y);
							else if(y is float)
								return Math.Pow((float) x,(float) y);
							else if(y is double)
								return Math.Pow((float) x,(double) y);
						} else if(x is double) {
							if(y is bool)
								return Math.Pow((double) x,((bool) y ? 1 : 0));
							else if(y is int)
								return Math.Pow((double) x,(int) y);
							else if(y is float)
								return Math.Pow((double) x,(float) y);
							else if(y is double)
								return Math.Pow((double) x,(double) y);
						} else if(x is string) {
							if(y is bool)
								return double.NaN;
							else if(y is int)
								return double.NaN;
							else if(y is float)
								return double.NaN;
							else if(y is double)
								return double.NaN;
						}
						return double.NaN;
					}
				// Truthiness shared by Not, And and Or: false, numeric zero, a null or empty
				// string, and null count as false, and any other value counts as true. So !"a" is
				// false and !0 is true.
				case Operations.Not: {
							Object s=First.Process(context);
							object x=s.Value;
							while(x is Object||x is Object[]) {
								if(x is Object)
									x=(x as Object).Value;
								else
									x=(x as Object[])[0];
							}
							if(x is bool)
								return !((bool) x);
							else if(x is int)
								return (int) x==0;
							else if(x is float)
								return (float) x==0;
							else if(x is double)
								return (double) x==0;
							else if(x is string)
								return string.IsNullOrEmpty((string) x);
							else
								return x==null;
					}
				// Types not handled above continue to the second switch.
				default:
					break;
			}
			switch(Type) {
				// A None node returns the result of its first operand unchanged.
				case Operations.None:
					return First.Process(context);
				// Addition follows the numeric rules above and also joins text.
				case Operations.Addition: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						// A bool on the left of a string uses bool.ToString and gives "True" or
						// "False", while a string on the left gets lowercase "true" or "false".
						if(x is bool) {
							if(y is bool)
								return ((bool) x ? 1 : 0)+((bool) y ? 1 : 0);
							else if(y is int)
								return ((bool) x ? 1 : 0)+(int) y;
							else if(y is float)
								return ((bool) x ? 1 : 0)+(float) y;
							else if(y is double)
								return ((bool) x ? 1 : 0)+(double) y;
							else if(y is String)
								return x+(string) y;
						} else if(x is int) {
							if(y is bool)
								return (int) x+((bool) y ? 1 : 0);
							else if(y is int)
								return (int) x+(int) y;
							else if(y is float)
								return (int) x+(float) y;
							else if(y is double)
								return (int) x+(double) y;
						} else if(x is float) {
							if(y is bool)
								return (float) x+((bool) y ? 1 : 0);
							else if(y is int)
								return (float) x+(int) y;
							else if(y is float)
								return (float) x+(float) y;
							else if(y is double)
								return (float) x+(double) y;
						} else if(x is double) {
							if(y is bool)
								return (double) x+((bool) y ? 1 : 0);
							else if(y is int)
								return (double) x+(int) y;
							else if(y is float)
								return (double) x+(float) y;
							else if(y is double)
								return (double) x+(double) y;
						} else if(x is string) {
							if(y is bool)
								return (x as string)+((bool) y ? "true" : "false");
							else if(y is int)
								return (string) x+(int) y;
							else if(y is float)
								return (string) x+(float) y;
							else if(y is double) {
								return (string) x+(double) y;
							}
						}
						// Fallback join, reached for a number plus a string and for other
						// unmatched pairs. Both Object wrappers are turned into text, a null one
						// as "undefined", and each is tried as RTF. If either side parses, the
						// other is wrapped in {\rtf ...}, parsed and appended, and the RTF text is
						// returned; otherwise the two strings are concatenated.
						String sb=(a??"undefined").ToString();
						Pelvira.Text.RTF.Node na=Pelvira.Text.RTF.Node.Parse(sb,true);
						String sc=(b??"undefined").ToString();
						Pelvira.Text.RTF.Node nb=Pelvira.Text.RTF.Node.Parse(sc,true);
						if(na!=null||nb!=null) {
							if(na==null)
								na=Pelvira.Text.RTF.Node.Parse(@"{\rtf "+sb+"}");
							if(nb==null)
								nb=Pelvira.Text.RTF.Node.Parse(@"{\rtf "+sc+"}");
							na.Append(nb);
							return na.ToString();
						} else
							return sb+sc;
					}
				case Operations.Subtraction: {
						// A missing first operand, as built for unary minus, is taken as int 0, so
						// -5 is computed as 0 - 5.0 = -5.0.
						Object a=null;
						if(First!=null)
							a=First.Process(context);
						else {
							a=new Object();
							a.Value=0;
						}
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return ((bool) x ? 1 : 0)-((bool) y ? 1 : 0);
							else if(y is int)
								return ((bool) x ? 1 : 0)-(int) y;
							else if(y is float)
								return ((bool) x ? 1 : 0)-(float) y;
							else if(y is double)
								return ((bool) x ? 1 : 0)-(double) y;
						} else if(x is int) {
							if(y is bool)
								return (int) x-((bool) y ? 1 : 0);
							else if(y is int)
								return (int) x-(int) y;
							else if(y is float)
								return (int) x-(float) y;
							else if(y is double)
								return (int) x-(double) y;
						} else if(x is float) {
							if(y is bool)
								return (float) x-((bool) y ? 1 : 0);
							else if(y is int)
								return (float) x-(int) y;
							else if(y is float)
								return (float) x-(float) y;
							else if(y is double)
								return (float) x-(double) y;
						} else if(x is double) {
							if(y is bool)
								return (double) x-((bool) y ? 1 : 0);
							else if(y is int)
								return (double) x-(int) y;
							else if(y is float)
								return (double) x-(float) y;
							else if(y is double)
								return (double) x-(double) y;
						} else if(x is string) {
							if(y is bool)
								return double.NaN;
							else if(y is int)
								return double.NaN;
							else if(y is float)
								return double.NaN;
							else if(y is double)
								return double.NaN;
						}
						return double.NaN;
					}
				// Comparisons use the numeric table with bool as 0 or 1. A string against a number
				// gives false, and remaining pairs, such as two strings, are compared as text with
				// culture-sensitive string.Compare.
				case Operations.Less: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return ((bool) x ? 1 : 0)<((bool) y ? 1 : 0);
							else if(y is int)
								return ((bool) x ? 1 : 0)<(int) y;
							else if(y is float)
								return ((bool) x ? 1 : 0)<(float) y;
							else if(y is double)
								return ((bool) x ? 1 : 0)<(double) y;
						} else if(x is int) {
							if(y is bool)
								return (int) x<((bool) y ? 1 : 0);
							else if(y is int)
								return (int) x<(int) y;
							else if(y is float)
								return ((int) x)<(float) y;
							else if(y is double)
								return ((int) x)<(double) y;
						} else if(x is float) {
							if(y is bool)
								return ((float) x)<((bool) y ? 1 : 0);
							else if(y is int)
								return ((float) x)<(int) y;
							else if(y is float)
								return ((float) x)<(float) y;
							else if(y is double)
								return ((float) x)<(double) y;
						} else if(x is double) {
							if(y is bool)
								return ((double) x)<((bool) y ? 1 : 0);
							else if(y is int)
								return ((double) x)<(int) y;
							else if(y is float)
								return ((double) x)<(float) y;
							else if(y is double)
								return ((double) x)<(double) y;
						} else if(x is string) {
							if(y is bool)
								return false;
							else if(y is int)
								return false;
							else if(y is float)
								return false;
							else if(y is double)
								return false;
						}
						return string.Compare(x.ToString(),y.ToString())<0;
					}
				// Same rules as Less, with the sense reversed.
				case Operations.More: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return ((bool) x ? 1 : 0)>((bool) y ? 1 : 0);
							else if(y is int)
								return ((bool) x ? 1 : 0)>(int) y;
							else if(y is float)
								return ((bool) x ? 1 : 0)>(float) y;
							else if(y is double)
								return ((bool) x ? 1 : 0)>(double) y;
						} else if(x is int) {
							if(y is bool)
								return (int) x>((bool) y ? 1 : 0);
							else if(y is int)
								return (int) x>(int) y;
							else if(y is float)
								return ((int) x)>(float) y;
							else if(y is double)
								return ((int) x)>(double) y;
						} else if(x is float) {
							if(y is bool)
								return ((float) x)>((bool) y ? 1 : 0);
							else if(y is int)
								return ((float) x)>(int) y;
							else if(y is float)
								return ((float) x)>(float) y;
							else if(y is double)
								return ((float) x)>(double) y;
						} else if(x is double) {
							if(y is bool)
								return ((double) x)>((bool) y ? 1 : 0);
							else if(y is int)
								return ((double) x)>(int) y;
							else if(y is float)
								return ((double) x)>(float) y;
							else if(y is double)
								return ((double) x)>(double) y;
						} else if(x is string) {
							if(y is bool)
								return false;
							else if(y is int)
								return false;
							else if(y is float)
								return false;
							else if(y is double)
								return false;
						}
						return string.Compare(x.ToString(),y.ToString())>0;
					}
				case Operations.LessOrEqual: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return ((bool) x ? 1 : 0)<=((bool) y ? 1 : 0);
							else if(y is int)
								return ((bool) x ? 1 : 0)<=(int) y;
							else if(y is float)
								return ((bool) x ? 1 : 0)<=(float) y;
							else if(y is double)
								return ((bool) x ? 1 : 0)<=(double) y;
						} else if(x is int) {
							if(y is bool)
								return (int) x<=((bool) y ? 1 : 0);
							else if(y is int)
								return (int) x<=(int) y;
							else if(y is float)
								return ((int) x)<=(float) y;
							else if(y is double)
								return ((int) x)<=(double) y;
						} else if(x is float) {
							if(y is bool)
								return ((float) x)<=((bool) y ? 1 : 0);
							else if(y is int)
								return ((float) x)<=(int) y;
							else if(y is float)
								return ((float) x)<=(float) y;
							else if(y is double)
								return ((float) x)<=(double) y;
						} else if(x is double) {
							if(y is bool)
								return ((double) x)<=((bool) y ? 1 : 0);
							else if(y is int)
								return ((double) x)<=(int) y;
							else if(y is float)
								return ((double) x)<=(float) y;
							else if(y is double)
								return ((double) x)<=(double) y;
						} else if(x is string) {
							if(y is bool)
								return false;
							else if(y is int)
								return false;
							else if(y is float)
								return false;
							else if(y is double)
								return false;
						}
						// Counts as less-or-equal whenever Compare does not return exactly 1.
						return string.Compare(x.ToString(),y.ToString())!=1;
					}
				case Operations.MoreOrEqual: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return ((bool) x ? 1 : 0)>=((bool) y ? 1 : 0);
							else if(y is int)
								return ((bool) x ? 1 : 0)>=(int) y;
							else if(y is float)
								return ((bool) x ? 1 : 0)>=(float) y;
							else if(y is double)
								return ((bool) x ? 1 : 0)>=(double) y;
						} else if(x is int) {
							if(y is bool)
								return (int) x>=((bool) y ? 1 : 0);
							else if(y is int)
								return (int) x>=(int) y;
							else if(y is float)
								return ((int) x)>=(float) y;
							else if(y is double)
								return ((int) x)>=(double) y;
						} else if(x is float) {
							if(y is bool)
								return ((float) x)>=((bool) y ? 1 : 0);
							else if(y is int)
								return ((float) x)>=(int) y;
							else if(y is float)
								return ((float) x)>=(float) y;
							else if(y is double)
								return ((float) x)>=(double) y;
						} else if(x is double) {
							if(y is bool)
								return ((double) x)>=((bool) y ? 1 : 0);
							else if(y is int)
								return ((double) x)>=(int) y;
							else if(y is float)
								return ((double) x)>=(float) y;
							else if(y is double)
								return ((double) x)>=(double) y;
						} else if(x is string) {
							if(y is bool)
								return false;
							else if(y is int)
								return false;
							else if(y is float)
								return false;
							else if(y is double)
								return false;
						}
						return string.Compare(x.ToString(),y.ToString())>=0;
					}
				// Compares numbers by value with bool as 0 or 1, so true != 1 is false. A string
				// against a number is unequal, and other pairs are compared as text.
				case Operations.NotEqual: {
						Object a=First.Process(context);
						Object b=Second.Process(context);
						object x=a.Value;
						object y=b.Value;
						while(x is Object||x is Object[]) {
							if(x is Object)
								x=(x as Object).Value;
							else
								x=(x as Object[])[0];
						}
						while(y is Object||y is Object[]) {
							if(y is Object)
								y=(y as Object).Value;
							else
								y=(y as Object[])[0];
						}
						if(x is bool) {
							if(y is bool)
								return !(((bool) x ? 1 : 0)==((bool) y ? 1 : 0));
							else if(y is int)
								return !(((bool) x ? 1 : 0)==(int) y);
							else if(y is float)
								return !(((bool) x ? 1 : 0)==(float) y);
							else if(y is double)
								return !(((bool) x ? 1 : 0)==(double) y);
						} else if(x is int) {
							if(y is bool)
								return !((int) x==((bool) y ? 1 : 0));
							else if(y is int)
								return !((int) x==(int) y);
							else if(y is float)
								return !((int) x==(float) y);
							else if(y is double)
								return !((int) x==(double) y);
						} else if(x is float) {
							if(y is bool)
								return !((float) x==((bool) y ? 1 : 0));
							else if(y is int)
								return !((float) x==(int) y);
							else if(y is float)
								return !((float) x==(float) y);
							else if(y is double)
								return !((float) x==(double) y);
						} else if(x is double) {
							if(y is bool)
								return !((double) x==((bool) y ? 1 : 0));
							else if(y is int)
								return !((double) x==(int) y);
							else if(y is float)
								return !((double) x==(float) y);
							else if(y is double)
								return !((double) x==(double) y);
						} else if(x is string) {
							if(y is bool)
								return true;
							else if(y is int)
								return true;
							else if(y is float)
								return true;
							else if(y is double)
								return true;
						}
						return string.Compare(x.ToString(),y.ToString())!=0;
					}
				// Equality is NotEqual negated; And and Or take each operand as true or false by
				// the rules of Not; the remainder takes numbers (true as 1) and gives NaN for others.
				case Operations.Equal:
					// The temporary node is built inside Operation, which the caller check in the
					// private constructor allows.
					return !(bool) new Operation { type=Operations.NotEqual,first=First,second=Second }.Process(context).Value;
				case Operations.And:
					// && short-circuits: Second is evaluated only when First is truthy.
					return !(bool) new Operation { type=Operations.Not,first=First }.Process(context).Value&&!(bool) new Operation { type=Operations.Not,first=Second }.Process(context).Value;
				case Operations.Or:
					// || evaluates Second only when First is falsy.
					return !(bool) new Operation { type=Operations.Not,first=First }.Process(context).Value||!(bool) new Operation { type=Operations.Not,first=Second }.Process(context).Value;
				// Both sides are converted to double, so 7 % 3 gives 1.0 and 5 % true gives 0.0; a
				// zero divisor gives NaN by floating-point rules.
				case Operations.Module: {
						object x=First.Process(context).Value;
						object y=Second.Process(context).Value;
						while(x is Object||x is Object[])
							x=x is Object ? (x as Object).Value : (x as Object[])[0];
						while(y is Object||y is Object[])
							y=y is Object ? (y as Object).Value : (y as Object[])[0];
						if((x is bool||x is int||x is float||x is double)&&(y is bool||y is int||y is float||y is double))
							return Convert.ToDouble(x)%Convert.ToDouble(y);
						return double.NaN;
					}
				// A type with no case in either switch throws.
				default:
					throw new InvalidOperationException();
            }
        }
		/// <summary>
		/// Rebuilds text from the tree by printing operands recursively. A Not gets a leading '!'
		/// and a GetElement puts brackets around Second.
		/// </summary>
		public override string ToString() {
			// Leaf text is quoted when it is empty or contains a space. In a GetField node that
			// has an object it is always quoted, so a member named b prints as "b".
			Func<string,string> check = (string x) => {
				if(!(Type==Operations.GetField&&First!=null)) {
					if(x!=""&&x.IndexOf(' ')==-1)
						return x;
				}
				return '"'+x+'"';
			};
			// A None wrapper prints its operand bare when that is a literal, field, element or
			// call, and in parentheses otherwise.
			if(Type==Operations.None) {
				if(First is ImmediateStatement||(First is Operation&&(First as Operation).Type==Operations.GetField||(First as Operation).Type==Operations.GetElement||(First as Operation).Type==Operations.Call))
					return First+"";
				return "("+First+")";
			}
			string s=Type==Operations.Not ? "!" : "";
			if(First!=null) {
				if(!(First is Operation))
					s+=check(First+"");
				else
					s+=First+"";
			}
			// The operator is padded with spaces and printed only when there is a right side;
			// calls, index nodes and bare-name nodes have no operator text.
			if(operation!=null&&Second!=null)
				s+=' '+operation+' ';
			if(Type==Operations.GetElement)
				s+="[";
			if(Second!=null) {
				if(!(Second is Operation))
					s+=check(Second+"");
				else
					s+=Second+"";
			}
			if(Type==Operations.GetElement)
				s+="]";

			// An empty "()" result prints as an empty string.
			if(s!="()")
				return s;
			else
				return "";
		}
	}
}
