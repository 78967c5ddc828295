/*
 * Holds named script values in case-insensitive scopes that chain to a prototype. A shared default
 * context is seeded with four RTF formatting functions and the constants true and false. Other
 * contexts fall back to it when they have no prototype of their own. GetEntity resolves a name
 * through the context's own entries, then the prototype chain, then UnknownEntityRequest handlers,
 * and can finally create an empty entry. UnknownEntityRequestEventArgs carries the requested name
 * to handlers and brings back the value one of them supplies.
 */
using Pelvira.Text.RTF;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Renlelia.Scripting.Expressions
{
    public class UnknownEntityRequestEventArgs : EventArgs
    {
        public string EntityName
        {
            get;
            set;
        }

        public SObject Result
        {
            get;
            set;
        }

        public UnknownEntityRequestEventArgs(string entityName)
        {
            this.EntityName = entityName;
        }
    }

    [Serializable]
    public class Context : IEnumerable<KeyValuePair<string, SObject>>
    {
        static Context defaultContext = new Context()
        {
            {
                "FmtText", (SObject)new Function((x) =>
                {
                    if (x.Length == 0)
                        return "";
                    
                    // Parses the first argument as RTF markup; an empty argument list yields an
                    // empty string.
                    var node = Node.ForceParse(x[0].Value.ToString());

                    /// Find plainn fragment
                    int i = 0;
                    // Stops at the first Plain fragment, where the formatting tags go. If there is
                    // none, i equals the count and the markup is returned as parsed.
                    for (; i < node.Fragments.Count && !(node.Fragments[i] is Plain); i++)
                        ;

                    if (i == node.Fragments.Count)
                        return node.ToString();

                    // Both tags are inserted at the same index, so the second one ends up first:
                    // the fragments read \dn0, \fs17, then the plain text.
                    node.InsertFragment(i, Tag.Parse(@"\fs17"));
                    node.InsertFragment(i, Tag.Parse(@"\dn0"));

                    // Only FmtText appends further arguments, each parsed as RTF, after the
                    // formatted first one.
                    for (int j = 1; j < x.Length; j++)
                        node.Append(Node.ForceParse(x[j].Value.ToString()));

                    return (SObject)node.ToString();
                })
            },

            {
                "FmtSub", (SObject)new Function((x) =>
                {
                    if (x.Length == 0)
                        return "";

                    var node = Node.ForceParse(x[0].Value.ToString());

                    /// Find plainn fragment
                    int i = 0;
                    for (; i < node.Fragments.Count && !(node.Fragments[i] is Plain); i++)
                        ;

                    if (i == node.Fragments.Count)
                        return node.ToString();

                    node.InsertFragment(i, Tag.Parse(@"\fs13"));
                    node.InsertFragment(i, Tag.Parse(@"\dn4"));

                    return (SObject)node.ToString();
                })
            },

            {
                "FmtSuper", (SObject)new Function((x) =>
                {
                    if (x.Length == 0)
                        return "";

                    var node = Node.ForceParse(x[0].Value.ToString());

                    /// Find plainn fragment
                    int i = 0;
                    for (; i < node.Fragments.Count && !(node.Fragments[i] is Plain); i++)
                        ;

                    if (i == node.Fragments.Count)
                        return node.ToString();

                    node.InsertFragment(i, Tag.Parse(@"\fs13"));
                    node.InsertFragment(i, Tag.Parse(@"\up4"));

                    return (SObject)node.ToString();
                })
            },
            {
                "FmtRaw", (SObject)new Function((x) =>
                {
                    if (x.Length == 0)
                        return "";

                    var node = Node.ForceParse(x[0].Value.ToString());

                    // Returns only the text content of the markup, without its formatting.
                    return (SObject)node.PlainText;
                })
            },

            {
                "true", true
            },

            {
                "false", false
            }
        };

        public static Context DefaultContext
        {
            get
            {
                return defaultContext;
            }
        }

        Dictionary<string, SObject> entities;

        public event UnknownEntityRequestEventHandler UnknownEntityRequest;
        Context proto;

        /// <summary>
        /// A context without its own prototype reports the default context, and the default context
        /// reports null, so every chain ends at the default context.
        /// </summary>
        public Context Prototype
        {
            get
            {
                var proto = this.proto;
                if (proto == null)
                {
                    if (defaultContext != this)
                        return defaultContext;
                    else
                        return null;
                }

                return proto;
            }
        }

        public Context()
            : this(null)
        {

        }

        public Context(Context prototype)
        {
            // The default context is already the implicit fallback in Prototype, so it is not
            // stored; passing it behaves the same as passing null.
            if (prototype != defaultContext)
                this.proto = prototype;
        }

        public virtual SObject GetEntity(string name, bool create)
        {
            SObject res = null;
            // This context's own entries win over prototype entries with the same name.
            if (entities != null && entities.TryGetValue(name, out res))
                return res;
            // Ancestors are searched with create set to false, so a missing name is never created
            // in an ancestor, only in this context.
            if (this.Prototype != null && this.Prototype != this)
                res = this.Prototype.GetEntity(name, false);

            if (res == null)
            {
                if (entities == null || !entities.TryGetValue(name, out res))
                {
                    object[] @params = new object[] { this, null };
                    if (UnknownEntityRequest != null)
                    {
                        // Each handler gets a fresh args object and is invoked through reflection
                        // with this context as sender. The first non-null Result is returned
                        // without being stored, so the handlers run again on the next lookup.
                        var handlers = UnknownEntityRequest.GetInvocationList();
                        for (int i = 0; i < handlers.Length; i++)
                        {
                            var args = new UnknownEntityRequestEventArgs(name);
                            @params[1] = args;
                            handlers[i].Method.Invoke(handlers[i].Target, @params);
                            if (args.Result != null)
                                return args.Result;
                        }
                    }

                    // When create is false, an unresolved name returns null. When it is true, an
                    // empty SObject is stored here and returned, so later lookups find it
                    // directly.
                    if (create)
                    {
                        res = new SObject();

                        if (entities == null)
                            entities = new Dictionary<string, SObject>(new _Comparer());

                        entities[name] = res;
                    }
                }
            }

            return res;
        }

        [Serializable]
        class _Comparer : IEqualityComparer<string>
        {
            /// <summary>
            /// Names match ignoring case, so "FmtText" and "fmttext" are the same entity.
            /// </summary>
            public bool Equals(string x, string y)
            {
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase) == 0;
            }

            public int GetHashCode(string obj)
            {
                return obj.ToString().ToUpper().GetHashCode();
            }
        }

        public void Remove(string name)
        {
            if (entities != null)
                entities.Remove(name);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if this context already holds the name, compared
        /// ignoring case. Entries inherited from the prototype do not count.
        /// </summary>
        public void Add(string name, SObject value)
        {
            if (entities == null)
                entities = new Dictionary<string, SObject>(new _Comparer());
            entities.Add(name, value);
        }

        /// <summary>
        /// Yields this context's entries, then each prototype's, ending with the default context; a
        /// name defined at several levels is yielded once per level.
        /// </summary>
        public IEnumerator<KeyValuePair<string, SObject>> GetEnumerator()
        {
            var current = this;
            while (current != null)
            {
                if (current.entities != null)
                    foreach (var item in current.entities)
                        yield return item;
                current = current.Prototype;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
