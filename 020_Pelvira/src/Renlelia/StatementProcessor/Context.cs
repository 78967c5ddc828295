/*
 * Holds named entities for statement evaluation in scopes chained through Prototype, and builds
 * one shared default scope filled with built-in functions and constants. A lookup walks the
 * prototype chain first, then the scope's own dictionary, then UnknownEntityRequest handlers, and
 * can create an empty entity as a last step. New scopes take the default scope as prototype unless
 * another is given, so the built-ins are visible everywhere. Object in this file is not
 * System.Object: the code reads its Value and builds one from an array.
 */
using System;
using System.Collections.Generic;

// unknown entity processing

namespace Renlelia.StatementProcessor
{
	/// <summary>
	/// Passed to UnknownEntityRequest handlers; a handler supplies an entity by setting Result.
	/// </summary>
	public class UnknownEntityRequestEventArgs : EventArgs
	{
		private string entityName;
		private Object result;
		public string EntityName { get { return entityName; } }
		public Object Result { get { return result; } set { result = value; } }
		public UnknownEntityRequestEventArgs(string entityName) { this.entityName = entityName; }
	}

	[Serializable]
	public class Context :
		System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string,Object>>
	{
        #region private fields -----------------------------------------------

        /// <summary>
        /// Created lazily by Add or GetEntity, so a scope that never stored anything keeps null
        /// here.
        /// </summary>
        private Dictionary<string, Object> entities;

        #endregion

        #region standard functions

        private static Context defaultContext;
        private static readonly Random random = new Random();

        /// <summary>
        /// While this runs, defaultContext is still null, so the default scope built here gets a
        /// null Prototype and ends every chain.
        /// </summary>
        static Context() //--<>------------------------------------------------
        {
            // build default enviroment context
            defaultContext = new Context();

            // Tries invariant parsing first, then again with commas read as decimal points; if
            // both fail, the 0 left by TryParse is returned. Example: "2,5" fails the first parse,
            // becomes "2.5", and Math.Round's round-half-to-even gives 2, while "3,5" gives 4.
            defaultContext.Add("round", new StatementFunction(args =>
            {
                double х = 0;
                string arg1 = args[0].Value.ToString();
                if (double.TryParse
                (
                    arg1,
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out х
                ))
                    return (Object)Math.Round(х);
                if (double.TryParse
                (
                    arg1.Replace(',', '.'),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out х
                ))
                    return (Object)Math.Round(х);
                return (Object)х;
            }
            ));
            defaultContext.Add("SQRT", new StatementFunction(x => { return (Object)Math.Sqrt(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0)); }));
            // SIN, COS, TAN and TG take degrees and convert them to radians by /180*PI, so SIN(90)
            // gives 1; TG is a second name for TAN.
            defaultContext.Add("SIN", new StatementFunction(x => { return (Object)Math.Sin(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0) / 180 * Math.PI); }));
            defaultContext.Add("COS", new StatementFunction(x => { return (Object)Math.Cos(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0) / 180 * Math.PI); }));
            defaultContext.Add("TAN", new StatementFunction(x => { return (Object)Math.Tan(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0) / 180 * Math.PI); }));
            defaultContext.Add("TG", new StatementFunction(x => { return (Object)Math.Tan(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0) / 180 * Math.PI); }));
            // The inverse functions return radians, not degrees: ASIN(1) gives about 1.5708.
            defaultContext.Add("ASIN", new StatementFunction(x => { return (Object)Math.Asin(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0)); }));
            defaultContext.Add("ACOS", new StatementFunction(x => { return (Object)Math.Acos(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0)); }));
            defaultContext.Add("ATG", new StatementFunction(x => { return (Object)Math.Atan(Pelvira.Util.ToDoubleEx(x[0].Value.ToString(), 0)); }));
            defaultContext.Add("STR", new StatementFunction(x => { return (Object)x[0].Value.ToString(); }));
            // Parses with the current culture; text that does not parse returns the argument
            // itself unchanged.
            defaultContext.Add("NUM", new StatementFunction(x => { double tmp; return double.TryParse(x[0].Value.ToString(), out tmp) ? (Object)tmp : x[0]; }));
            // The cast to int truncates toward zero: "-2.7" gives -2 and "2.9" gives 2.
            defaultContext.Add("INT", new StatementFunction(x => { double tmp; return double.TryParse(x[0].Value.ToString(), out tmp) ? (Object)((int)tmp) : x[0]; }));
            // No arguments give NaN. One argument is truncated to a whole number, and unparsable
            // text gives 0. Two arguments round the first to the decimal count parsed from the
            // second, which is 0 when that parse fails.
            defaultContext.Add("RND", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)double.NaN;
                if (x.Length == 1) { double one; double.TryParse(x[0].Value.ToString(), out one); return (Object)(double)(int)one; }

                int decimals = 0;
                int.TryParse(x[1].ToString(), out decimals);
                double value = double.NaN;

                if (x[0].Value is double)
                    value = (double)x[0].Value;
                else double.TryParse(x[0].Value.ToString(), out value);

                return (Object)Math.Round(value, decimals);
            }
            ));
            // Returns an int from 0 to max-1, where max is int.MaxValue when there is no parsable
            // argument. One Random serves every call.
            defaultContext.Add("RANDOM", new StatementFunction(x =>
            {
                int max = int.MaxValue;
                double maxtmp = 0;
                if (x.Length > 0 && double.TryParse(x[0].Value.ToString(), out maxtmp))
                    max = (int)maxtmp;
                return (Object)random.Next(max);
            }
            ));
            // Only the first two arguments are compared, so MIN(3, 7, 1) gives 3. One argument
            // comes back as is, and an unparsable pair returns the first argument.
            defaultContext.Add("MIN", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)0d;
                if (x.Length == 1) return x[0];

                double a, b;
                if (double.TryParse(x[0].Value.ToString(), out a) && double.TryParse(x[1].Value.ToString(), out b))
                    return (Object)Math.Min(a, b);

                return x[0];
            }
            ));
            // Same rules as MIN but with Math.Max, so MAX(3, 7, 1) gives 7.
            defaultContext.Add("MAX", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)0d;
                if (x.Length == 1) return x[0];

                double a, b;
                if (double.TryParse(x[0].Value.ToString(), out a) && double.TryParse(x[1].Value.ToString(), out b))
                    return (Object)Math.Max(a, b);

                return x[0];
            }
            ));
            // Extra arguments are ignored; unparsable text returns the first argument unchanged.
            defaultContext.Add("ABS", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)0d;
                double a;
                if (double.TryParse(x[0].Value.ToString(), out a))
                    return (Object)(Math.Abs(a));

                return x[0];
            }
            ));
            // Picks the second or third argument by the truth of the first: a bool as is, a double
            // or int only when above zero, a string unless it is empty, "False" or "false", and
            // any other non-null value counts as true. IFF(-1, a, b) gives b. With one or two
            // arguments the first is returned, and IF follows the same rules.
            defaultContext.Add("IFF", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)0d;
                if (x.Length >= 3)
                {
                    if (x[0].Value is bool) return ((bool)x[0].Value) ? x[1] : x[2];
                    if (x[0].Value is double) return ((double)x[0].Value > 0) ? x[1] : x[2];
                    if (x[0].Value is int) return ((int)x[0].Value > 0) ? x[1] : x[2];
                    if (x[0].Value is string) return (((string)x[0].Value != "") && ((string)x[0].Value != "False") && ((string)x[0].Value != "false")) ? x[1] : x[2];
                    return (x[0].Value == null) ? x[2] : x[1];
                }
                else return x[0];
            }
            ));
            defaultContext.Add("IF", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)0d;
                if (x.Length >= 3)
                {
                    if (x[0].Value is bool) return ((bool)x[0].Value) ? x[1] : x[2];
                    if (x[0].Value is double) return ((double)x[0].Value > 0) ? x[1] : x[2];
                    if (x[0].Value is int) return ((int)x[0].Value > 0) ? x[1] : x[2];
                    if (x[0].Value is string) return (((string)x[0].Value != "") && ((string)x[0].Value != "False") && ((string)x[0].Value != "false")) ? x[1] : x[2];
                    return (x[0].Value == null) ? x[2] : x[1];
                }
                else return x[0];
            }
            ));
            // Splits the first argument's text at any of the later arguments and keeps empty
            // pieces: SPLIT("a;b;;c", ";") gives an Object holding "a", "b", "" and "c".
            defaultContext.Add("SPLIT", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)0d;
                if (x.Length == 1) return x[0];

                string src = x[0].Value.ToString();
                string[] pattern = new string[x.Length - 1];
                for (int i = 1; i < x.Length; ++i)
                    pattern[i - 1] = x[i].Value.ToString();
                var res = src.Split(pattern, StringSplitOptions.None);
                Object[] result = new Object[res.Length];
                for (int i = 0; i < res.Length; ++i)
                    result[i] = (Object)res[i];

                return new Object(result);
            }
            ));
            // Parses every argument as RTF and appends the later ones to the first; a single
            // argument is returned as given, without parsing.
            defaultContext.Add("FmtText", new StatementFunction(x =>
                {
                    if (x.Length == 0) return (Object)"";
                    if (x.Length == 1) return x[0];

                    var node = Pelvira.Text.RTF.Node.ForceParse( x[0].Value.ToString());
                    for ( int i = 1; i < x.Length; ++i )
                        node.Append (Pelvira.Text.RTF.Node.ForceParse(x[i].Value.ToString()));

                    return (Object)node.ToString();
                }
            ));
            defaultContext.Add("FmtSub", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)"";
                if (x.Length == 1) return x[0];                
                var node = Pelvira.Text.RTF.Node.ForceParse(x[0].Value.ToString());

                int targetIndex = 0;
                // Formatting goes in front of the first Plain fragment; when there is none, the
                // parsed text is returned unchanged. Only the first argument is formatted, and a
                // lone argument is returned untouched, so a second argument is needed for any
                // effect.
                while ((targetIndex < node.Fragments.Length) && (!(node.Fragments[targetIndex] is Pelvira.Text.RTF.Plain)))
                    ++targetIndex;

                if (targetIndex == node.Fragments.Length)
                    return (Object)node.ToString();

                // In RTF, \fs13 sets a 6.5-point font size and \dn4 lowers the text by 2 points.
                node.InsertFragment(targetIndex, Pelvira.Text.RTF.Tag.Parse("\\fs13"));
                node.InsertFragment(targetIndex, Pelvira.Text.RTF.Tag.Parse("\\dn4"));
                return (Object)node.ToString();
            }
            ));
            defaultContext.Add("FmtSuper", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)"";
                if (x.Length == 1) return x[0];
                var node = Pelvira.Text.RTF.Node.ForceParse(x[0].Value.ToString());

                int targetIndex = 0;
                while ((targetIndex < node.Fragments.Length) && (!(node.Fragments[targetIndex] is Pelvira.Text.RTF.Plain)))
                    ++targetIndex;

                if (targetIndex == node.Fragments.Length)
                    return (Object)node.ToString();

                node.InsertFragment(targetIndex, Pelvira.Text.RTF.Tag.Parse("\\fs13"));
                node.InsertFragment(targetIndex, Pelvira.Text.RTF.Tag.Parse("\\up4"));
                return (Object)node.ToString();
            }
            ));
            // Returns the parsed first argument's PlainText, again only when a second argument is
            // present.
            defaultContext.Add("FmtRaw", new StatementFunction(x =>
            {
                if (x.Length == 0) return (Object)"";
                if (x.Length == 1) return x[0];

                var node = Pelvira.Text.RTF.Node.ForceParse(x[0].Value.ToString());

                return (Object)(node.PlainText);
            }
            ));

			defaultContext.Add("true", true);
			defaultContext.Add("false", false);
			defaultContext.Add("PI", Math.PI);
		}

        #endregion standard functions

        #region Events

		public event UnknownEntityRequestEventHandler UnknownEntityRequest;

        #endregion Events

        #region Properties

		public static Context DefaultContext { get { return defaultContext; } }

		public Context Prototype { get; set; }

        #endregion Properties

        #region Constructors

		/// <summary>
		/// The parameterless constructor links to the shared default scope; passing null to the
		/// other constructor gives a scope with no chain.
		/// </summary>
		public Context() { Prototype = defaultContext; }
        public Context(Context prototype) { Prototype = prototype; }

        #endregion Constructors

        #region Functions

		/// <summary>
		/// Lookup order: the prototype chain first, so a name there hides a local one with the same
		/// name; then local entities; then the handlers. When all fail, a new empty Object is stored
		/// under name and returned when create is true, and null otherwise. Prototypes are searched
		/// with create false, so nothing is written into a shared scope.
		/// </summary>
		public virtual Object GetEntity(string name, bool create)
		{
			Object value = null;
			// Get from prototype enviroment
			if (Prototype != null)
				value = Prototype.GetEntity(name, false);
			if (value != null) return value;

			// Get from own enviroment
			if ((entities == null) || (!entities.TryGetValue(name, out value)))
			{
				// it's not found by prototype enviroment and by local entity dictionary
				if (UnknownEntityRequest != null)
				{
					var invoc = UnknownEntityRequest.GetInvocationList();
					for (int i = 0; i < invoc.Length; ++i)
					{
						// Each handler gets a fresh args object and is called in subscription
						// order until one sets a non-null Result. That result is returned but not
						// stored in this scope.
						var args = new UnknownEntityRequestEventArgs(name);
						invoc[i].DynamicInvoke(this, args);
						if (args.Result != null)
							return args.Result;
					}
				}

				if (create)
					(entities ?? (entities = new Dictionary<string, Object>()))[name] = value = new Object();
			}
			// Here value is null either when nothing was found and create is false, or when the
			// local entry itself holds null; in the second case the handlers are not asked.
			return value;
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException when the name already exists in this scope;
		/// names in prototypes do not count.
		/// </summary>
		public void Add(string name, Object value)
		{
			(entities ?? (entities = new Dictionary<string, Object>())).Add(name, value);
		}

		/// <summary>
		/// Yields this scope's entries first, then each prototype's entries up the chain, so a name
		/// present in several scopes appears more than once, while GetEntity would return the
		/// prototype's entry.
		/// </summary>
		public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, Object>> GetEnumerator()
		{
			var ctx = this;
			while (ctx != null)
			{
				if (ctx.entities != null)
				{
					foreach (var kvp in ctx.entities)
						yield return kvp;
				}
				ctx = ctx.Prototype;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, Object>>)this).GetEnumerator();
		}
		#endregion Functions
	}
}
